/*
 * Exposes a serialized Content rect that scroll snap code scales; its state hooks do nothing.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
	public class ScrollSnapItem : MonoBehaviour, IScrollSnapItem {
		[Header("Target")]
		[SerializeField]
		private RectTransform content;

		public RectTransform Content {
			get { return this.content; }
		}

		public void NormalState(){
		}

		public void SelectedState(){
		}
	}
}
