/*
 * Tracks the on-screen "ReloadButton" through EasyButton events: Pressed follows the hold state,
 * while Down is a one-shot edge. GetDown returns Down and, if it is set, schedules its clearing at
 * the next Update, so every caller in the same frame sees the press; all state clears when no
 * touches remain.
 */
using UnityEngine;

public class ReloadButton : MonoBehaviour {
	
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
		if (buttonName == "ReloadButton")
		{
			Pressed = true;
			Down = true;
		}
	}
	
	void On_ButtonUp(string buttonName)
	{	
		if (buttonName == "ReloadButton")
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
