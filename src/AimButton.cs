using UnityEngine;

/// <summary>
/// Only button-down is handled, so Pressed acts as a latched tap that GetPressed consumes.
/// </summary>
public class AimButton : MonoBehaviour {
	private bool Pressed = false;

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
		// No more taps on screen
		if ( EasyTouch.GetTouchCount() == 0 )
		{
			Pressed = false;
		}
	}

	void On_ButtonDown( string buttonName )
	{
		if ( buttonName == "AimButton" )
		{
			Pressed = true;
		}
	}

	// Possibility to get button state (Up/down) from another script
	public bool GetPressed()
	{
		bool aim = Pressed;
		// Reading clears the flag, so only the first caller after a tap sees true.
		Pressed = false;

		return aim;
	}
}
