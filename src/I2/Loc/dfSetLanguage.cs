/*
 * On an OnClick message, switches to Language if the manager reports having it.
 */
using UnityEngine;
using I2.Loc;

namespace I2.Loc
{
	public class dfSetLanguage : MonoBehaviour
	{
		public string Language;

		void OnClick()
		{
			if (LocalizationManager.HasLanguage(Language, true, true))
				LocalizationManager.CurrentLanguage = Language;
		}

	}
}
