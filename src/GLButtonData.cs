using UnityEngine;
using UnityEngine.SceneManagement;

// this script is to be used with Glitch themed menus.
// currently this is only required if a button has an associated URL or needs constant updating.

// attach this to a button with GLButton
public class GLButtonData : MonoBehaviour
{

	//--------------------------------------------
	public string url;

	/// <summary>
	/// A GLButton must be on the same object, because OnGUI uses it without a null check.
	/// </summary>
	private GLButton button;
	private bool sendClick; // to compensate for mobile tap-to-click

	//--------------------------------------------
	void Awake()
	{
		sendClick = false;
		button = GetComponent<GLButton>();
	}

	//--------------------------------------------
	void OnGUI()
	{
		if (Input.GetMouseButtonDown(0))
		{
			// Both flags are cleared before the click, so further OnGUI calls in the same frame do
			// not fire it again.
			if (sendClick || button.IsHovering())
			{
				button.hovering = false;
				sendClick = false;
				Input_Click();
			}
		}
	}

	//--------------------------------------------
	public void Input_Click()
	{
		if (!string.IsNullOrEmpty(url)) Application.OpenURL(url);
	}

}//class
