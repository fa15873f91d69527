/*
 * Queues gifts with unique ids. AddGift ignores ids already queued, GetGift peeks at the oldest
 * entry without removing it, and CollectGift runs the gift's callback before dropping it from the
 * list.
 */
using UnityEngine;
using System.Collections.Generic;

public class GiftManager : MonoBehaviour
{
	public List<Gift> arrGifts = new List<Gift>();

	public class Gift
	{
		public int id;
		public string message;
		public int xpReward;
		public int cashReward;
		public CollectAction collectCallback;

		public Gift(int _id, string _msg, int _xp, int _cash, CollectAction _callback)
		{
			id = _id;
			message = _msg;
			xpReward = _xp;
			cashReward = _cash;
			collectCallback = _callback;
		}

		public void CollectReward()
		{
			// A gift without a callback is still removed by CollectGift; it just triggers nothing.
			if (collectCallback != null)
				collectCallback(this);
		}
	}

	public delegate void CollectAction(Gift gift);

	public void AddGift(int _id, string _msg, int _xp, int _cash, CollectAction _callback)
	{
		if (!CheckGift(_id))
			arrGifts.Add(new Gift(_id, _msg, _xp, _cash, _callback));
	}

	public Gift GetGift()
	{
		return (arrGifts.Count > 0) ? arrGifts[0] : null;
	}

	public bool CheckGift(int _id)
	{
		return arrGifts.Find(x => x.id == _id) != null;
	}

	public void CollectGift(Gift gift)
	{
		gift.CollectReward();
		arrGifts.Remove(gift);
	}
}
