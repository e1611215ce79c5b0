/*
 * Carries the skin that one carousel item shows, along with the list passed to the base
 * constructor.
 */
namespace UI.Skins
{
	public class SkinsListItemRendererData : ScrollListItemRendererData<SkinsListItemRenderer, SkinsListItemRendererData>
	{
		// Properties.
		// -----------
		
		public Skin Skin { get; private set; }
		
		
		// Builder.
		// --------
		
		public SkinsListItemRendererData(SkinsList list, Skin skin) : base(list)
		{
			Skin = skin;
		}
	}
}
