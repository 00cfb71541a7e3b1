/*
 * Shows the element count of a collection reached through the data context's Value member and
 * keeps it current. The control is subscribed to CollectionChanged only while it is loaded, and
 * the subscription moves with each data-context change.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace BRARIVIA.Editors;

public partial class CollectionEditor : UserControl
{
	public CollectionEditor()
	{
		InitializeComponent();

		Loaded += OnLoad;
		Unloaded += OnUnloaded;
	}

	private void OnLoad(object sender, RoutedEventArgs args)
	{
		DataContextChanged += OnDataContextChanged;
		// Passing the same object as old and new first unhooks and then rehooks, so a repeated
		// Loaded event does not subscribe twice.
		OnDataContextChanged(DataContext, DataContext);
	}
	private void OnUnloaded(object sender, RoutedEventArgs args)
	{
		DataContextChanged -= OnDataContextChanged;
		if (GetNotifyCollectionChanged(DataContext) is { } source)
			source.CollectionChanged -= OnCollectionChanged;
	}

	private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
	{
		OnDataContextChanged(args.OldValue, args.NewValue);
	}
	private void OnDataContextChanged(object oldValue, object newValue)
	{
		if (GetNotifyCollectionChanged(oldValue) is { } oldSource)
			oldSource.CollectionChanged -= OnCollectionChanged;

		if (GetNotifyCollectionChanged(newValue) is { } newSource)
		{
			// A source that is not an ICollection gets no count and no subscription.
			if (newSource is ICollection collection)
			{
				CountRun.Text = $"{collection.Count}";

				newSource.CollectionChanged += OnCollectionChanged;
			}
		}
	}

	private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
	{
		var collection = (ICollection)sender;
		CountRun.Text = $"{collection.Count}";
	}

	private INotifyCollectionChanged? GetNotifyCollectionChanged(object dataContext)
	{
		var o = dataContext;
		try
		{
			// Dynamic lookup: a null context yields null, and a context without a Value member
			// throws, which is caught and returned as null.
			return ((dynamic)o)?.Value as INotifyCollectionChanged;
		}
		catch
		{
			return null;
		}
	}
}
