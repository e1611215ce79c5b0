/*
 * Opens and closes the skin menu with tweened transitions. Show slides the content in from the
 * right, fades the in-game UI out, blocks clicks on it and moves the camera for a preview.
 * OnBackButtonTriggered reverses these steps. The _shown flag guards both methods, so a repeated
 * call does nothing.
 */
using DG.Tweening;
using UI;
using UI.Skins;
using UnityEngine;
using UnityEngine.UI;

public class SkinMenuManager : MonoBehaviour
{
	// Editor references.
	// ------------------
	
	[SerializeField]
	private RectTransform _content;
	
	[SerializeField]
	private CameraManager _camera;
	
	[SerializeField]
	private CanvasGroup _ingameCanvasGroup;
	
	[SerializeField]
	private SkinsList _ballsList;
	
	[SerializeField]
	private SkinsList _launchersList;

	[SerializeField] 
	private CanvasGroup _closeButtonCanvasGroup;
	
	[SerializeField]
	private CrossPromotionPlacer _crossPromotionManager;
	
	// Private.
	// --------
	
	private bool _shown;
	
	
	//	Methods.
	//	--------

	private void Awake()
	{
		if(!_shown)
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// This function shows skin menu.
	/// </summary>
	public void Show()
	{
		if(_shown)
		{
			return;
		}
		
		_crossPromotionManager.Hide();

		SoundsManager.Instance.Play(SoundsManager.Instance.ButtonClick);
		
		_shown = true;
		
		// Stops a close still running, whose tweens would undo this opening.
		_content.DOKill();
		_ingameCanvasGroup.DOKill();
		
		// Starts 80% of a screen width to the right, so the final DOAnchorPosX slides it in to 0.
		// For example, on a 1080-pixel screen it starts at 864.
		_content.anchoredPosition = new Vector3(Screen.width * 0.8f, _content.anchoredPosition.y);
		
		_closeButtonCanvasGroup.alpha = 0;
		
		gameObject.SetActive(true);
		
		_ballsList.DisplaySkins();
		_launchersList.DisplaySkins();
		
		SkinsManager.Instance.SetSkinForPreview(SkinsManager.Instance.GetCurrentBallSkin());
		_camera.MoveForSkinMenuDisplay();

		_ingameCanvasGroup.DOFade(0, 0.2f);
		
		_closeButtonCanvasGroup.DOFade(1, 0.2f).SetDelay(0.1f);
		
		// Stops the in-game canvas from taking raycasts, so its buttons cannot be pressed behind
		// the menu until the close slide finishes.
		_ingameCanvasGroup.GetComponent<GraphicRaycaster>().enabled = false;

		_content.DOAnchorPosX(0, 0.3f);
	}
	
	/// <summary>
	/// This function hides skin menu.
	/// </summary>
	public void OnBackButtonTriggered()
	{
		if(!_shown)
		{
			return;
		}
		
		_crossPromotionManager.Show();
		
		SoundsManager.Instance.Play(SoundsManager.Instance.ButtonClick);
		
		SkinsManager.Instance.ResetCurrentSkins();
		_ingameCanvasGroup.GetComponent<InGameUi>().CheckIfNewSkinsAreAvailable();
		
		_camera.ResetCameraPosition();
		
		_ingameCanvasGroup.DOFade(1, 0.2f).SetDelay(0.1f);
		
		_closeButtonCanvasGroup.DOFade(0, 0.2f);
		
		// The menu stays active while it slides out. Only on completion is its position reset, the
		// object deactivated and in-game clicks restored.
		_content.DOAnchorPosX(Screen.width * 0.8f, 0.3f).OnComplete(() =>
		{
			_content.anchoredPosition = Vector3.zero;
			gameObject.SetActive(false);
			
			_ingameCanvasGroup.GetComponent<GraphicRaycaster>().enabled = true;
		});
		
		// Cleared at once rather than on completion, so a Show during the slide-out is accepted.
		_shown = false;
	}
}
