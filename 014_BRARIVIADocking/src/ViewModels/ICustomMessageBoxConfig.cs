/*
 * Fluent message-box settings: caption and message, an icon as an image or a standard
 * MessageBoxImage, and standard buttons or added UICommands. A URL scheme can also be mapped to an
 * action that takes a Uri.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.ModuleInjection;
using System;
using System.Windows;
using System.Windows.Media;

namespace BRARIVIA.Docking.ViewModels
{
	public interface ICustomMessageBoxConfig
	{
		ICustomMessageBoxConfig Caption(string caption);
		ICustomMessageBoxConfig Message(string message);
		ICustomMessageBoxConfig Icon(ImageSource icon);
		ICustomMessageBoxConfig Icon(MessageBoxImage icon);
		ICustomMessageBoxConfig AddCommand(UICommand command);
		ICustomMessageBoxConfig Buttons(MessageBoxButton buttons);
		ICustomMessageBoxConfig RegisterUrlSchema(string schema, Action<Uri> onAction);
	}
}
