/*
 * Fluent settings for a text-input dialog: each setter returns the same interface, so calls chain.
 * Title, text and label take either a fixed string or a Func<string> producer. OnCanOk and
 * OnValidateText take callbacks over the entered text.
 */
using System;
using System.Windows.Controls;

namespace BRARIVIA.Docking.Extensions
{
	public interface IInputTextConfig
	{
		IInputTextConfig Title(string title);
		IInputTextConfig Title(Func<string> title);

		IInputTextConfig Text(string text);
		IInputTextConfig Text(Func<string> text);

		IInputTextConfig Label(string label);
		IInputTextConfig Label(Func<string> label);

		IInputTextConfig OkTitle(string ok);
		IInputTextConfig CancelTitle(string cancel);

		IInputTextConfig OnCanOk(Func<string, bool> onCanOk);
		IInputTextConfig OnValidateText(Func<string, ValidationResult> validateText);

		/// <summary>
		/// Takes no argument; this interface offers no way to switch multiline back off.
		/// </summary>
		IInputTextConfig Multiline();

		/// <summary>
		/// The longest text the field takes, its watermark, and the field's alignment and size.
		/// </summary>
		int MaxLength { get; set; }
		string Watermark { get; set; }
		System.Windows.VerticalAlignment VerticalContentAlignment { get; set; }
		System.Windows.HorizontalAlignment HorizontalContentAlignment { get; set; }
		System.Windows.VerticalAlignment VerticalAlignment { get; set; }
		System.Windows.HorizontalAlignment HorizontalAlignment { get; set; }
		double Width { get; set; }
		double Height { get; set; }
	}
}
