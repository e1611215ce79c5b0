using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	/// <summary>
	/// The in-game canvas: score, money, diving bar and the badge that tells of new skins.
	/// </summary>
	public class InGameUi : MonoBehaviour
	{
		// Editor references.
		// ------------------
		
		[SerializeField]
		private Text _scoreText;
		
		[SerializeField]
		private Text _moneyText;
		
		[SerializeField]
		private Image _divingBar;
		
		[SerializeField]
		private GameObject _newSkinsBadge;
		
		
		// Methods.
		// --------
		
		private void Start()
		{
			CheckIfNewSkinsAreAvailable();
		}
		
		public void UpdateDisplay(int score, int money)
		{
			_scoreText.text = score + "ft";
			_moneyText.text = money.ToString();
		}
		
		public void UpdateDivingBarFill(float fill)
		{
			_divingBar.fillAmount = fill;
		}
		
		public void CheckIfNewSkinsAreAvailable()
		{
			_newSkinsBadge.SetActive(Array.Exists(SkinsManager.Instance.GetSkins(), skin => skin.IsNew()));
		}
	}
}
