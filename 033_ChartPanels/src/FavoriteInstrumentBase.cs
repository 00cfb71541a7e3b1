/*
 * Tree node for one contract in a searchable instrument list, which the user can mark as a
 * favorite. FavoriteCommand flips IsFavorite and then subscribes or unsubscribes this node with
 * the favorites service. A derived class must supply that service through SetFavoritesService
 * before the command runs. Name and Code are read from the Contract, GroupName is built once from
 * the tree and cached, and search scoring is handed to TreeSearchExtensions.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Input;
using DevExpress.Mvvm;
using BRARIVIA.Core.Models;

internal abstract class FavoriteInstrumentBase :
  FilterNode,
  IInstrumentItem,
  ISearchableTreeItem,
  INotifyPropertyChanged
{
  private bool isFavorite;
  private string groupName;
  private int order;
  private IEventSubscriber favoritesService;
  private string instrumentName;
  private Contract contract;
  private readonly ICommand favoriteCommand;

  protected FavoriteInstrumentBase()
  {
    this.favoriteCommand = new DelegateCommand(new Action(() =>
    {
      // The flag is flipped first, so the branch below acts on the new state: turning it on
      // subscribes, turning it off unsubscribes.
      this.IsFavorite = !this.IsFavorite;
      if (this.IsFavorite)
        this.GetFavoritesService().Subscribe(this);
      else
        this.GetFavoritesService().Unsubscribe(this);
    }));
  }

  protected FavoriteInstrumentBase(Contract contract, FilterNode parent)
    : this()
  {
    if ((object) contract == null)
      throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805269885));
    if ((object) parent == null)
      throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805269832));
    // Runs after the parameterless constructor has created the command.
    this.Contract = contract;
    this.Parent = parent;
  }

  public override string Name
  {
    get
    {
      Contract contract = this.Contract;
      return (object) contract != null ? contract.Name : (string) null;
    }
  }

  public string GroupName
  {
    get
    {
      string name = this.groupName;
      // Computed on first read and then cached, so a later change of Parent or Contract does not
      // update it.
      if (name == null)
        this.groupName = name = TreeSearchExtensions.GetFullName(this);
      return name;
    }
  }

  public string ShortName
  {
    get
    {
      return TreeSearchExtensions.GetContractName(this);
    }
  }

  protected IEventSubscriber GetFavoritesService()
  {
    return this.favoritesService;
  }

  protected void SetFavoritesService(IEventSubscriber service)
  {
    this.favoritesService = service;
  }

  /// <summary>Показывает, что инструмент находится в избранном.</summary>
  public bool IsFavorite
  {
    get
    {
      return this.isFavorite;
    }
    set
    {
      this.SetProperty<bool>(ref this.isFavorite, value, EmbeddedStringLoader.Lookup(1805381257), (Action) null);
    }
  }

  public string InstrumentName
  {
    get
    {
      return this.instrumentName;
    }
    set
    {
      // Unlike IsFavorite and Order, this setter and the Contract setter raise no change
      // notification.
      this.instrumentName = value;
    }
  }

  /// <summary>Заимствуется из Contract.</summary>
  public string Code
  {
    get
    {
      Contract contract = this.Contract;
      return (object) contract != null ? contract.Code : (string) null;
    }
  }

  public Contract Contract
  {
    get
    {
      return this.contract;
    }
    set
    {
      this.contract = value;
    }
  }

  public int Order
  {
    get
    {
      return this.order;
    }
    set
    {
      this.SetProperty<int>(ref this.order, value, EmbeddedStringLoader.Lookup(1805269847), (Action) null);
    }
  }

  protected override int GetMatchMetric(Regex regex, string input)
  {
    // Search relevance for this node is computed from the node itself by TreeSearchExtensions.
    return TreeSearchExtensions.MatchScore(this, regex, input);
  }

  public ICommand FavoriteCommand
  {
    get
    {
      return this.favoriteCommand;
    }
  }
}
