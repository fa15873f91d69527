/*
 * Sends OnClick to this object's components when a mouse press on its collider is released.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace I2.Loc
{
	public class SimpleButton : MonoBehaviour
	{
		public void OnMouseUp()
		{
			gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
	}
}
