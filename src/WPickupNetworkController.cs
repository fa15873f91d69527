using UnityEngine;

public class WPickupNetworkController : Photon.MonoBehaviour
{

	// Use this for initialization
	void Start()
	{
		// After sixty seconds every client asks for removal, but only the owner's copy performs
		// it.
		Invoke("DestroyMsgLocal", 60);
	}

	// Update is called once per frame
	void Update()
	{

	}

	[PunRPC]
	void DestroyRPG()
	{
		if (photonView.isMine)
		{
			PhotonNetwork.Destroy(gameObject);
		}
	}

	public void DestroyMsgLocal()
	{
		photonView.RPC("DestroyRPG", PhotonTargets.All);
	}
}
