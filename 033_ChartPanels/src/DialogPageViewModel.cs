/*
 * Base for dialog pages. The skip-load type is fixed at construction, and Title is a plain field
 * with no change notification. A changed SelectedAction raises notification and then calls the
 * virtual OnSelectedActionChanged hook, which is empty here, for subclasses to react.
 */
using DevExpress.Mvvm;

internal abstract class DialogPageViewModel : ViewModelBase
{
	private LoadInLayoutViewModel selectedAction;

	private string title;

	private readonly BRARIVIA.Docking.Settings.SkipLoadTypes skipLoadType;

	protected DialogPageViewModel(BRARIVIA.Docking.Settings.SkipLoadTypes skipLoadType)
	{
		this.skipLoadType = skipLoadType;
	}

	public string Title
	{
		get
		{
			return title;
		}
		set
		{
			title = value;
		}
	}

	public BRARIVIA.Docking.Settings.SkipLoadTypes SkipLoadType
	{
		get
		{
			return skipLoadType;
		}
	}

	public LoadInLayoutViewModel SelectedAction
	{
		get
		{
			return selectedAction;
		}
		set
		{
			this.SetProperty(ref selectedAction, value, "SelectedAction", delegate
			{
				this.OnSelectedActionChanged(value);
			});
		}
	}

	protected virtual void OnSelectedActionChanged(LoadInLayoutViewModel value)
	{
	}
}
