/*
 * View model for a notes dialog. It carries a row note and a notes column, both hidden from
 * property browsing.
 */
using System.Windows;
using SyveFen.TradingModule.Columns;
using BRARIVIA.Docking.ViewModels;

sealed class NotesViewModel : LoggerSourceViewModelBase, IWithDefaultDialogSize
{
	public NotesViewModel()
	{
		// Set in the constructor so the default size is in place before the dialog reads it.
		DefaultDialogSize = new(360, 330);
	}

	[ System.ComponentModel.Browsable(false)]
	public RowNote Note { get => this.GetProperty(() => Note); set => this.SetProperty(() => Note, value);  }

	[ System.ComponentModel.Browsable(false)]
	public NotesColumn NotesColumn { get => this.GetProperty(() => NotesColumn); set => this.SetProperty(() => NotesColumn, value);  }

	public Size DefaultDialogSize { get => this.GetProperty(() => DefaultDialogSize); set => this.SetProperty(() => DefaultDialogSize, value);  }
}
