/*
 * Builds the instrument selection tree and keeps it current. CreateNode builds one group's subtree
 * from ready maps of groups to instruments and instruments to contracts. ResetTimerActivated takes
 * what was queued in _groupsPool, _instruments and _contracts and merges it into the existing tree
 * on the GUI thread. It goes level by level, groups, then instruments, then contracts, so that
 * each level finds its parent node in the map filled just before it. Favourites are gathered in a
 * list sorted by Order, and any that FavoriteContractsSource does not hold yet are appended to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRARIVIA.Core.Models;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Platform.Settings.Instruments;

internal sealed partial class InstrumentSelectionViewModel
{
    /// <summary>
    /// The settings entry the selection dialog keeps its favourites grid under.
    /// </summary>
    private const string SettingsName = nameof(InstrumentsSettings);

    /// <summary>
    /// A group's node with its instruments and their contracts below it, favourites marked.
    /// </summary>
    private InstrumentGroupItem CreateNode(InstrumentGroup group, IDictionary<InstrumentGroup, Instrument[]> instrumentsGroupMap,
                                           IDictionary<Instrument, Contract[]> contractsMap,
                                           IDictionary<ContractIdentifier, FavoriteContract> favorites,
                                           SortedList<int, IInstrumentItem> favoriteSource)
    {
        // A group with no entry in instrumentsGroupMap comes back as a node with no children added
        // here.
        var groupItem = CreateNode(group);
        if (!instrumentsGroupMap.TryGetValue(group, out var instruments))
            return groupItem;

        // The map handed to InsertInstruments holds only this group, so every instrument node is
        // placed under groupItem.
        var instrumentNodes = instruments.Select(instrument => CreateNode(instrument, groupItem)).ToArray();
        InsertInstruments(instrumentNodes, new Dictionary<InstrumentGroup, InstrumentGroupItem> { [group] = groupItem });
        // An instrument missing from contractsMap adds no contracts, so the lookup never throws
        // for it.
        var contracts = instruments.SelectMany(instrument => contractsMap.TryGetValue(instrument, out var list) ? list : Array.Empty<Contract>());
        // ToDictionary throws if the same instrument model appears twice in instruments.
        InsertContracts(contracts, instrumentNodes.ToDictionary(node => node.Model), favorites, favoriteSource);
        return groupItem;
    }

    /// <summary>
    /// After a quiet second the groups, instruments and contracts that came in meanwhile are put
    /// in their sorted places in the tree, on the UI thread; new favourites join the favourites.
    /// </summary>
    private void ResetTimerActivated()
    {
        // The queues are read on the calling thread before the GUI work is queued, and null
        // entries are dropped.
        var groups = DrainQueue(_groupsPool).Where(group => group != null).ToArray();
        var instruments = DrainQueue(_instruments).Where(instrument => instrument != null).ToArray();
        var contracts = DrainQueue(_contracts).Where(contract => contract != null).ToArray();

        this.GuiAsync(() =>
        {
            // Flatten yields every node at any depth, roots included, so items already in the tree
            // are found wherever they sit.
            var nodes = ChildsSource.SelectMany(Flatten).ToArray();
            var groupsMap = nodes.OfType<InstrumentGroupItem>().ToDictionary(node => node.Model);
            // New group nodes go into groupsMap before InsertGroups runs, so instruments in the
            // same batch can find their parent.
            var newGroups = groups.Where(group => !groupsMap.ContainsKey(group)).Select(CreateNode).ToArray();
            foreach (var group in newGroups)
                groupsMap[group.Model] = group;
            InsertGroups(newGroups, groupsMap);

            var instrumentsMap = nodes.OfType<InstrumentNode>().ToDictionary(node => node.Model);
            // An instrument is skipped in this pass if it is already in the tree or if its group
            // is in neither the tree nor this batch.
            var newInstruments = instruments
                .Where(instrument => !instrumentsMap.ContainsKey(instrument) && groupsMap.ContainsKey(instrument.Group))
                .Select(instrument => CreateNode(instrument, groupsMap[instrument.Group]))
                .ToArray();
            foreach (var instrument in newInstruments)
                instrumentsMap[instrument.Model] = instrument;
            InsertInstruments(newInstruments, groupsMap);

            // Keyed by contract identifier, so two favourites with the same identifier make
            // ToDictionary throw.
            var favorites = _contractManager.GetFavoriteContracts()
                .ToDictionary(favorite => InstrumentExtensions2.GetContractIdentifier(favorite), favorite => favorite);
            // Keyed by Order, and the indexer lets a later item with the same Order replace an
            // earlier one.
            var favoriteSource = new SortedList<int, IInstrumentItem>();
            foreach (var favorite in FavoriteContractsSource)
                favoriteSource[favorite.Order] = favorite;
            InsertContracts(contracts, instrumentsMap, favorites, favoriteSource);
            // Only the missing items are appended, in Order order but after the existing ones. For
            // example, existing orders 2 and 5 plus a new item at 3 give 2, 3, 5, and only item 3
            // is appended, after item 5.
            FavoriteContractsSource.AddRange(favoriteSource.Values.Where(favorite => !FavoriteContractsSource.Contains(favorite)).ToArray());
        });
    }

    /// <summary>
    /// A node whose ChildsSource is null counts as a leaf.
    /// </summary>
    private static IEnumerable<FilterNode> Flatten(FilterNode node) =>
        new[] { node }.Concat(node.ChildsSource?.SelectMany(Flatten) ?? Enumerable.Empty<FilterNode>());
}
