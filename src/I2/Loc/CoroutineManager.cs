/*
 * Lazily creates one hidden host object and hands out its component, so callers have a
 * MonoBehaviour to start coroutines on.
 */
using UnityEngine;

namespace I2.Loc
{
	public class CoroutineManager : MonoBehaviour
	{
		private static CoroutineManager mInstance;

		public static CoroutineManager pInstance
		{
			get
			{
				// A destroyed host compares equal to null, so a new one is created.
				if (mInstance == null)
				{
					GameObject host = new GameObject("GoogleTranslation");
					host.hideFlags |= HideFlags.HideAndDontSave;
					mInstance = host.AddComponent<CoroutineManager> ();
				}
				return mInstance;
			}
		}
	}
}
