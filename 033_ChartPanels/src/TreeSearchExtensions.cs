/*
 * Helpers for a searchable instrument tree that walk ChildsSource and Parent links. They reset
 * search state, expand or collapse whole subtrees, list instrument items and ancestor groups, and
 * score how closely an instrument's name or code matches search text, using LevenshteinDistance
 * and MinOf.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using DevExpress.Mvvm.Native;

internal static class TreeSearchExtensions
{
    /// <summary>
    /// Returns false for an empty sequence, the shared IsChecked value when all items agree
    /// (possibly null), and null as soon as an item differs from the first.
    /// </summary>
    public static bool? CommonIsChecked(this IEnumerable<ISearchableTreeItem> items)
    {
        bool? result = new bool?(false);
        bool isFirst = true;
        foreach (ISearchableTreeItem item in items)
        {
            if (isFirst)
            {
                isFirst = false;
                result = item.IsChecked;
            }
            if (result != item.IsChecked)
                return null;
        }
        return result;
    }

    public static void ClearSearchState(this ISearchableTreeItem item)
    {
        item.IsExpanded = false;
        item.SearchMetric = 0;
        DXObservableCollection<FilterNode> children = item.ChildsSource;
        if (children == null || children.Count == 0)
            return;
        // Nodes with null or empty ChildsSource keep their FilteredChildsSource; otherwise it
        // becomes a full copy of the children, each reset first.
        ObservableCollection<FilterNode> filtered = new ObservableCollection<FilterNode>(
            (IEnumerable<FilterNode>)children
        );
        foreach (FilterNode child in filtered)
            ClearSearchState(child);
        item.FilteredChildsSource = filtered;
    }

    public static void ExpandAll(this ISearchableTreeItem item)
    {
        item.IsExpanded = true;
        IEnumerable<FilterNode> children = item.ChildsSource;
        foreach (FilterNode child in children ?? Enumerable.Empty<FilterNode>())
            ExpandAll(child);
    }

    public static void CollapseAll(this ISearchableTreeItem item)
    {
        item.IsExpanded = false;
        IEnumerable<FilterNode> children = item.ChildsSource;
        foreach (FilterNode child in children ?? Enumerable.Empty<FilterNode>())
            CollapseAll(child);
    }

    /// <summary>
    /// Lazy pre-order walk: the item itself comes first if it is an instrument, then each child's
    /// subtree in ChildsSource order.
    /// </summary>
    public static IEnumerable<IInstrumentItem> GetDescendants(this ISearchableTreeItem item)
    {
        if (item is IInstrumentItem instrument)
            yield return instrument;
        IEnumerable<FilterNode> children = item.ChildsSource;
        foreach (FilterNode child in children ?? Enumerable.Empty<FilterNode>())
        {
            foreach (IInstrumentItem descendant in GetDescendants(child))
                yield return descendant;
        }
    }

    public static IEnumerable<ISearchableTreeItem> GetAncestors(this ISearchableTreeItem item)
    {
        // Nearest parent first, up to the root; the item itself is never included.
        for (FilterNode parent = item.Parent; parent != null; parent = parent.Parent)
            yield return parent;
    }

    public static int MatchScore(this IInstrumentItem item, Regex pattern, string searchText)
    {
        int nameScore = -1;
        string name = item.InstrumentName ?? string.Empty;
        if (pattern.IsMatch(name))
            nameScore = LevenshteinDistance(searchText, name);
        int codeScore = -1;
        string code = item.Code ?? string.Empty;
        if (pattern.IsMatch(code))
            codeScore = LevenshteinDistance(searchText, code);
        // A field whose pattern misses scores -1 and takes the other field's score, so the result
        // is the smaller matching distance, or -1 if neither matches; e.g. a name match at 3 with
        // a code miss gives 3.
        if (nameScore == -1)
            nameScore = codeScore;
        if (codeScore == -1)
            codeScore = nameScore;
        int[] scores = new int[2] { nameScore, codeScore };
        return MinOf(scores);
    }

    public static int LevenshteinDistance(this string source, string target)
    {
        if (source.Length == 1)
            return 0;
        int[,] distances;
        int row;
        int column;
        int sourceLength = source.Length;
        int targetLength = target.Length;
        distances = new int[sourceLength + 1, targetLength + 1];
        for (row = 0; row <= sourceLength; ++row)
            distances[row, 0] = row;
        for (column = 0; column <= targetLength; ++column)
            distances[0, column] = column;
        for (int i = 1; i <= sourceLength; ++i)
        {
            for (int j = 1; j <= targetLength; ++j)
            {
                // Cost is the position offset plus 1 for a case-insensitive mismatch; e.g. "ab"
                // against "ba" fills 1, 2, 2, then 2 in the final cell.
                int cost = Math.Abs(i - j);
                cost = char.ToLowerInvariant(source[i - 1])
                != char.ToLowerInvariant(target[j - 1]) ? cost + 1 : cost;
                int[] candidates = new int[3]
                {
                    distances[i - 1, j] + 1,
                    distances[i, j - 1] + 1,
                    distances[i - 1, j - 1] + cost
                };
                distances[i, j] = MinOf(candidates);
            }
        }
        return distances[sourceLength, targetLength];
    }

    public static int MinOf(int[] values)
    {
        // Enumerable.Min throws on an empty array; callers here pass two or three values.
        return ((IEnumerable<int>)values).Min();
    }

    /// <summary>
    /// Reverse puts the root group first, and only InstrumentGroupItem ancestors add names; root
    /// "A" above "B" gives "A|B".
    /// </summary>
    public static string GetFullName(this IInstrumentItem item) => string.Join(
        "|",
        Enumerable.Select<InstrumentGroupItem, string>(
            GetAncestors((ISearchableTreeItem)item).OfType<InstrumentGroupItem>().Reverse<InstrumentGroupItem>(),
            group => group.Name
        )
    );

    public static string GetContractName(this IInstrumentItem item)
    {
        // ShortName is preferred, then Name; null without a contract.
        string contractName =
            item.Contract?.ShortName
        ?? item.Contract?.Name;
        return contractName;
    }
}
