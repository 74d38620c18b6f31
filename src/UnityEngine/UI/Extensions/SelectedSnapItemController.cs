/*
 * Enlarges scroll snap children as they near the centre of the viewport, or of the scroll rect
 * when there is no viewport. Start records that centre in world space once and subscribes
 * UpdateScroll to the scroll rect's value changes. Each scroll then rescales every child.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
	public class SelectedSnapItemController : MonoBehaviour {
		ScrollSnapBase scrollSnap;
		/// <summary>
		/// Captured once in Start, so it does not follow the viewport if that later moves or
		/// resizes.
		/// </summary>
		Vector3 centerPosition;

		[SerializeField]
		float horizonOffset = 2.0f;
		[Tooltip("max scale delta")]
		[SerializeField]
		float maxScale = 0.5f;

		void Start () {
			scrollSnap = GetComponent<ScrollSnapBase>();
			var itemCorners = new Vector3[4];
			if(scrollSnap._scroll_rect.viewport != null)
			{
				scrollSnap._scroll_rect.viewport.GetWorldCorners(itemCorners);
				// Corners 0 and 2 of GetWorldCorners are the bottom-left and top-right corners, so
				// their midpoint is the viewport's centre.
				centerPosition = (itemCorners[0] + itemCorners[2]) * 0.5f;
			}
			else
			{
				scrollSnap._scroll_rect.GetComponent<RectTransform>().GetWorldCorners(itemCorners);
				centerPosition = (itemCorners[0] + itemCorners[2]) * 0.5f;
			}
			scrollSnap._scroll_rect.onValueChanged.AddListener(UpdateScroll);
		}

		void UpdateScroll(Vector2 offset)
		{
			// 个々のアイテムの(ItemCenterPOS.X-CenterPOS.X)をスクロール値に代入
			float scroll = 0;
			float scale = 1;
			float max = scale;
			int count = 0;
			// The count-th child of content is matched with ChildScrollSnapItems[count], so both
			// lists must share the same order and length.
			foreach (RectTransform item in scrollSnap._scroll_rect.content) {
				scroll = centerPosition.x - item.position.x;
				// 絶対値化
				scroll = Mathf.Abs(scroll);
				// horizonOffset値より大きい場合は、
				if (scroll > horizonOffset) {
					scale = 1;
				} else {
					// Scale grows linearly toward the centre: with horizonOffset 2 and maxScale
					// 0.5, an item 1 unit away gets 1 + 0.5 × 0.5 = 1.25, and one at the centre
					// gets 1.5.
					scroll = (horizonOffset - scroll) / horizonOffset;
					scroll *= maxScale;
					scale = scroll + 1;
				}
				// Only X and Y are scaled; Z stays 1.
				scrollSnap.ChildScrollSnapItems [count].Content.localScale = new Vector3 (scale, scale, 1);
				if (scale > max) {
					max = scale;
				}
				count++;
			}
		}
	}
}
