/*
 * Attaches a DesigningCanvasSettings object to a DesigningCanvas and keeps the two in step.
 * Settings flow into the canvas through Load in three cases: at attach time if a value is already
 * set, on the first Loaded event if it is not, and on any later change of the attached value while
 * the canvas is loaded. Settings flow out through ICanvasSettingsProvider, where TryGetSettings
 * asks the loaded canvas to Save its current state.
 */
using System.Windows;
using DevExpress.Mvvm.UI;
using BRARIVIA.Controls.Designer;

namespace ChartPanels;

internal sealed class CanvasSettingsBehavior : ServiceBaseGeneric<DesigningCanvas>, ICanvasSettingsProvider
{
	public static readonly DependencyProperty CanvasSettingsProperty = DependencyProperty.RegisterAttached("Settings", typeof(DesigningCanvasSettings), typeof(CanvasSettingsBehavior), new PropertyMetadata(null, OnPropertyChanged));

	bool ICanvasSettingsProvider.TryGetSettings(out DesigningCanvasSettings settings)
	{
		// Only a loaded canvas is saved; before attaching or before loading, the caller gets false
		// and null settings.
		if (base.AssociatedObject != null && base.AssociatedObject.IsLoaded)
		{
			settings = base.AssociatedObject.Save();
			return true;
		}
		settings = null;
		return false;
	}

	private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		DesigningCanvas designingCanvas = (DesigningCanvas)d;
		// Changes that arrive while the canvas is not loaded, and null values, do not call Load
		// here.
		if (designingCanvas.IsLoaded && (object)(e.NewValue as DesigningCanvasSettings) is DesigningCanvasSettings settings)
		{
			designingCanvas.Load(settings);
		}
	}

	public static void SetSettings(DependencyObject d, DesigningCanvasSettings s)
	{
		d.SetValue(CanvasSettingsProperty, s);
	}

	public static DesigningCanvasSettings GetSettings(DependencyObject d)
	{
		return (DesigningCanvasSettings)d.GetValue(CanvasSettingsProperty);
	}

	protected override void OnAttached()
	{
		base.OnAttached();
		DesigningCanvasSettings settings = GetSettings(base.AssociatedObject);
		if (settings != null)
		{
			base.AssociatedObject.Load(settings);
		}
		else
		{
			// With no settings yet, the canvas waits for its first Loaded event and reads the
			// attached value then, so a value set after attaching still reaches it.
			base.AssociatedObject.Loaded += OnLoadedOnce;
		}
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		base.AssociatedObject.Loaded -= OnLoadedOnce;
	}

	private void OnLoadedOnce(object sender, RoutedEventArgs e)
	{
		DesigningCanvas designingCanvas = (DesigningCanvas)sender;
		// Unsubscribes first so that later Loaded events, which WPF raises each time the canvas
		// re-enters the visual tree, don't reload the stored settings.
		designingCanvas.Loaded -= OnLoadedOnce;
		DesigningCanvasSettings settings = GetSettings(designingCanvas);
		if (settings != null)
		{
			designingCanvas.Load(settings);
		}
	}
}
