/*
 * Closes the flyout after ten seconds without the pointer over it. A dispatcher timer, created
 * disabled, is restarted on opening, on pointer leave and when a watched property changes while
 * open. Pointer entry and closing stop it, and its tick sets IsOpen to false.
 */
namespace ChartPanels;

using DevExpress.Xpf.Editors.Flyout;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

internal sealed partial class AutoCloseFlyout : FlyoutControl
{
	private readonly DispatcherTimer _closeTimer;

	public AutoCloseFlyout()
	{
		InitializeComponent();
		_closeTimer = new DispatcherTimer(TimeSpan.FromSeconds(10.0), DispatcherPriority.Background, OnCloseTimerTick, base.Dispatcher)
		{
			IsEnabled = false
		};
	}

	private void OnCloseTimerTick(object sender, EventArgs e)
	{
		_closeTimer.Stop();
		base.IsOpen = false;
	}

	private void RestartCloseTimer()
	{
		_closeTimer.Stop();

		if (base.IsOpen)
		{
			_closeTimer.Start();
		}
	}

	protected override void OnMouseEnter(MouseEventArgs e)
	{
		base.OnMouseEnter(e);
		_closeTimer.Stop();
	}

	protected override void OnMouseLeave(MouseEventArgs e)
	{
		base.OnMouseLeave(e);
		// Stopping first makes the countdown start again from the full ten seconds.
		_closeTimer.Stop();
		_closeTimer.Start();
	}

	protected override void OnClosed(EventArgs e)
	{
		base.OnClosed(e);
		_closeTimer.Stop();
	}

	protected override void OnOpened(EventArgs e)
	{
		base.OnOpened(e);
		_closeTimer.Stop();
		_closeTimer.Start();
	}

	protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
	{
		base.OnPropertyChanged(e);

		if (e.Property.Name == EmbeddedStringLoader.Lookup(1805272664))
			RestartCloseTimer();
	}
}
