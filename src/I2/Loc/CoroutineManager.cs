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
				// Created on first access as a hidden object that is neither shown nor saved with
				// the scene.
				if (mInstance == null)
				{
					GameObject obj = new GameObject("GoogleTranslation");
					obj.hideFlags |= HideFlags.HideAndDontSave;
					mInstance = obj.AddComponent<CoroutineManager> ();
				}
				return mInstance;
			}
		}
	}
}
