/*
 * Holds one shared flag telling whether a popup is on screen. Popups set it and clear it, and each
 * new instance replaces the static Instance.
 */
namespace UI
{
	public class PopupManager
	{
		// Singleton.
		// ----------
		
		public static PopupManager Instance;
		
		
		// Private.
		// --------
		
		private bool _hasPopupDisplayed;
		
		
		// Builder.
		// --------
		
		public PopupManager()
		{
			Instance = this;
		}
		

		// Methods.
		// --------
		
		public void PopupShown()
		{
			_hasPopupDisplayed = true;
		}
		
		public void PopupDismissed()
		{
			_hasPopupDisplayed = false;
		}
		
		public bool GetHasPopupDisplayed()
		{
			return _hasPopupDisplayed;
		}
	}
}
