/*
 * Marks a ladder whose climb direction is the vector from the bottom marker to the top marker,
 * fixed at Start; a trigger entered by any collider whose root is tagged Player latches that
 * root's LadderPlayer onto it.
 */
using UnityEngine;

public class Ladder : MonoBehaviour {

public GameObject	ladderBottom;
	public GameObject	ladderTop;
	
	private Vector3		climbDirection = Vector3.zero;
	
	// Use this for initialization
	void Start () 
    {
		climbDirection = ladderTop.transform.position - ladderBottom.transform.position;
	}

	void OnTriggerEnter(Collider other)
    {
		if (other.transform.root.tag == "Player")
        {
            LadderPlayer ladderPlayer = other.transform.root.GetComponent<LadderPlayer>();
            ladderPlayer.LatchLadder(this);
        }
		
	}
	
	public Vector3 ClimbDirection()
    {
		return climbDirection;
	}
} // END Ladder
