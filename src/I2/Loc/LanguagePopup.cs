/*
 * Fills a popup list with the source's languages, preselects the current language, and sets the
 * current language whenever the selection changes.
 */
using UnityEngine;


namespace I2.Loc
{
	public class LanguagePopup : MonoBehaviour
	{
		public LanguageSource Source;

		void Start()
		{
			UIPopupList list = GetComponent<UIPopupList>();
			list.items = Source.GetLanguages();
			
			EventDelegate.Add(list.onChange, new EventDelegate.Callback(OnValueChange));

			int index = list.items.IndexOf(LocalizationManager.CurrentLanguage);
			// Falls back to the first item when the current language isn't listed. This assumes
			// the list holds at least one language.
			list.value = list.items[index>=0 ? index : 0];
		}

		public void OnValueChange()
		{
			LocalizationManager.CurrentLanguage = UIPopupList.current.value;
		}
	}
}
