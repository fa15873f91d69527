/*
 * Latches a one-shot press of the on-screen "JumpButton": the press sets a flag, GetPressed
 * returns and clears it, and the flag is dropped whenever no touches remain.
 */
using UnityEngine;

public class JumpButton : MonoBehaviour {
	
	private bool 			Pressed = false;
	
	void OnEnable()
	{
		EasyButton.On_ButtonDown += On_ButtonDown;
	}
	
	void OnDisable()
	{
		EasyButton.On_ButtonDown -= On_ButtonDown;
	}
	
	void OnDestroy()
	{
		EasyButton.On_ButtonDown -= On_ButtonDown;
	}
	
	void Update()
	{ 
		if (EasyTouch.GetTouchCount() == 0)
		{
			Pressed = false;
		}
	}

	void On_ButtonDown(string buttonName)
	{		
		if (buttonName == "JumpButton")
		{
			Pressed = true;
		}
	}
	
	public bool GetPressed()
	{
		bool pressed = Pressed;
		
		Pressed = false;
		
		return pressed;
	}
}
