/*
 * Base view model holding a fixed id, a visibility flag and a title computed by a supplied
 * function. RefreshTitle calls that function again to update the title.
 */
using System;
using DevExpress.Mvvm;

namespace ChartPanels;

internal abstract class TitledViewModel : ViewModelBase
{
	private readonly Func<string> _titleGetter;
	private string _title;

	private bool _isVisible = true;

	private readonly string _id;

	private event EventHandler TitleChanged;

	protected TitledViewModel(string id, Func<string> titleGetter)
	{
		if (titleGetter is null)
			throw new ArgumentNullException(nameof(titleGetter));

		_titleGetter = titleGetter;
		// The getter runs once here; the title stays fixed until RefreshTitle is called.
		Title = titleGetter();
		_id = id;
	}

	public void AddTitleChangedHandler(EventHandler handler)
	{
		TitleChanged += handler;
	}

	public void RemoveTitleChangedHandler(EventHandler handler)
	{
		TitleChanged -= handler;
	}


	public string Name => _id;

	public string Title
	{
		get => _title;
		set => SetValue(ref _title, value);
	}


	public bool IsVisible
	{
		get => _isVisible;
		set => SetValue(ref _isVisible, value);
	}


	public virtual void RefreshTitle()
	{
		Title = _titleGetter?.Invoke();
	}

	public virtual void OnShown()
	{
	}

	/// <summary>
	/// Setting Title does not raise TitleChanged, so derived classes call this to notify handlers.
	/// </summary>
	protected void RaiseTitleChanged()
	{
		TitleChanged?.Invoke(this, EventArgs.Empty);
	}
}
