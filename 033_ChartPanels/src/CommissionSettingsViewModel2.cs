/*
 * Exposes a dialog model for editing commissions per instrument. InitializeAsync loads the stored
 * entries on a worker thread, sorts them by instrument and wraps each in a child view model
 * parented to this one. The commands then act on that list: OK writes every child back to the
 * store, Reset sets every commission to zero, and Apply-all copies CommonCommission into every
 * child. ItemsSource stays null until InitializeAsync finishes, so the commands depend on it
 * having run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Platform.Settings.Common;

internal sealed class CommissionSettingsViewModel2 : ViewModelBase, IWithDefaultDialogSize, ISupportInitializeAsync
{
	private readonly ICommissionStore store;

	private decimal commonCommission;

	private IEnumerable<CommissionSettingsViewModel> itemsSource;

	private readonly Size defaultDialogSize;

	private bool isInitialized;

	private readonly IDelegateCommand okCommand;

	private readonly IDelegateCommand resetCommand;

	private readonly IDelegateCommand applyAllCommissionCommand;

	public CommissionSettingsViewModel2(ICommissionStore d)
	{
		if (d == null)
		{
			throw new ArgumentNullException("settings");
		}
		store = d;
		// Fixed dialog size of 350 wide by 500 high, reported through DefaultDialogSize.
		defaultDialogSize = new Size(350.0, 500.0);
		okCommand = new DelegateCommand(delegate
		{
			// Select is deferred, so each child's SaveToModel runs only as SaveCommissions
			// enumerates the sequence, once per enumeration.
			store.SaveCommissions(ItemsSource.Select(delegate(CommissionSettingsViewModel s)
			{
				s.SaveToModel();
				return s.Model;
			}));
		});
		resetCommand = new DelegateCommand<System.ComponentModel.CancelEventArgs>(delegate(System.ComponentModel.CancelEventArgs s)
		{
			// Setting Cancel cancels the cancelable action that raised the command; only the
			// commissions are zeroed.
			s.Cancel = true;
			ApplyCommission(0m);
		});
		applyAllCommissionCommand = new DelegateCommand(delegate
		{
			ApplyCommission(CommonCommission);
		});
	}

	public IEnumerable<CommissionSettingsViewModel> ItemsSource
	{
		get
		{
			return itemsSource;
		}
		set
		{
			SetValue(ref itemsSource, value, "ItemsSource");
		}
	}

	public Size DefaultDialogSize => defaultDialogSize;

	public decimal CommonCommission
	{
		get
		{
			return commonCommission;
		}
		set
		{
			SetValue(ref commonCommission, value, "CommonCommission");
		}
	}

	private void ApplyCommission(decimal d)
	{
		// Assumes InitializeAsync has filled ItemsSource, because enumerating a null ItemsSource
		// throws.
		foreach (CommissionSettingsViewModel item in ItemsSource)
		{
			item.Commission = d;
		}
	}

	private CommissionSettingsViewModel CreateItem(CommissionDataSettings d)
	{
		return new CommissionSettingsViewModel(d).SetParentViewModel(this);
	}

	public bool IsInitialized
	{
		get
		{
			return isInitialized;
		}
		private set
		{
			isInitialized = value;
		}
	}

	public async Task InitializeAsync()
	{
		if (!IsInitialized)
		{
			// LoadItems runs on the thread pool, and the assignment runs after the await.
			// IsInitialized is set only after a successful load, so a failed call can be repeated,
			// but two overlapping calls both load.
			ItemsSource = await Task.Run(LoadItems);
			IsInitialized = true;
		}
	}

	public IDelegateCommand OkCommand => okCommand;

	public IDelegateCommand ResetCommand => resetCommand;

	public IDelegateCommand ApplyAllCommissionCommand => applyAllCommissionCommand;

	private CommissionSettingsViewModel[] LoadItems()
	{
		return (from s in store.GetCommissions()
			orderby s.Instrument
			select s).Select(CreateItem).ToArray();
	}
}
