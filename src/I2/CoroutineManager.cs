using UnityEngine;
using System.Collections;

namespace I2
{
	public class CoroutineManager : MonoBehaviour
	{
		private static CoroutineManager mInstance;

		public static Coroutine Start (IEnumerator coroutine)
		{
			// A hidden host is made on first use and kept across scene loads in play mode, so its
			// coroutines keep running.
			if (mInstance == null) 
			{
				GameObject obj = new GameObject("_Coroutiner");
				obj.hideFlags |= HideFlags.HideAndDontSave;
				mInstance = obj.AddComponent<CoroutineManager>();	

				if (Application.isPlaying)
					DontDestroyOnLoad (obj);
			}

			return mInstance.StartCoroutine(coroutine);
		}
	}
}
