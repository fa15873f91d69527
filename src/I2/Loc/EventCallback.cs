/*
 * A serializable reference to a method, given by name, that is invoked by message on a target
 * component's GameObject.
 */
using UnityEngine;

namespace I2.Loc
{
	[System.Serializable]
	public class EventCallback
	{
		public MonoBehaviour Target = null;
		public string MethodName    = string.Empty;

		public void Execute( Object Sender=null )
		{
			// Does nothing outside play mode or when either field is unset. The message reaches
			// every component on the GameObject, and a missing receiver is not an error.
			if ( HasCallback() && Application.isPlaying )
				Target.gameObject.SendMessage( MethodName, Sender, SendMessageOptions.DontRequireReceiver );
		}

		public bool HasCallback()
		{
			return Target!=null && !string.IsNullOrEmpty( MethodName );
		}
	}
}
