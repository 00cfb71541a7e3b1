/*
 * Lets a ButtonEdit hold a System.Drawing.Font and edit it through a dialog. The editor shows the
 * font as "name, size". Clicking its default button opens a FontSizePicker dialog bound to a
 * FontSettingsViewModel seeded with the current font, and only OK writes the converted font back
 * to EditValue.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Editors;
using BRARIVIA.Localization;

namespace ChartPanels;

public sealed class FontPickerBehavior : Behavior<ButtonEdit>
{
	protected override void OnAttached()
	{
		base.OnAttached();
		base.AssociatedObject.DefaultButtonClick += OnDefaultButtonClick;
		base.AssociatedObject.CustomDisplayText += OnCustomDisplayText;
	}

	private void OnCustomDisplayText(object sender, CustomDisplayTextEventArgs e)
	{
		// Non-font values, null included, keep the editor's default text; a 9-point Arial font
		// shows as "Arial, 9".
		if (!(e.EditValue is Font font))
		{
			return;
		}
		e.DisplayText = $"{font.Name}, {font.Size}";
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		base.AssociatedObject.DefaultButtonClick -= OnDefaultButtonClick;
	}

	private void OnDefaultButtonClick(object sender, RoutedEventArgs e)
	{
		ButtonEdit editor = (ButtonEdit)sender;
		// EditValue must be a Font or null here; a value of any other type makes this cast throw.
		Font font = (Font)editor.EditValue;
		// The owner window is found by walking up from the editor, so the dialog is centred over
		// it.
		Window ownerWindow = LayoutHelper.FindParentObject<Window>(editor);
		FontSettingsViewModel viewModel = new FontSettingsViewModel
		{
			Font = font
		};
		DXDialogWindow dialog = new DXDialogWindow(Strings.Font)
		{
			DataContext = viewModel,
			Content = new FontSizePicker(),
			Owner = ownerWindow,
			WindowStartupLocation = WindowStartupLocation.CenterOwner,
			Width = 450.0,
			Height = 400.0,
			Style = (Application.Current.TryFindResource("BRARIVIADialogWindow") as Style)
		};
		// Cancel is the default result, so closing the dialog without OK leaves EditValue
		// unchanged.
		if (dialog.ShowDialogWindow(MessageBoxButton.OKCancel, MessageBoxResult.Cancel, null) == MessageBoxResult.OK)
		{
			editor.EditValue = viewModel.ToDrawingFont();
		}
	}
}
