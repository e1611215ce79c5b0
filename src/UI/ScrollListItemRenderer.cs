/*
 * The base for list items. Awake wires the first child Button to select this item in its data's
 * list. SetData stores the data and has the subclass redraw. Every frame, MainContent is scaled by
 * its distance from the list centre.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public abstract class ScrollListItemRenderer<ItemRendererData, ItemRenderer> : MonoBehaviour
		where ItemRendererData : ScrollListItemRendererData<ItemRenderer, ItemRendererData> where ItemRenderer : ScrollListItemRenderer<ItemRendererData, ItemRenderer>
	{
		// Constants.
		// ----------
		
		private static readonly float MaxScale 		= 1.2f;
		private static readonly float MinScale 		= 0.75f;
		private static readonly float ScaleDistance	= 150;
		
		
		// Editor settings.
		// ----------------
		
		[SerializeField]
		protected RectTransform MainContent;


		// Properties.
		// -----------
		
		public ItemRendererData Data { get; private set; }

		
		// Methods.
		// --------
		
		protected void Awake()
		{
			Button mainButton = GetComponentInChildren<Button>();
			if(mainButton != null)
			{
				mainButton.onClick.AddListener(OnClick);
			}
		}

		public void SetData(ItemRendererData data)
		{
			Data = data;
			
			UpdateRenderer();
		}

		protected void Update()
		{
			// The parent is the scrolled content, so the negated content x minus the item x gives
			// the item's offset from the centre.
			float distanceFromCenter = Mathf.Abs(-transform.parent.localPosition.x - transform.localPosition.x);
			float clampedDistanceFromCenter = Mathf.Clamp(distanceFromCenter, 0, ScaleDistance);
			
			// Scale goes linearly from 1.2 at the centre down to 0.75 at 150 units or more. For
			// example, an item 75 away gives 0.5*0.45+0.75 = 0.975.
			float scale = (1 - clampedDistanceFromCenter / ScaleDistance) * (MaxScale - MinScale) + MinScale;
			
			MainContent.transform.localScale = new Vector3(scale, scale, 1);
		}

		private void OnClick()
		{
			Data.List.SelectItem((ItemRenderer)this, true);
		}
		
		protected abstract void UpdateRenderer();
	}
}
