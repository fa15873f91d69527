using UnityEngine;

public class WPickupController : MonoBehaviour
{

	void Start()
	{
		// The dropped item removes itself sixty seconds after it spawns.
		Invoke("DestroyDelayed", 60);
	}

	// Update is called once per frame
	void Update()
	{

	}

	void DestroyDelayed()
	{
		Object.Destroy(gameObject);
	}
}
