/*
 * A popup that tells how far the player must travel to unlock a new world. Show and the OK button
 * switch it on and off and report each change to PopupManager.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;

public class NewWorldLockedMessage : MonoBehaviour
{
	// Editor.
	// ------
	
	[SerializeField]
	private Text _newWorldText;
	
	// Private.
	// --------
	
	private bool _shown;

	
	// Methods.
	// --------

	private void Awake()
	{
		_newWorldText.text = "REACH " + DistanceGoalManager.DistanceToUnlockNewWorld + "ft TO UNLOCK";
		
		// The first Show on the inactive object runs Awake during SetActive(true) with _shown
		// already true, so this check keeps Awake from hiding it again.
		if(_shown)
		{
			return;
		}
		
		gameObject.SetActive(false);
	}
	
	public void Show()
	{
		_shown = true;
		
		PopupManager.Instance.PopupShown();
		gameObject.SetActive(true);
	}
	
	public void OnOkButtonTriggered()
	{
		_shown = false;
		
		PopupManager.Instance.PopupDismissed();
		gameObject.SetActive(false);
	}
}
