/*
 * Base for a multi-page wizard. It keeps the page list bound to the view, the current page, and a
 * separate record of pages it inserted so they can be removed later. The confirmer methods gate
 * each step on the current page's own async checks. On a successful ConfirmClose, a recycling page
 * may supply a generated page, which is placed straight after it and replaces the one it produced
 * before. Subclasses hook in through OnCurrentPageChanged and OnPageGenerating.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.POCO;
using BRARIVIA.SystemStatistics.Amplitude;

internal abstract class WizardViewModelBase : DevExpress.Mvvm.ViewModelBase, IAsyncConfirmer
{
	private readonly IAmplitudeService amplitudeService;

	/// <summary>
	/// Tracks only pages added through InsertPage, so RemoveAddedPages leaves the initial pages in
	/// place.
	/// </summary>
	private readonly List<WizardPageViewModel> addedPages = new List<WizardPageViewModel>();

	private readonly DevExpress.Mvvm.Native.DXObservableCollection<WizardPageViewModel> pages = new DevExpress.Mvvm.Native.DXObservableCollection<WizardPageViewModel>();

	private WizardPageViewModel currentPage;

	private bool isFinished;

	protected WizardViewModelBase(IAmplitudeService amplitudeService)
	{
		if (amplitudeService == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805268312));
		}
		this.amplitudeService = amplitudeService;
	}

	public bool IsFinished
	{
		get
		{
			return this.isFinished;
		}
		set
		{
			this.isFinished = value;
		}
	}

	public DXObservableCollection<WizardPageViewModel> PagesSource
	{
		get
		{
			return this.pages;
		}
	}

	public WizardPageViewModel CurrentPage
	{
		get
		{
			return this.currentPage;
		}
		set
		{
			if (!ReferenceEquals(this.currentPage, value))
			{
				WizardPageViewModel oldPage = this.currentPage;
				this.currentPage = value;
				this.RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805268263));
				// Runs after the notification and receives the previous page, which is null on the
				// first assignment.
				this.OnCurrentPageChanged(oldPage, value);
			}
		}
	}

	public async Task<bool> ConfirmClose(object argument)
	{
		if (!(await this.CurrentPage.ValidateAsync(argument)))
		{
			// On failed validation nothing changes: the hook is not called and no pages are added
			// or removed.
			return false;
		}
		this.OnPageGenerating(this.CurrentPage);
		if (this.CurrentPage is IPageRecycler recycler)
		{
			this.RemoveOldGeneratedPage(recycler);
			if (recycler.TryGetOldPage(out WizardPageViewModel page))
			{
				// With the current page at index 2, the generated page is inserted at index 3 and
				// remembered on the recycler, so the next pass removes it first.
				int currentIndex = this.PagesSource.IndexOf(this.CurrentPage);
				recycler.OldGeneratedPage = page;
				this.InsertPage(page, currentIndex + 1);
			}
		}
		return true;
	}

	public async Task<bool> ConfirmDelete(object argument)
	{
		if (!(await this.CurrentPage.CanLeaveAsync(argument)))
		{
			return false;
		}
		if (this.CurrentPage is IPageRecycler recycler)
		{
			this.RemoveOldGeneratedPage(recycler);
		}
		this.amplitudeService.ClickedSkipWizard();
		return true;
	}

	public async Task<bool> ConfirmSave(object argument)
	{
		return await this.CurrentPage.CanEnterAsync(argument);
	}

	public Task<bool> ConfirmReset(object argument)
	{
		this.IsFinished = true;
		return Task.FromResult(result: true);
	}

	protected virtual void OnCurrentPageChanged(WizardPageViewModel oldPage, WizardPageViewModel newPage)
	{
	}

	protected void InsertPage(WizardPageViewModel page, int? index)
	{
		page.SetParentViewModel(this);
		this.addedPages.Add(page);
		// With no index the page goes before the last one: with 4 pages it lands at index 3,
		// keeping the final page at the end.
		int insertIndex = index ?? (this.PagesSource.Count - 1);
		this.PagesSource.Insert(insertIndex, page);
	}

	protected void RemoveAddedPages()
	{
		foreach (WizardPageViewModel page in this.addedPages)
		{
			this.PagesSource.Remove(page);
		}
		this.addedPages.Clear();
	}

	protected virtual void OnPageGenerating(WizardPageViewModel page)
	{
	}

	private void RemoveOldGeneratedPage(IPageRecycler recycler)
	{
		WizardPageViewModel oldGeneratedPage = recycler.OldGeneratedPage;
		if (oldGeneratedPage != null)
		{
			this.PagesSource.Remove(oldGeneratedPage);
		}
		// Cleared even when no page was stored, so a later removal never targets a stale page.
		recycler.OldGeneratedPage = null;
	}
}
