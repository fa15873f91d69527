/*
 * Runs coroutines for code without its own MonoBehaviour, creating one hidden host object on first
 * use and reusing it afterwards.
 */
using UnityEngine;
using System.Collections;

namespace I2
{
	public class CoroutineManager : MonoBehaviour
	{
		private static CoroutineManager mInstance;

		public static Coroutine Start (IEnumerator coroutine)
		{
			if (mInstance == null) 
			{
				GameObject host = new GameObject("_Coroutiner");
				host.hideFlags |= HideFlags.HideAndDontSave;
				mInstance = host.AddComponent<CoroutineManager>();	

				// DontDestroyOnLoad is only called in play mode, where it keeps the host across
				// scene loads.
				if (Application.isPlaying)
					DontDestroyOnLoad (host);
			}

			return mInstance.StartCoroutine(coroutine);
		}
	}
}
