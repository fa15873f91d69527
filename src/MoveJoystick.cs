using UnityEngine;

/// <summary>
/// Marks the move joystick object so GameInput can find and toggle it.
/// </summary>
public class MoveJoystick : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
