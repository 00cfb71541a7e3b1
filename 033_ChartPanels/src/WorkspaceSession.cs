/*
 * Holds the shared session state: the main view model, the active workspace, the replay player
 * state, its connection flag and the set of replay contracts. Property changes are reported
 * through PropertyChanged. ReplayState and ReplayIsConnected skip the notification when the value
 * has not changed. MainViewModel and ActiveWorkspace raise it on every assignment.
 */
using ChartPanels;
using BRARIVIA.Core.Models;
using BRARIVIA.Docking.ViewModels.Workspaces;
using BRARIVIA.Platform.ViewModels.ReplayPlayer;
using System;
using System.Collections.Generic;
using System.ComponentModel;

internal sealed class WorkspaceSession : BRARIVIA.Docking.Providers.ISession, INotifyPropertyChanged
    {
        private WorkspaceViewModel activeWorkspace;
        private MainViewModel mainViewModel;
        private ReplayPlayerStates replayState;
        private bool replayIsConnected;
        /// <summary>
        /// The readonly reference is handed out directly by ReplayContracts. Adding or removing
        /// contracts raises no PropertyChanged, so listeners must read the set again themselves.
        /// </summary>
        private readonly HashSet<Contract> replayContracts = new HashSet<Contract>();

        public MainViewModel MainViewModel
        {
            get => this.mainViewModel;
            set
            {
                // PropertyChanged is raised even when the same instance is assigned again.
                this.mainViewModel = value;
                this.OnPropertyChanged("MainViewModel");
            }
        }

        public ReplayPlayerStates ReplayState
        {
            get => this.replayState;
            set
            {
                if (this.replayState == value)
                    return;
                this.replayState = value;
                this.OnPropertyChanged(nameof(ReplayState));
            }
        }

        public bool ReplayIsConnected
        {
            get => this.replayIsConnected;
            set
            {
                if (this.replayIsConnected == value)
                    return;
                this.replayIsConnected = value;
                this.OnPropertyChanged(nameof(ReplayIsConnected));
            }
        }

    public HashSet<Contract> ReplayContracts => this.replayContracts;

        public void RaiseActiveWorkspaceLoaded()
    {
        // The delegate is copied to a local before the null check. A handler removed between the
        // check and the call therefore cannot cause a NullReferenceException.
        EventHandler activeWorkspaceLoaded = this.ActiveWorkspaceLoaded;
        if (activeWorkspaceLoaded == null)
            return;
        activeWorkspaceLoaded(this, EventArgs.Empty);
    }

    public WorkspaceViewModel ActiveWorkspace
    {
        get => this.activeWorkspace;
        set
        {
            // Assigning a workspace does not fire ActiveWorkspaceLoaded. That event goes out only
            // when RaiseActiveWorkspaceLoaded is called.
            this.activeWorkspace = value;
            this.OnPropertyChanged("ActiveWorkspace");
        }
    }

    public event EventHandler ActiveWorkspaceLoaded;

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
        // The local copy guards the null check here in the same way as RaiseActiveWorkspaceLoaded.
        PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
        if (propertyChanged == null)
            return;
        propertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
}
