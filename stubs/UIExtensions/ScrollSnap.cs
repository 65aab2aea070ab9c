// Stand-in for Unity UI Extensions' UnityEngine.UI.Extensions.ScrollSnap: pages a scroll view one child of its content at a time and reports the page shown.
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
	public class ScrollSnap : MonoBehaviour
	{
		public delegate void PageSnapChange(int page);

		/// <summary>Raised with the new page index (0-based) when the page changes.</summary>
		public event PageSnapChange onPageChange;

		/// <summary>
		/// The number of pages: the active children of the scroll view's content (the child
		/// "Viewport/Content", as in Unity's scroll view), at least 1. Counted when asked, since the
		/// callers fill the content after the popup opens.
		/// </summary>
		public int MaxPage
		{
			get
			{
				Transform content = transform.Find("Viewport/Content");
				int pages = 0;
				for (int i = 0; content != null && i < content.childCount; i++)
				{
					if (content.GetChild(i).gameObject.activeSelf) pages++;
				}
				return Mathf.Max(pages, 1);
			}
		}

		/// <summary>Raises onPageChange with the page; an index outside 0..MaxPage-1 is ignored (nothing is scrolled).</summary>
		public void ChangePage(int page)
		{
			if (page < 0 || page >= MaxPage) return;
			if (onPageChange != null) onPageChange(page);
		}
	}
}
