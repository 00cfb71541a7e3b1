/*
 * Edits a composite portfolio whose groups each point at another portfolio from the data feed
 * connector, with a weight. Candidate portfolios live in PortfoliosSource. Adding a group moves
 * its portfolio out of PortfoliosSource into removedPortfolios, and deleting the group moves it
 * back, so one portfolio can back only one group. Assigning Model loads the ID and groups into
 * editable state. OkCommand writes them back through SaveToModel, which needs Model to be set
 * first.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using System;
using System.Windows.Controls;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using OBVENO.DataFeedsCore;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;
using BRARIVIA.Core;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Rendering.Services;

sealed class PortfolioEditViewModel : NotifyDataErrorInfoViewModel, IWithDefaultDialogSize
{
   private bool isNew;

   private string accountId;

   private ObservableCollection<PortfolioGroupViewModel> selectedPortfolioGroups;

   private Portfolio model;

   private Portfolio selectedAccount;

   private readonly ObservableCollection<PortfolioViewModel> portfoliosSource;

   /// <summary>
   /// Keyed by account ID. Holds the same view model instances taken out of PortfoliosSource, so
   /// Delete can put back the exact object rather than a new one.
   /// </summary>
   private readonly Dictionary<string, PortfolioViewModel> removedPortfolios = new Dictionary<string, PortfolioViewModel>();

   private readonly Size defaultDialogSize;

   private readonly ResizeMode resizeMode;

   private readonly IDelegateCommand okCommand;

   private readonly IDelegateCommand addCommand;

   private readonly IDelegateCommand deleteCommand;

   public PortfolioEditViewModel([NotNull] IDataFeedConnector connector) : base()
   {
      if (connector == null)
      {
         throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805263658));
      }

      // Fixed 400 by 350 dialog that the user cannot resize, exposed through
      // IWithDefaultDialogSize.
      this.defaultDialogSize = new Size(400.0, 350.0);
      this.resizeMode = ResizeMode.NoResize;
      this.SelectedPortfolioGroups = new ObservableCollection<PortfolioGroupViewModel>();
      // Only portfolios whose Accounts list is empty become candidates, so a portfolio that
      // already has groups is never offered as a group member.
      PortfolioViewModel[] array = (from portfolio in connector.Portfolios
                                    where (from portfolioGroup in portfolio.Accounts
                                           select portfolioGroup).Any() == false
                                    select this.CreatePortfolioViewModel(portfolio)).ToArray();
      this.portfoliosSource = new ObservableCollection<PortfolioViewModel>(array);
      // Preselects the first candidate, or null when there are none. A null selection keeps
      // AddCommand disabled.
      this.SelectedAccount = (from portfolioViewModel in this.PortfoliosSource
                              select portfolioViewModel.Model).FirstOrDefault();
      this.okCommand = new DelegateCommand(new Action(this.Save), new Func<bool>(this.CanSave), null);
      this.addCommand = new DelegateCommand(new Action(this.Add), new Func<bool>(this.CanAdd), null);
      this.deleteCommand = new DelegateCommand<PortfolioGroupViewModel>(new Action<PortfolioGroupViewModel>(this.Delete), groupViewModel => groupViewModel != null, null);
   }

   public bool IsNew
   {
      get
      {
         return this.isNew;
      }
      set
      {
         base.SetProperty<bool>(ref this.isNew, value, EmbeddedStringLoader.Lookup(1805370982));
      }
   }

   public string AccountID
   {
      get
      {
         return this.accountId;
      }
      set
      {
         // Whitespace-only or null values produce a validation error through ValidateAccountId.
         // CanSave checks the same condition separately.
         base.SetValidatableProperty<string>(ref this.accountId, value, new Func<string, ValidationResult>(this.ValidateAccountId), null, EmbeddedStringLoader.Lookup(1805263015));
      }
   }

   public Portfolio SelectedAccount
   {
      get
      {
         return this.selectedAccount;
      }
      set
      {
         // CanAdd depends on SelectedAccount, so the command is re-queried. The null check matters
         // because the constructor sets SelectedAccount before addCommand is created.
         this.SetProperty<Portfolio>(ref this.selectedAccount, value, EmbeddedStringLoader.Lookup(1805263665), delegate
         {
            IDelegateCommand delegateCommand = this.AddCommand;
            if (delegateCommand != null)
            {
               delegateCommand.RaiseCanExecuteChanged();
            }
         });
      }
   }

   public ObservableCollection<PortfolioViewModel> PortfoliosSource
   {
      get
      {
         return this.portfoliosSource;
      }
   }

   public ObservableCollection<PortfolioGroupViewModel> SelectedPortfolioGroups
   {
      get
      {
         return this.selectedPortfolioGroups;
      }
      set
      {
         base.SetProperty<ObservableCollection<PortfolioGroupViewModel>>(ref this.selectedPortfolioGroups, value, EmbeddedStringLoader.Lookup(1805263627));
      }
   }

   public Portfolio Model
   {
      get
      {
         return this.model;
      }
      set
      {
         // Setting Model replaces AccountID and the whole group list with the new portfolio's
         // data.
         this.SetProperty<Portfolio>(ref this.model, value, EmbeddedStringLoader.Lookup(1805382340), delegate
         {
            this.LoadFromModel(value);
         });
      }
   }

   [NotNull]
   public Size DefaultDialogSize
   {
      get
      {
         return this.defaultDialogSize;
      }
   }

   public ResizeMode ResizeMode
   {
      get
      {
         return this.resizeMode;
      }
   }

   [CanBeNull]
   private ValidationResult ValidateAccountId([CanBeNull] string value)
   {
      if (StringExtensions.IsNullOrWhiteSpace(value))
      {
         return new ValidationResult(false, BRARIVIA.Localization.Strings.NameIsRequiredError);
      }

      return ValidationResult.ValidResult;
   }

   /// <summary>
   /// A null portfolio or a null Accounts list yields an empty group list rather than an exception.
   /// </summary>
   private void LoadFromModel([CanBeNull] Portfolio portfolio)
   {
      this.AccountID = ((portfolio != null) ? portfolio.AccountID : null);
      IEnumerable<PortfolioGroupViewModel> enumerable;
      if (portfolio == null)
      {
         enumerable = null;
      }
      else
      {
         List<PortfolioGroup> accounts = portfolio.Accounts;
         if (accounts == null)
         {
            enumerable = null;
         }
         else
         {
            enumerable = from portfolioGroup in accounts
                         select this.CreateGroupViewModel(portfolioGroup);
         }
      }
      IEnumerable<PortfolioGroupViewModel> source;
      if ((source = enumerable) == null)
      {
         IEnumerable<PortfolioGroupViewModel> enumerable2 = Enumerable.Empty<PortfolioGroupViewModel>();
         source = enumerable2;
      }
      // Replaces the collection instance instead of clearing it. Bindings follow it through the
      // property change notification.
      this.SelectedPortfolioGroups = new ObservableCollection<PortfolioGroupViewModel>(source);
      // Each loaded group's portfolio is withdrawn from the candidates, so it cannot be added a
      // second time.
      foreach (PortfolioGroupViewModel groupViewModel in this.SelectedPortfolioGroups)
      {
         this.SetPortfolioAvailability(groupViewModel.AccountId, false);
      }
   }

   /// <summary>
   /// Requires a non-null portfolio with a non-null Accounts list. The existing groups are
   /// discarded and rebuilt from the edited list.
   /// </summary>
   private void SaveToModel([NotNull] Portfolio portfolio)
   {
      portfolio.AccountID = this.AccountID;
      portfolio.Accounts.Clear();
      portfolio.Accounts.AddRange(this.SelectedPortfolioGroups.Select(groupViewModel =>
      {
         // Each group is stamped with the portfolio's current ID before copying, so groups follow
         // an edited AccountID.
         groupViewModel.ParentAccountId = portfolio.AccountID;
         groupViewModel.CopyToModel();
         return groupViewModel.Model;
      }));
   }

   [NotNull]
   private PortfolioViewModel CreatePortfolioViewModel([NotNull] Portfolio portfolio)
   {
      return new PortfolioViewModel(portfolio).SetParentViewModel(this);
   }

   [NotNull]
   private PortfolioGroupViewModel CreateGroupViewModel([NotNull] PortfolioGroup portfolioGroup)
   {
      return new PortfolioGroupViewModel(this, portfolioGroup).SetParentViewModel(this);
   }

   /// <summary>
   /// Example for "A": when made unavailable, the view model for "A" moves to
   /// removedPortfolios["A"] and selection falls to the first remaining candidate. When made
   /// available, it is appended back and selected. A repeated call, or an ID not present, changes
   /// nothing.
   /// </summary>
   private void SetPortfolioAvailability(string accountId, bool available)
   {
      if (!available)
      {
         string id = accountId;
         PortfolioViewModel portfolioViewModel = this.PortfoliosSource.FirstOrDefault((PortfolioViewModel candidate) => candidate.AccountID == id);
         if (portfolioViewModel != null)
         {
            this.removedPortfolios[accountId] = portfolioViewModel;
            this.PortfoliosSource.Remove(portfolioViewModel);
            // Re-selecting keeps SelectedAccount from pointing at a withdrawn portfolio. It
            // becomes null once the list is empty.
            this.SelectedAccount = this.PortfoliosSource.FirstOrDefault<PortfolioViewModel>()?.Model;
            return;
         }
      }
      PortfolioViewModel removed;
      if (available && this.removedPortfolios.TryGetValue(accountId, out removed))
      {
         this.removedPortfolios.Remove(accountId);
         this.PortfoliosSource.Add(removed);
         this.SelectedAccount = removed.Model;
      }
   }

   public IDelegateCommand OkCommand
   {
      get
      {
         return this.okCommand;
      }
   }

   private bool CanSave()
   {
      // Saving needs a non-blank ID and at least one group.
      return !StringExtensions.IsNullOrWhiteSpace(this.AccountID) && this.SelectedPortfolioGroups.Any<PortfolioGroupViewModel>();
   }

   private void Save()
   {
      this.SaveToModel(this.Model);
   }

   public IDelegateCommand AddCommand
   {
      get
      {
         return this.addCommand;
      }
   }

   private bool CanAdd()
   {
      Portfolio portfolio = this.SelectedAccount;
      // Example: with groups for "A" and "B", selecting "B" disables Add and selecting "C" enables
      // it. All() is true on an empty group list.
      return portfolio != null && this.SelectedPortfolioGroups.All((PortfolioGroupViewModel groupViewModel) => groupViewModel.AccountId != portfolio.AccountID);
   }

   private void Add()
   {
      // CanAdd guarantees a non-null selection here. Withdrawing first changes SelectedAccount, so
      // the local copy keeps the chosen portfolio.
      Portfolio portfolio = this.SelectedAccount;
      this.SetPortfolioAvailability(portfolio.AccountID, false);
      // New groups start with a ratio of 1.
      this.SelectedPortfolioGroups.Add(this.CreateGroupViewModel(new PortfolioGroup
      {
         AccountId = portfolio.AccountID,
         Ratio = 1
      }));
   }

   public IDelegateCommand DeleteCommand
   {
      get
      {
         return this.deleteCommand;
      }
   }

   private void Delete(PortfolioGroupViewModel groupViewModel)
   {
      // The portfolio is restored to the candidates, and selected, before the group is dropped.
      this.SetPortfolioAvailability(groupViewModel.AccountId, true);
      this.SelectedPortfolioGroups.Remove(groupViewModel);
   }
}
