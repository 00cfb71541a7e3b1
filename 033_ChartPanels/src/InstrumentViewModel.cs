/*
 * Represents one instrument as a searchable, orderable tree item that can be marked as a favorite.
 * The constructor stores the group as the favorites service. The favorite command flips IsFavorite
 * and then subscribes or unsubscribes this item with that service. Name and Code come from the
 * assigned Contract, so both stay null until a contract is set, and changing the contract raises a
 * change for Name.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using System.Windows.Input;
using DevExpress.Mvvm;

using BRARIVIA.Core.Models;

internal sealed class InstrumentViewModel : InstrumentNode, IInstrumentItem, ISearchableTreeItem, INotifyPropertyChanged
{
    private bool favorite;
    private int order;
    private string groupName;
    private Contract contract;
    private IEventSubscriber favoritesService;
    private string instrumentName;
    private readonly ICommand favoriteCommand;

    public InstrumentViewModel(Instrument instrument, InstrumentGroupItem group)
        : base(instrument, group)
    {

        // The base constructor has already run with this instrument by the time this check throws.
        if (instrument == null)
            throw new ArgumentNullException(nameof(instrument));

        SetFavoritesService(group);

        InstrumentName = instrument.Name;

        favoriteCommand = new DelegateCommand(() =>
        {
            IsFavorite = !IsFavorite;

            if (IsFavorite)
                GetFavoritesService().Subscribe(this);
            else
                GetFavoritesService().Unsubscribe(this);
        });
    }

    public override string Name => Contract?.Name;

    protected IEventSubscriber GetFavoritesService()
    {
        return favoritesService;
    }

    protected void SetFavoritesService(IEventSubscriber favoritesService)
    {
        this.favoritesService = favoritesService;
    }

    protected override int GetMatchMetric(Regex r, string s)
    {
        return TreeSearchExtensions.MatchScore(this, r, s);
    }

    /// <summary>
    /// Computed on first read and then cached, so later moves in the tree do not refresh it.
    /// </summary>
    public override string GroupName => groupName ??= TreeSearchExtensions.GetFullName(this);

    public string ShortName => TreeSearchExtensions.GetContractName(this);

    public bool IsFavorite { get => favorite;
        set => SetProperty(ref favorite, value, nameof(IsFavorite)); }

    /// <summary>
    /// Unlike the other settable properties, this setter raises no change notification.
    /// </summary>
    public string InstrumentName { get => instrumentName;
        set => instrumentName = value; }

    public Contract Contract { get => contract;
        set => SetProperty(ref contract, value, nameof(Contract), OnContractChanged); }

    public int Order { get => order;
        set => SetProperty(ref order, value, nameof(Order));}

    public string Code => Contract?.Code;

    public ICommand FavoriteCommand => favoriteCommand;

    private void OnContractChanged()
    {
        OnPropertyChanged(nameof(Name));
    }
}
