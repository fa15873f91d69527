/*
 * Follows EasyButton's static press and release events for the button named "CrouchButton",
 * keeping a held flag and a one-shot down flag that other scripts read. Update clears both once
 * EasyTouch counts no touches on screen.
 */
using UnityEngine;

public class CrouchButton : MonoBehaviour {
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
		if ( buttonName == "CrouchButton" )
		{
			Pressed = true;
			Down = true;
		}
	}

	void On_ButtonUp( string buttonName )
	{
		if ( buttonName == "CrouchButton" )
		{
			Pressed = false;
			Down = false;
		}
	}

	// Possibility to get button state (Up/down) from another script
	public bool GetPressed() { return Pressed; }
	/// <summary>
	/// Down stays true for every read until this component's next Update, which clears it because
	/// ResetDown is set here. This makes a single press visible to several readers.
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
