/*
 * Holds one grid column's layout state (width, visibility, display order, sizing and moving
 * permissions, pixel position) and publishes changes two ways: PropertyChanged for bindings and a
 * separate Changed event for layout listeners. Only Visible, VisibleIndex and ActualWidth pass
 * RaiseChanged to SetProperty, so only those three fire Changed when set through their setters.
 * ApplySettings and CreateSettings move width, visibility and order to and from a
 * ListViewColumnSettings, and Clone builds a copy through the subclass's CreateEmpty.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows;
using DevExpress.Mvvm;
using Utils.Xaml.ExtendedListView;

internal abstract class GridColumnBase : ViewModelBase, ILayoutElement
{
	private int visibleIndex;

	private bool allowSorting;

	private double actualWidth;

	private EventHandler? changed;

	private string? id;

	private int left;

	private bool visible = true;

	private GridLength width = new GridLength(30.0, GridUnitType.Star);

	private bool allowResize = true;

	private bool allowMoving = true;

	protected abstract GridColumnBase CreateEmpty();

	/// <summary>
	/// Lock-free add: if another thread swaps the delegate between the read and CompareExchange,
	/// the loop retries with the newer list, so no subscriber is lost.
	/// </summary>
	public void AddChanged(EventHandler handler)
	{
		EventHandler? current = this.changed;
		EventHandler? expected;
		do
		{
			expected = current;
			EventHandler updated = (EventHandler)Delegate.Combine(expected, handler);
			current = Interlocked.CompareExchange(ref this.changed, updated, expected);
		}
		while ((object?)current != expected);
	}

	/// <summary>
	/// Uses the same retry loop as AddChanged. Removing a handler that isn't subscribed leaves the
	/// list as it was, and removing the last one leaves null.
	/// </summary>
	public void RemoveChanged(EventHandler handler)
	{
		EventHandler? current = this.changed;
		EventHandler? expected;
		do
		{
			expected = current;
			EventHandler? updated = (EventHandler?)Delegate.Remove(expected, handler);
			current = Interlocked.CompareExchange(ref this.changed, updated, expected);
		}
		while ((object?)current != expected);
	}

	public GridColumnBase(string id)
	{
		Id = id;
	}

	/// <summary>
	/// Copies the settings-related fields but not Left and not the Changed subscribers.
	/// </summary>
	public GridColumnBase(GridColumnBase source)
	{
		Id = source.Id;
		width = source.Width;
		visible = source.Visible;
		visibleIndex = source.VisibleIndex;
		allowSorting = source.AllowSorting;
		allowResize = source.AllowResize;
		allowMoving = source.AllowMoving;
		actualWidth = source.ActualWidth;
	}

	public string? Id
	{
		get
		{
			return id;
		}
		private set
		{
			id = value;
		}
	}

	public int Left
	{
		get
		{
			return left;
		}
		set
		{
			left = value;
		}
	}

	public bool Visible
	{
		get
		{
			return visible;
		}
		set
		{
			SetProperty(ref visible, value, "Visible", RaiseChanged);
		}
	}

	public GridLength Width
	{
		get
		{
			return width;
		}
		set
		{
			SetProperty(ref width, value, "Width");
		}
	}

	public int VisibleIndex
	{
		get
		{
			return visibleIndex;
		}
		set
		{
			SetProperty(ref visibleIndex, value, "VisibleIndex", RaiseChanged);
		}
	}

	public bool AllowSorting
	{
		get
		{
			return allowSorting;
		}
		set
		{
			SetProperty(ref allowSorting, value, "AllowSorting");
		}
	}

	public bool AllowResize
	{
		get
		{
			return allowResize;
		}
		set
		{
			SetProperty(ref allowResize, value, "AllowResize");
		}
	}

	public bool AllowMoving
	{
		get
		{
			return allowMoving;
		}
		set
		{
			SetProperty(ref allowMoving, value, "AllowMoving");
		}
	}

	public double ActualWidth
	{
		get
		{
			return actualWidth;
		}
		set
		{
			SetProperty(ref actualWidth, value, "ActualWidth", RaiseChanged);
		}
	}

	/// <summary>
	/// Writes the field without an equality check and without raising Changed, while still
	/// notifying bindings.
	/// </summary>
	public void SetActualWidth(double value)
	{
		actualWidth = value;
		RaisePropertiesChanged("ActualWidth");
	}

	/// <summary>
	/// With Left 10, actualWidth 100 and padding 5, the result is x 15 and width 90. If twice the
	/// padding exceeds the width, the width clamps to 0. Fractions are truncated.
	/// </summary>
	public Rectangle GetBounds(int top, int height, int padding = 0)
	{
		return new Rectangle(Left + padding, top, (int)Math.Max(actualWidth - (double)(padding * 2), 0.0), height);
	}

	public virtual void ApplySettings(ListViewColumnSettings settings)
	{
		if (settings == null)
		{
			throw new ArgumentNullException("settings");
		}
		// Only the number comes from settings and the unit type stays, so 30* with settings.Width
		// 120 becomes 120*. The three fields are then written directly and notified together,
		// followed by a single Changed.
		Width = new GridLength(0.0, width.GridUnitType);
		width = new GridLength(settings.Width, Width.GridUnitType);
		visible = settings.IsVisible;
		visibleIndex = settings.Order;
		RaisePropertiesChanged("Width", "Visible", "VisibleIndex");
		RaiseChanged();
	}

	public virtual ListViewColumnSettings CreateSettings()
	{
		ListViewColumnSettings val = new ListViewColumnSettings();
		FillSettings(val);
		return val;
	}

	/// <summary>
	/// The delegate is read into a local so a concurrent removal can't leave it null between the
	/// check and the call.
	/// </summary>
	public void RaiseChanged()
	{
		EventHandler? eventHandler = changed;
		if (eventHandler != null)
		{
			eventHandler(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Fields are written directly, so the copy raises no notifications, and Changed subscribers
	/// are not copied.
	/// </summary>
	public virtual GridColumnBase Clone()
	{
		GridColumnBase clone = CreateEmpty();
		clone.Id = Id;
		clone.Left = Left;
		clone.actualWidth = ActualWidth;
		clone.allowMoving = AllowMoving;
		clone.allowSorting = AllowSorting;
		clone.allowResize = AllowResize;
		clone.visible = Visible;
		clone.visibleIndex = VisibleIndex;
		clone.width = Width;
		return clone;
	}

	protected void FillSettings(ListViewColumnSettings settings)
	{
		settings.Id = Id;
		settings.IsVisible = Visible;
		settings.Order = VisibleIndex;
		settings.Width = Width.Value;
	}

	/// <summary>
	/// Stores the value and notifies the change when it differs.
	/// </summary>
	protected bool SetField<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
	{
		return SetProperty(ref field, value, propertyName);
	}
}
