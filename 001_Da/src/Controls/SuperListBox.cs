using System;
using System.Collections.Generic;

namespace Da.Controls
{
    /// <summary>
    /// How the list scrolls when a row is selected.
    /// </summary>
    public enum SuperListBoxSelectionOffsetMode
    {
        /// <summary>The list does not scroll.</summary>
        None = 0,
        /// <summary>The list scrolls by as many rows as the selection moved, so the selected row
        /// stays where the previously selected row was on screen.</summary>
        Offset = 1,
        /// <summary>The list scrolls the fewest rows that bring the selected row into view.</summary>
        Nearest = 2,
    }

    /// <summary>
    /// One row of the list: its id, the id of the row it folds under (null for a root row),
    /// whether it starts collapsed, and what it shows.
    /// </summary>
    public sealed class SuperListBoxItem
    {
        public SuperListBoxItem(int id, int? parentId, bool isCollapsed, object content)
        {
            Id = id;
            ParentId = parentId;
            IsCollapsed = isCollapsed;
            Content = content;
        }

        public int Id { get; }
        public int? ParentId { get; }
        public bool IsCollapsed { get; }
        public object Content { get; }
    }

    /// <summary>
    /// The state behind a list box of rows that fold under one another: the rows, which rows are
    /// collapsed, the selected row and the first row in view. Rows are found by their id; the
    /// selection and the scroll position are row positions in the list.
    /// </summary>
    public sealed class SuperListBoxController
    {
        private readonly List<SuperListBoxItem> items = new List<SuperListBoxItem>();
        private readonly Dictionary<int, SuperListBoxItem> itemsById = new Dictionary<int, SuperListBoxItem>();
        private readonly HashSet<int> collapsedIds = new HashSet<int>();

        public SuperListBoxController()
        {
        }

        /// <summary>Position of the selected row, null when nothing is selected.</summary>
        public int? SelectedIndex { get; private set; }

        /// <summary>Position of the first row in view.</summary>
        public int FirstVisibleIndex { get; private set; }

        /// <summary>How many rows the view shows at once; the view sets it when it lays out.</summary>
        public int VisibleRowCount { get; set; } = 1;

        /// <summary>
        /// Appends the rows in order; a row that starts collapsed is recorded as collapsed.
        /// </summary>
        public void AddRange(List<SuperListBoxItem> newItems)
        {
            foreach (SuperListBoxItem item in newItems)
            {
                items.Add(item);
                itemsById[item.Id] = item;
                if (item.IsCollapsed)
                {
                    collapsedIds.Add(item.Id);
                }
            }
        }

        public bool GetIsCollapsed(int id) => collapsedIds.Contains(id);

        /// <summary>
        /// Whether any row above this one in the folding (its parent, the parent's parent ...) is
        /// collapsed. An unknown id has none.
        /// </summary>
        public bool HasCollapsedAncestor(int id)
        {
            int? parentId = itemsById.TryGetValue(id, out SuperListBoxItem item) ? item.ParentId : null;
            while (parentId.HasValue)
            {
                if (collapsedIds.Contains(parentId.Value))
                {
                    return true;
                }
                parentId = itemsById.TryGetValue(parentId.Value, out SuperListBoxItem parent) ? parent.ParentId : null;
            }
            return false;
        }

        /// <summary>
        /// Selects the row at the position (null clears the selection) and scrolls as the mode
        /// says. With Offset and no previous selection the list scrolls as with Nearest.
        /// </summary>
        public void Select(int? index, SuperListBoxSelectionOffsetMode mode)
        {
            int? previous = SelectedIndex;
            SelectedIndex = index;
            if (!index.HasValue)
            {
                return;
            }
            switch (mode)
            {
                case SuperListBoxSelectionOffsetMode.Offset when previous.HasValue:
                    ScrollTo(FirstVisibleIndex + (index.Value - previous.Value));
                    break;
                case SuperListBoxSelectionOffsetMode.Offset:
                case SuperListBoxSelectionOffsetMode.Nearest:
                    if (index.Value < FirstVisibleIndex)
                    {
                        ScrollTo(index.Value);
                    }
                    else if (index.Value >= FirstVisibleIndex + VisibleRowCount)
                    {
                        ScrollTo(index.Value - VisibleRowCount + 1);
                    }
                    break;
            }
        }

        public void ScrollToTop() => FirstVisibleIndex = 0;

        public void ScrollToBottom() => ScrollTo(items.Count - VisibleRowCount);

        private void ScrollTo(int firstVisibleIndex) =>
            FirstVisibleIndex = Math.Max(0, Math.Min(firstVisibleIndex, items.Count - VisibleRowCount));
    }
}
