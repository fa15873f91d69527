using UnityEngine;
 
/// <summary>
/// Moves the player along a latched ladder and releases it on jump or leaving the trigger.
/// </summary>
[RequireComponent(typeof(CharacterController))]
public class LadderPlayer : MonoBehaviour
{
	
	public float 		climbSpeed = 6.0f;
	/// <summary>
	/// A camera forward.y at or below this value counts as looking down and reverses climbing.
	/// </summary>
	public float		climbDownThreshold = -0.4f;
	
	private Ladder 		currentLadder;
	private bool 		latchedToLadder = false;
	private bool 		inLandingPad = false;
	private GameObject 	mainCamera;
	private CharacterController controller;
	
	private Vector3 climbDirection = Vector3.zero;
	private Vector3 lateralMove = Vector3.zero;
	private Vector3 ladderMovement = Vector3.zero;
	
	private bool	trigger;

	void Start() 
    {
		mainCamera = Camera.main.gameObject;

		controller = GetComponent<CharacterController>();
	}
	
	void OnTriggerExit(Collider other) 
    {
		// Only leaving the ladder that is currently latched releases it; trigger is false while
		// unlatched, so currentLadder (then null) is not read.
		if (other.tag == "Ladder" && trigger && other.gameObject == currentLadder.gameObject)
        {
            UnlatchLadder ();
        }
	}
	
	public void LatchLadder(Ladder latchedLadder)
    {
		currentLadder = latchedLadder;
		latchedToLadder = true;
		climbDirection = currentLadder.ClimbDirection ();
		// RequireReceiver logs an error if no component on this object handles OnLadder.
		gameObject.SendMessage ("OnLadder", null, SendMessageOptions.RequireReceiver);
		this.trigger = true;
	}
	
	void UnlatchLadder() 
    {
		latchedToLadder = false;
		currentLadder = null;
		trigger = false;
		// Passes the last movement so the receiver can carry that velocity off the ladder.
		gameObject.SendMessage ("OffLadder", ladderMovement, SendMessageOptions.RequireReceiver);
    }

	void FixedUpdate () 
    {		
		if (!latchedToLadder)
            return;
		
		// Jumping unlatches, yet the remainder of this step still moves the player once more.
		if (GameInput.GetButtonJump())
        {
			UnlatchLadder();
		}
		
		// Forward stick maps onto the ladder axis. With climbSpeed 6 and full stick, the player
		// climbs 6 units per second.
		Vector3 vert = climbDirection.normalized;
		vert *= GameInput.GetMoveAxisVertical();
		
		// Test if looking up or down to determine if we climb up or down the ladder
		vert *= (mainCamera.transform.forward.y > climbDownThreshold ? 1f : -1f);
		
        if (inLandingPad)
        {
		    // On a landing pad forward input also moves off the ladder horizontally, while it
		    // keeps climbing.
		    lateralMove = new Vector3 (GameInput.GetMoveAxisHorizontal (), 0, GameInput.GetMoveAxisVertical ());
        }
        else
        {
			lateralMove = new Vector3 (GameInput.GetMoveAxisHorizontal (), 0, 0);
        }
		// Sideways input is turned into world space so it follows the player's facing.
		lateralMove = transform.TransformDirection(lateralMove);
		
		ladderMovement = vert + lateralMove;
		
		controller.Move (ladderMovement * climbSpeed * Time.deltaTime);
	}
	
	// RaycastCheck is a safety mechanism to exit the ladder
	void RaycastCheck () 
    {
		RaycastHit hit;
		
		// Settings for CapsuleCast fed from the character controller component
		Vector3 point1 = transform.position + controller.center + Vector3.up * (-controller.height * 0.5F);
		Vector3 point2 = point1 + Vector3.up * controller.height;

		if (!Physics.CapsuleCast (point1, point2, controller.radius, transform.forward, out hit, controller.radius))
        {
			UnlatchLadder();
		}
	}
} // END LadderPlayer
