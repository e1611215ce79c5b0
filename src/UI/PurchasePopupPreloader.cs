/*
 * A purchase loading overlay. It registers as Instance and hides itself in Awake, and it reports
 * Show and Hide to PopupManager.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class PurchasePopupPreloader : MonoBehaviour
	{
		// Singleton.
		// ----------
		
		public static PurchasePopupPreloader Instance;
		
		
		// Editor settings.
		// ----------------
		
		[SerializeField]
		private Image _loadingIcon;


		// Methods.
		// --------

		private void Awake()
		{
			Instance = this;
			
			gameObject.SetActive(false);
		}
		
		private void Update()
		{
			// Spins the icon at 140 degrees per second, scaled by frame time, while the object is
			// active.
			_loadingIcon.transform.Rotate(0, 0, -140 * Time.deltaTime);
		}
		
		public void Show()
		{
			PopupManager.Instance.PopupShown();
			
			gameObject.SetActive(true);
		}
		
		public void Hide()
		{
			PopupManager.Instance.PopupDismissed();
			
			gameObject.SetActive(false);
		}
	}
}
