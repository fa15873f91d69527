/*
 * Every three seconds, switches to the next language in the list, wrapping back to the first after
 * the last.
 */
using UnityEngine;
using System.Collections.Generic;

namespace I2.Loc
{
	public class ToggleLanguage : MonoBehaviour
	{
		void Start()
		{
			Invoke("test", 3);
		}

		void test()
		{
			List<string> languages = LocalizationManager.GetAllLanguages();
			int curLang = languages.IndexOf(LocalizationManager.CurrentLanguage);
			// An unlisted current language restarts at index 0. With three languages, index 2
			// becomes (2+1)%3 = 0.
			if (curLang < 0) curLang = 0;
			else curLang = ++curLang % languages.Count;
			LocalizationManager.CurrentLanguage = languages[curLang];

			Invoke("test", 3);
		}

	}
}
