/*
 * A horizontal paged carousel. SetContent creates one renderer per data item under the ScrollRect
 * content, and the next Update rebuilds the layout and recomputes the page width. Dragging clears
 * the selection and stops any snap. After release, a coroutine waits for the scroll to slow, picks
 * the item nearest the centre and tweens the content to it. Subclasses react in OnItemSelected.
 * All tweens share TweensId so they can be killed together.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
	public abstract class ScrollList<ItemRenderer, ItemRendererData>
		: MonoBehaviour, IBeginDragHandler, IEndDragHandler
			where ItemRenderer : ScrollListItemRenderer<ItemRendererData, ItemRenderer> where ItemRendererData : ScrollListItemRendererData<ItemRenderer, ItemRendererData>
	{
		// Editor settings.
		// ----------------
		
		[SerializeField]
		private ItemRenderer _itemRendererPrefab;
		
		[SerializeField]
		private float _maxVelocityForSnapping;
		
		[SerializeField]
		private float _snapDuration;

		
		// Private.
		// --------
		
		private ScrollRect _scrollRect;
		
		protected List<ItemRenderer> _itemRenderers;
		
		private float _pageWidth;

		private bool _requestRebuild;
		
		private bool _awaken;
		
		
		// Properties.
		// -----------
		
		protected string TweensId { get; private set; }
		
		protected ItemRenderer SelectedItem { get; private set; }
		
		
		// Methods.
		// --------
		
		protected void Awake()
		{
			if(_awaken)
			{
				return;
			}
			
			// The instance ID keeps the tween id unique to this list, so killing it leaves other
			// lists' tweens running.
			TweensId = "List.TweensId." + gameObject.GetInstanceID();
			
			_scrollRect = GetComponent<ScrollRect>();
			
			_itemRenderers = new List<ItemRenderer>();
			
			ComputePageWidth();
			
			_awaken = true;
		}
		
		public void SetContent(ItemRendererData[] itemsData)
		{
			// SetContent can run before Unity has called Awake, for example on an inactive object,
			// so it initialises the list itself; _awaken keeps that from happening twice.
			if(!_awaken)
			{
				Awake();
			}
			
			DOTween.Kill(TweensId);
			StopAllCoroutines();
			
			RemoveRenderers();
			DisplayRenderers(itemsData);
		}
		
		private void DisplayRenderers(ItemRendererData[] itemsData)
		{
			foreach(ItemRendererData itemData in itemsData)
			{
				ItemRenderer itemRenderer = Instantiate(_itemRendererPrefab, _scrollRect.content);
				itemRenderer.SetData(itemData);
				_itemRenderers.Add(itemRenderer);
			}
			
			// New children are not yet placed by the layout group, so the rebuild and the page
			// width wait for Update.
			_requestRebuild = true;
		}
		
		private void RemoveRenderers()
		{
			foreach (ItemRenderer itemRenderer in _itemRenderers) 
			{
				Destroy(itemRenderer.gameObject);
			}
			
			_itemRenderers.Clear();
		}
		
		private void ComputePageWidth()
		{
			HorizontalLayoutGroup horizontalLayoutGroup = _scrollRect.content.GetComponent<HorizontalLayoutGroup>();
			RectTransform canvasRectTransform = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
			float itemWidth = _itemRendererPrefab.gameObject.GetComponent<RectTransform>().sizeDelta.x;
			// Pads each side by half the leftover canvas width so the first and last items can sit
			// centred. For example, a 1080 canvas and a 600 item give 240.
			int horizontalPadding = (int)((canvasRectTransform.sizeDelta.x - itemWidth) / 2);
			
			horizontalLayoutGroup.padding.left = horizontalLayoutGroup.padding.right = horizontalPadding;
			_pageWidth = itemWidth + horizontalLayoutGroup.spacing;
		}
		
		private void Update()
		{
			if(_requestRebuild)
			{
				LayoutRebuilder.ForceRebuildLayoutImmediate(_scrollRect.content);
				ComputePageWidth();
				_requestRebuild = false;
			}
		}
		
		public void SelectItem(ItemRendererData itemData, bool animated)
		{
			foreach (ItemRenderer itemRenderer in _itemRenderers) 
			{
				if(itemData == itemRenderer.Data)
				{
					SelectItem(itemRenderer, animated);
					return;
				}
			}
		}
		
		public void SelectItem(ItemRenderer item, bool animated)
		{
			// Selecting the current item again, including null when nothing is selected, returns
			// early without calling OnItemSelected.
			if(item == SelectedItem)
			{
				return;
			}
			
			SelectedItem = item;
			
			if(item != null)
			{
				ScrollToItem(item, animated ? _snapDuration : 0);
			}
			
			OnItemSelected();
		}
		
		private void StopAnimations()
		{
			DOTween.Kill(TweensId);
			
			StopAllCoroutines();
		}
		
		public void OnBeginDrag(PointerEventData data)
		{
			StopAnimations();
			// The cast picks the renderer overload. Clearing the selection lets the snap after
			// release pick any item, even the same one, and still fire OnItemSelected.
			SelectItem((ItemRenderer)null, false);
		}
		
		public void OnEndDrag(PointerEventData data)
		{
			StartCoroutine(SnapToClosestPageWhenVelocityIsLowEnough());
		}
		
		private IEnumerator SnapToClosestPageWhenVelocityIsLowEnough()
		{
			// Waits one frame at a time until the horizontal speed is no more than
			// _maxVelocityForSnapping.
			while(Mathf.Abs(_scrollRect.velocity.x) > _maxVelocityForSnapping)
			{
				yield return null;
			}
			
			ItemRenderer closestItem = GetClosestItem(_scrollRect.content.localPosition.x);
			
			SelectItem(closestItem, true);
		}
		
		private ItemRenderer GetClosestItem(float contentX)
		{
			// A content x of 0 centres the middle of the row, so negating x and adding half the
			// row span gives the offset from the first item. For example, with 3 items and a page
			// of 500, x -500 becomes 1000, which is index 2.
			float totalWidth = (_itemRenderers.Count - 1) * _pageWidth;
			
			contentX *= -1;
			contentX += totalWidth / 2;
			
			int closestItemIndex = Mathf.Clamp(Mathf.RoundToInt(contentX / _pageWidth), 0, _itemRenderers.Count - 1);
					
			// With no items the clamp range is empty; this count check returns null in that case.
			return _itemRenderers.Count > 0 ? _itemRenderers[closestItemIndex] : null;
		}
		
		private void ScrollToItem(ItemRenderer itemRenderer, float duration)
		{
			// The inverse of GetClosestItem. For example, with 3 items, index 2 gives -(2-1)*500 =
			// -500. With an even count the centre falls between two items, hence the half-page
			// shift; 4 items at index 0 give 1000-250 = 750.
			float targetX = -(_itemRenderers.IndexOf(itemRenderer) - (int)(_itemRenderers.Count / 2.0f)) * _pageWidth;
			
			if(_itemRenderers.Count % 2 == 0)
			{
				targetX -= _pageWidth / 2.0f;
			}
			
			// Zeroing the velocity stops ScrollRect inertia from fighting the tween.
			_scrollRect.velocity = Vector2.zero;
			
			_scrollRect.content
				.DOLocalMoveX(targetX, duration)
				.SetId(TweensId);
		}

		protected abstract void OnItemSelected();
	}
}
