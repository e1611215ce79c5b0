using System.Collections.Generic;
using UnityEngine;

namespace UI.Skins
{
	/// <summary>
	/// The skin menu's carousel of the skins of one type; the selected skin is previewed and becomes
	/// the current one.
	/// </summary>
	public class SkinsList : ScrollList<SkinsListItemRenderer, SkinsListItemRendererData>
	{
		// Editor settings.
		// ----------------
		
		[SerializeField]
		private Skin.SkinType _skinType;
		
		
		// Methods.
		// --------
		
		public void DisplaySkins()
		{
			List<SkinsListItemRendererData> itemsData = new List<SkinsListItemRendererData>();
			foreach(Skin skin in SkinsManager.Instance.GetSkins())
			{
				if(skin.Type == _skinType)
				{
					itemsData.Add(new SkinsListItemRendererData(this, skin));
				}
			}
			
			SetContent(itemsData.ToArray());
			
			Skin currentSkin = SkinsManager.Instance.GetCurrentSkin(_skinType);
			SelectItem(itemsData.Find(itemData => itemData.Skin == currentSkin), false);
		}
		
		protected override void OnItemSelected()
		{
			// A drag clears the selection; the snap at its end selects again.
			if(SelectedItem == null)
			{
				return;
			}
			
			Skin skin = SelectedItem.Data.Skin;
			SkinsManager.Instance.SetSkinForPreview(skin);
			skin.MarkAsSeen();
			
			// Redraws the item without its "new" marker.
			SelectedItem.SetData(SelectedItem.Data);
		}
	}
}
