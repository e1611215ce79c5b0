/*
 * The base for item data. Each data object keeps the list it belongs to, so a renderer's click can
 * reach that list's SelectItem through Data.List.
 */
namespace UI
{
	public abstract class ScrollListItemRendererData<ItemRenderer, ItemRendererData> where ItemRendererData : ScrollListItemRendererData<ItemRenderer, ItemRendererData> where ItemRenderer : ScrollListItemRenderer<ItemRendererData, ItemRenderer>
	{
		// Properties.
		// -----------
		
		public ScrollList<ItemRenderer, ItemRendererData> List { get; private set; }
		
		
		protected ScrollListItemRendererData(ScrollList<ItemRenderer, ItemRendererData> list)
		{
			List = list;
		}
	}
}
