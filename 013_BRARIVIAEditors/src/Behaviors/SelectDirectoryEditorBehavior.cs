/*
 * Attaches to a DevExpress ButtonEdit in a property grid and turns its default button into a
 * folder picker. The settings are a SelectDirectoryEditorAttribute stored as the attached Config
 * property on the row's RowData. When that row becomes the editor's data context, the text box is
 * made read-only unless the settings allow typing. A click opens a Windows Forms folder dialog,
 * and the chosen path becomes the edit value.
 */
#nullable enable
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.PropertyGrid;
using BRARIVIA.Attributes.Editors;
using System.Windows;
using Forms = System.Windows.Forms;

namespace BRARIVIA.Editors.Behaviors;

public class SelectDirectoryEditorBehavior : Behavior<ButtonEdit>
{
	/// <summary>
	/// Stored on the RowData, not on the editor, so both handlers read it through the DataContext
	/// and expect it to be set already.
	/// </summary>
	public static readonly DependencyProperty ConfigProperty = DependencyProperty
		.RegisterAttached("Config", typeof(SelectDirectoryEditorAttribute), typeof(SelectDirectoryEditorBehavior), new PropertyMetadata(default(SelectDirectoryEditorAttribute)));

	public static void SetConfig(DependencyObject element, SelectDirectoryEditorAttribute value)
		=> element.SetValue(SelectDirectoryEditorBehavior.ConfigProperty, value);
	public static SelectDirectoryEditorAttribute? GetConfig(DependencyObject element) => (SelectDirectoryEditorAttribute?)element.GetValue(SelectDirectoryEditorBehavior.ConfigProperty);

	protected override void OnAttached()
	{
		base.OnAttached();

		AssociatedObject.DataContextChanged += OnDataContextChanged;
		AssociatedObject.DefaultButtonClick += OnDefaultButtonClick;
	}
	protected override void OnDetaching()
	{
		base.OnDetaching();

		AssociatedObject.DataContextChanged -= OnDataContextChanged;
		AssociatedObject.DefaultButtonClick -= OnDefaultButtonClick;
	}

	private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
	{
		if (args.NewValue is not RowData data)
			return;

		var config = SelectDirectoryEditorBehavior.GetConfig(data)!;
		((ButtonEdit)sender).IsReadOnly = !config.IsTextEditable;
	}

	private void OnDefaultButtonClick(object sender, RoutedEventArgs args)
	{
		var button = (ButtonEdit)sender;
		var config = SelectDirectoryEditorBehavior.GetConfig((RowData)button.DataContext)!;

		using var dialog = new Forms.FolderBrowserDialog() { ShowNewFolderButton = config.ShowNewFolderButton };
		// Without a special folder the dialog keeps its default root.
		if (config.InitialSpecialFolder != null)
			dialog.RootFolder = config.InitialSpecialFolder.Value;

		// Cancelling or closing the dialog leaves the current value untouched.
		if (dialog.ShowDialog() != Forms.DialogResult.OK)
			return;

		button.EditValue = dialog.SelectedPath;
	}
}
