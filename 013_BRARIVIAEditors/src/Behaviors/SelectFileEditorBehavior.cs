/*
 * Turns a DevExpress ButtonEdit in a property grid into a file picker, driven by a
 * SelectFileEditorAttribute attached to the row's RowData. When the data context changes, the text
 * box is locked unless the settings allow typing. On a default-button click an open or save dialog
 * is built from the settings, and the chosen files are written to the edit value or appended to
 * the bound collection.
 */
#nullable enable
using System;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.PropertyGrid;
using Microsoft.Win32;
using BRARIVIA.Attributes.Editors;
using System.Collections.Generic;
using System.Windows;
using Utils.Common;
using Utils.Common.Collections;

namespace BRARIVIA.Editors.Behaviors;

public class SelectFileEditorBehavior : Behavior<ButtonEdit>
{
	public static readonly DependencyProperty ConfigProperty = DependencyProperty
		.RegisterAttached("Config", typeof(SelectFileEditorAttribute), typeof(SelectFileEditorBehavior), new PropertyMetadata(default(SelectFileEditorAttribute)));

	public static void SetConfig(DependencyObject element, SelectFileEditorAttribute value)
		=> element.SetValue(SelectFileEditorBehavior.ConfigProperty, value);
	public static SelectFileEditorAttribute? GetConfig(DependencyObject element) => (SelectFileEditorAttribute?)element.GetValue(SelectFileEditorBehavior.ConfigProperty);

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

		var buttonEdit = (ButtonEdit)sender;

		var config = SelectFileEditorBehavior.GetConfig(data)!;
		buttonEdit.IsReadOnly = !config.IsTextEditable;
	}

	private void OnDefaultButtonClick(object sender, RoutedEventArgs args)
	{
		const bool OK = true;
		var button = (ButtonEdit)sender;
		var data = (RowData)button.DataContext;
		var config = SelectFileEditorBehavior.GetConfig(data)!;

		var dialog = GetDialog(config);
		dialog.Filter = config.Filter;

		// When both folders are set, the special folder is applied second and wins.
		if (!config.InitialFolder.IsNullOrWhiteSpace())
			dialog.InitialDirectory = config.InitialFolder;
		if (config.InitialSpecialFolder != null)
			dialog.InitialDirectory = Environment.GetFolderPath(config.InitialSpecialFolder.Value);

		// ShowDialog returns bool?, so both false and null count as a cancel.
		if (dialog.ShowDialog() != OK)
			return;

		if (!config.Multiselect)
		{
			button.EditValue = dialog.FileName;
		}
		else if (data.ValueType == typeof(string))
		{
			// With multiselect on a string property, paths are joined with semicolons; two files
			// give "a.txt;b.txt".
			button.EditValue = string.Join(";", dialog.FileNames);
		}
		else if (data.Value is ICollection<string> list and not { IsReadOnly: true })
		{
			// A writable string collection is appended to in place, so earlier entries stay and
			// EditValue is not reassigned. Any other value type receives nothing.
			list.AddRange(dialog.FileNames);
		}
	}
	/// <summary>
	/// Only the Open dialog honours Multiselect, and any SelectFileTypes value other than Open or
	/// Save throws ArgumentOutOfRangeException.
	/// </summary>
	private FileDialog GetDialog(SelectFileEditorAttribute attribute) => attribute.SelectFileType switch
	{
		SelectFileTypes.Open => new OpenFileDialog()
		{
			Multiselect = attribute.Multiselect,
		},
		SelectFileTypes.Save => new SaveFileDialog()
		{
		},
		_ => throw new ArgumentOutOfRangeException(),
	};
}
