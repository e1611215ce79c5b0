/*
 * Draws one skin item in the carousel: the badge sprite and the "new" marker, both refreshed from
 * the item's skin whenever UpdateRenderer runs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Skins
{
	public class SkinsListItemRenderer : ScrollListItemRenderer<SkinsListItemRendererData, SkinsListItemRenderer>
	{
		// Editor references.
		// ------------------
		
		[SerializeField]
		private Image _badge;
		
		[SerializeField]
		private GameObject _newMarker;
		
		
		// Methods.
		// --------
		
		protected override void UpdateRenderer()
		{
			_badge.sprite = Data.Skin.SkinBadge;
			_newMarker.SetActive(Data.Skin.IsNew());
		}
	}
}
