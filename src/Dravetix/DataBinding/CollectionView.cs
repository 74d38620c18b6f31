using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Dravetix.DataBinding
{
    /// <summary>
    /// An item of a collection view; Index is its place among the items the view shows.
    /// </summary>
    public interface ICollectionViewItem
    {
        int Index { get; set; }
    }

    /// <summary>
    /// A sorted and filtered view over a list, as a list view shows it.
    /// </summary>
    public interface ICollectionView : IEnumerable
    {
        Comparison<object> Sort { get; set; }
        Predicate<object> Filter { get; set; }
        int Count { get; }
        void Refresh();
    }

    /// <summary>
    /// Refresh applies the filter, then the sort (stable), and numbers the shown items; items that
    /// the filter hides get Index -1.
    /// </summary>
    public class CollectionView : ICollectionView
    {
        private readonly IEnumerable source;
        private List<object> items = new List<object>();

        public CollectionView(IEnumerable source)
        {
            this.source = source;
            Refresh();
        }

        public Comparison<object> Sort { get; set; }
        public Predicate<object> Filter { get; set; }

        public int Count
        {
            get { return items.Count; }
        }

        public void Refresh()
        {
            var all = source.Cast<object>().ToList();
            IEnumerable<object> shown = Filter == null ? all : all.Where(item => Filter(item));
            if (Sort != null)
            {
                shown = shown.OrderBy(item => item, Comparer<object>.Create(Sort));
            }

            items = shown.ToList();
            foreach (var item in all.Except(items).OfType<ICollectionViewItem>())
            {
                item.Index = -1;
            }

            for (int i = 0; i < items.Count; i++)
            {
                var viewItem = items[i] as ICollectionViewItem;
                if (viewItem != null)
                {
                    viewItem.Index = i;
                }
            }
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
