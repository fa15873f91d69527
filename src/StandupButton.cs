/*
 * Follows the on-screen "StandupButton" the same way: button-down sets both the held flag and the
 * edge flag, button-up clears them, and a GetDown that returns true lets the next Update clear the
 * edge. With zero touches, both flags drop regardless of events.
 */
using UnityEngine;

public class StandupButton : MonoBehaviour {

	private bool Pressed = false;
	private bool Down = false;
	private bool ResetDown = false;
	
	void OnEnable()
	{
		EasyButton.On_ButtonDown += On_ButtonDown;
		EasyButton.On_ButtonUp += On_ButtonUp;
	}
	
	void OnDisable()
	{
		EasyButton.On_ButtonDown -= On_ButtonDown;
		EasyButton.On_ButtonUp -= On_ButtonUp;
	}
	
	void OnDestroy()
	{
		EasyButton.On_ButtonDown -= On_ButtonDown;
		EasyButton.On_ButtonUp -= On_ButtonUp;
	}

	void Update () 
	{
		if (ResetDown)
		{
			ResetDown = false;
			Down = false;
		}
		
		if (EasyTouch.GetTouchCount() == 0)
		{
			Pressed = false;
			Down = false;
		}
	}
	
	void On_ButtonDown(string buttonName)
	{	
		if (buttonName == "StandupButton")
		{
			Pressed = true;
			Down = true;
		}
	}
	
	void On_ButtonUp(string buttonName)
	{	
		if (buttonName == "StandupButton")
		{
			Pressed = false;
			Down = false;
		}
	}
	
	public bool GetPressed()
	{
		return Pressed;
	}
	
	public bool GetDown()
	{
		bool down = Down;
		
		if (down)
		{
			ResetDown = true;
		}
		
		return down;
	}
}
