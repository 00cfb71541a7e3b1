/*
 * Backs a connection menu that holds a fixed array of titled item view models, a selected index, a
 * selected item and an open flag. Setting the index picks the matching item. An item is told it is
 * shown when it becomes selected or when the menu opens. A title change on any registered item
 * closes the menu, and a command opens the connections dialog through the dialog service.
 */
using BRARIVIA.SystemStatistics.Amplitude;

using System;

using DevExpress.Mvvm;

using Utils.ValidationAttributes;

using System.Windows.Input;
using ChartPanels;

[PublicAPI]
sealed class ConnectionMenuViewModel : ViewModelBase
{
    readonly IAmplitudeService amplitudeService;
    TitledViewModel selectedItem;
    int selectedItemIndex;
    bool isOpen;
    readonly TitledViewModel[] items;
    readonly ICommand showConnectorsCommand;

    public void OpenQuickStart()
    {
        // Setting IsOpen runs OnIsOpenChanged, so the selected item is notified before the quick
        // start event is reported.
        IsOpen = true;
        amplitudeService.OpenedQuickStart(false);
    }
    public TitledViewModel[] ItemsSource {
        get {
            return items;
        }
    }

    public int SelectedItemIndex
    {
        get { return selectedItemIndex; }
        set {
            SetValue( ref selectedItemIndex, value, () => {
                // The stored index is clamped into the array bounds before the lookup. With three
                // items, 5 selects item 2 and -1 selects item 0, while the stored index keeps the
                // raw value.
                var index = Math.Min( Math.Max( SelectedItemIndex, 0 ), ItemsSource.Length - 1 );
                SelectedItem = ItemsSource[index];
            }, EmbeddedStringLoader.Lookup( 1805381022 ) );
        }
    }

    public TitledViewModel SelectedItem
    {
        [CanBeNull]
        get { return selectedItem; }
        [param: CanBeNull]
        set { SetValue( ref selectedItem, value, OnSelectedItemChanged, EmbeddedStringLoader.Lookup( 1805382274 ) ); }
    }

    public bool IsOpen {
        get {
            return isOpen;
        }
        set {
            SetValue( ref isOpen, value, OnIsOpenChanged, EmbeddedStringLoader.Lookup( 1805381238 ) );
        }
    }
    TItem RegisterItem<TItem>( TItem item ) where TItem : TitledViewModel {
        // This subscription is what lets a title change close the menu. The item then gets this
        // view model as its parent and is returned.
        item.AddTitleChangedHandler( OnItemTitleChanged );
        return DevExpress.Mvvm.POCO.POCOViewModelExtensions.SetParentViewModel( item, (object)this );
    }
    void OnItemTitleChanged( object sender, EventArgs e )
        => IsOpen = false;
    void RefreshTitles() {
        foreach ( var item in ItemsSource ) {
            item.RefreshTitle();
        }
    }

    void OnSelectedItemChanged() {
        SelectedItem?.OnShown();
    }
    void UpdateSelectedItem() {
        var index = Math.Min( Math.Max(SelectedItemIndex, 0), ItemsSource.Length - 1 );
        SelectedItem = ItemsSource[index];
    }

    void OnIsOpenChanged() {
        // Closing the menu has no further effect; only a change to open notifies the selected
        // item.
        if ( !IsOpen ) {
            return;
        }

        SelectedItem?.OnShown();
    }

    public ICommand ShowConnectorsCommand
    {
        get
        {
            return showConnectorsCommand;
        }
    }
    bool CanShowConnectors()
        => true;
    void ShowConnectors() {
        IDialogService dialogService = GetService<IDialogService>(EmbeddedStringLoader.Lookup(1805349171));
        DialogExtensions2.ShowConnectionsList(dialogService, this, null);
    }
}
