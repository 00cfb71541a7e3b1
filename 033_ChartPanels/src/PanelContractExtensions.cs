/*
 * Shares a selected contract among the panels of a workspace that have the same layout id and the
 * same selected group. Each helper first climbs the chain of parent view models to find the owning
 * panel and the workspace, then filters the workspace's panels. A missing workspace or a null
 * group yields no panels. Contracts are pushed to other panels only while replay is stopped, and
 * are pulled from them when a holder joins a group.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CommonServiceLocator;

using DevExpress.Mvvm.POCO;

using BRARIVIA.Core.Models;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Docking.ViewModels.Workspaces;

/// <summary>
/// Helpers that share the selected contract between panels of the same group.
/// </summary>
internal static class PanelContractExtensions
{
    #region Fields

    /// <summary>
    /// The session is resolved from the service locator on first use, which happens in
    /// ApplyContract.
    /// </summary>
    private static readonly Lazy<WorkspaceSession> workspaceSession =
        new Lazy<WorkspaceSession>(() => ServiceLocator.Current.GetInstance<WorkspaceSession>());

    #endregion

    #region Public methods

    public static int? GetSelectedGroup(this object viewModel)
    {
        var panel = FindPanel(viewModel);
        return panel?.SelectedGroup;
    }

    /// <summary>
    /// The calling panel is not excluded, so its own contract can be returned when it comes first.
    /// </summary>
    public static Contract GetFirstContract(this object viewModel)
    {
        return GetPanels(viewModel)
            .Select(p => p.DataContext)
            .OfType<IContractHolder>()
            .Select(h => h.Contract)
            .FirstOrDefault();
    }

    public static void ApplyContractToGroup(this IContractHolder holder, int? group)
    {
        if (!group.HasValue)
        {
            return;
        }

        // Only up to five ancestors are searched for the workspace.
        var workspace = FindWorkspace(holder, 5);
        var targetPanel = FindPanel(holder);

        var dataContexts = workspace == null
            ? null
            : GetPanels(workspace, group, targetPanel?.LayoutId)
                .Where(p => p != targetPanel)
                .Select(p => p.DataContext);

        if (dataContexts == null)
        {
            dataContexts = Enumerable.Empty<object>();
        }

        WatchlistViewModel watchlist = null;
        IContractHolder contractHolder = null;

        // A watchlist is only remembered while scanning continues. The first other contract holder
        // ends the loop and takes precedence over any watchlist.
        foreach (var dataContext in dataContexts)
        {
            if (dataContext is WatchlistViewModel watchlistViewModel)
            {
                watchlist = watchlistViewModel;
            }
            else if (dataContext is IContractHolder otherHolder)
            {
                contractHolder = otherHolder;
                break;
            }
        }

        // When no contract holder was found, the contract comes from the instrument of the
        // selected item in the last watchlist seen.
        var contract = contractHolder?.Contract ?? watchlist?.SelectedItem?.Instrument.GetContract();

        // If nothing in the group yields a contract, the holder keeps its current one.
        if (contract != null)
        {
            holder.Contract = contract;
        }
    }

    public static IEnumerable<IPanelViewModel> GetPanels(this object viewModel)
    {
        var workspace = FindWorkspace(viewModel, 5);
        var panel = FindPanel(viewModel);

        var panels = workspace == null
            ? null
            : GetPanels(workspace, panel?.SelectedGroup, panel?.LayoutId);

        return panels ?? Enumerable.Empty<IPanelViewModel>();
    }

    public static void ApplyContract(this object context, Contract contract)
    {
        // Propagation is skipped unless replay is stopped.
        if (!ReplayExtensions.IsStopped(workspaceSession.Value.ReplayState))
        {
            return;
        }

        var dataContexts = GetPanels(context)
            .Select(p => p.DataContext)
            .Where(c => c != context);

        foreach (var dataContext in dataContexts)
        {
            if (dataContext is WatchlistViewModel watchlist)
            {
                // Watchlists receive only the identifier and select the matching row themselves.
                watchlist.SelectContract(contract.Identifier);
            }
            else if (dataContext is IContractHolder holder)
            {
                holder.Contract = contract;
            }
        }
    }

    #endregion

    #region Private methods

    private static IPanelViewModel FindPanel(this object viewModel)
    {
        // A panel passed in directly is returned at once. Otherwise the loop climbs parents until
        // one of them is a panel, or returns null when the chain ends.
        var panel = viewModel as IPanelViewModel;

        while (panel == null)
        {
            var parent = viewModel.GetParentViewModel<object>();

            if (parent == null)
            {
                break;
            }

            panel = parent as IPanelViewModel;
            viewModel = parent;
        }

        return panel;
    }

    private static WorkspaceViewModel FindWorkspace(this object viewModel, int maxDepth)
    {
        var depth = 0;

        while (true)
        {
            var parent = viewModel.GetParentViewModel<object>();

            if (parent == null)
            {
                break;
            }

            // The check counts ancestors, so with maxDepth 5 the parents at levels 1 to 5 are
            // tested and the sixth stops the search.
            if (depth++ >= maxDepth)
            {
                break;
            }

            if (parent is WorkspaceViewModel workspace)
            {
                return workspace;
            }

            viewModel = parent;
        }

        return null;
    }

    private static IEnumerable<IPanelViewModel> GetPanels(this WorkspaceViewModel workspace, int? selectedGroup, string layoutId)
    {
        if (!selectedGroup.HasValue)
        {
            return Enumerable.Empty<IPanelViewModel>();
        }

        // A null layout id counts as equal to an empty one.
        return workspace.ActualPanelsSource
            .Where(p => (p.LayoutId ?? string.Empty) == (layoutId ?? string.Empty))
            .Where(p => p.SelectedGroup == selectedGroup);
    }

    #endregion
}
