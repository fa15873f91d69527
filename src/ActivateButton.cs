/*
 * Turns EasyButton's static press and release events for the button named "ActivateButton" into a
 * held flag and a one-shot down flag that other scripts poll. Both flags also clear whenever
 * EasyTouch reports no touches on screen.
 */
using UnityEngine;

public class ActivateButton : MonoBehaviour {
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

	void Update()
	{
		if ( ResetDown )
		{
			ResetDown = false;
			Down = false;
		}

		// No more taps on screen
		if ( EasyTouch.GetTouchCount() == 0 )
		{
			Pressed = false;
			Down = false;
		}
	}

	void On_ButtonDown( string buttonName )
	{
		if ( buttonName == "ActivateButton" )
		{
			Pressed = true;
			Down = true;
		}
	}

	void On_ButtonUp( string buttonName )
	{
		if ( buttonName == "ActivateButton" )
		{
			Pressed = false;
			Down = false;
		}
	}

	// Possibility to get button state (Up/down) from another script
	public bool GetPressed() { return Pressed; }
	/// <summary>
	/// Down is not cleared here but only marked, so further reads before this component's next
	/// Update still return true. That Update then sets Down to false.
	/// </summary>
	public bool GetDown()
	{
		bool IsDown = Down;
		if ( IsDown )
		{
			ResetDown = true;
		}

		return IsDown;
	}
}
