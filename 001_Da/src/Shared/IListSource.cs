using System;
using System.Collections;
using System.Collections.Generic;

namespace Da.Shared
{
    /// <summary>One section of a sectioned list: an optional header item and its elements.</summary>
    public interface IListSection
    {
        /// <summary>The header shown above the elements, or null for none.</summary>
        object SectionItem { get; }
        IList Elements { get; }
    }

    /// <summary>A sectioned list with an identity, shown by a list control.</summary>
    public interface IListSource
    {
        Guid Id { get; }
        IReadOnlyList<IListSection> Sections { get; }
    }

    /// <summary>The part of one section that a search leaves visible.</summary>
    public interface IListVisibleSection
    {
        int SectionIdx { get; }
        /// <summary>True when the first visible element stands for "none" rather than an item.</summary>
        bool IsFirstElementPhantom { get; }
        IReadOnlyList<int> SortedVisibleElementIdxs { get; }
    }

    /// <summary>A sectioned list that can be narrowed by a search text.</summary>
    public interface ISearchableListSource
    {
        IReadOnlyList<IListSection> Sections { get; }
        IReadOnlyList<IListVisibleSection> Query(string searchText);
    }
}
