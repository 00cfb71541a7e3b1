/*
 * Code-behind for a user control that exposes one bool dependency property, BidAskIsVisible, which
 * defaults to true and can be set or bound from markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace ChartPanels;

internal sealed partial class BidAskView : UserControl
{
	/// <summary>
	/// The registered property name comes from EmbeddedStringLoader.
	/// </summary>
	public static readonly DependencyProperty BidAskIsVisibleProperty = DependencyProperty.Register(EmbeddedStringLoader.Lookup(1805285338), typeof(bool), typeof(BidAskView), new PropertyMetadata(true));

	public bool BidAskIsVisible
	{
		get
		{
			return (bool)GetValue(BidAskIsVisibleProperty);
		}
		set
		{
			SetValue(BidAskIsVisibleProperty, value);
		}
	}

	public BidAskView()
	{
		InitializeComponent();
	}
}
