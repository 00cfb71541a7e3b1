/*
 * Holds the settings for a text input prompt, filled through a fluent IInputTextConfig interface
 * whose explicit methods each store a value or delegate and return this same instance so calls can
 * be chained. String overloads for title, text and label wrap the value in a lambda, while
 * provider overloads keep the caller's delegate, so the getters expose a Func either way. The
 * constructor presets an accept-anything OK check and localized button captions; validation gets
 * no default.
 */
namespace BRARIVIA.Docking.Extensions;

using System;
using System.Windows.Controls;

using BRARIVIA.Localization;

sealed class InputTextFieldConfig: IInputTextConfig
{
   #region Constructors

   public InputTextFieldConfig()
   {
      // The default predicate returns true for any text, including empty, until OnCanOk replaces
      // it.
      this.OnCanOk(_ => true);

      this.OkTitle(Strings.OKButton);
      this.CancelTitle(Strings.CancelButton);
   }

   #endregion


   #region Methods

   /// <summary>
   /// Text, Title and Label stay null until the matching interface method is called, since the
   /// constructor sets no default for them.
   /// </summary>
   public Func<string> Text { get; private set; }
   public Func<string> Title { get; private set; }
   public Func<string> Label { get; private set; }
   public Func<string, bool> CanOk() => this.canOk;
   public string OkButtonTitle() => this.okTitle;
   public string CancelButtonTitle() => this.cancelTitle;
   /// <summary>
   /// Returns the stored validator, which stays null unless OnValidateText was called.
   /// </summary>
   public Func<string, ValidationResult> ValidateText() => this.validText;

   public bool IsMultiline { get; private set; }

   public int MaxLength { get; set; }
   public string Watermark { get; set; }
   public System.Windows.VerticalAlignment VerticalContentAlignment { get; set; }
   public System.Windows.HorizontalAlignment HorizontalContentAlignment { get; set; }
   public System.Windows.VerticalAlignment VerticalAlignment { get; set; }
   public System.Windows.HorizontalAlignment HorizontalAlignment { get; set; }
   public double Width { get; set; }
   public double Height { get; set; }

   /// <summary>
   /// These private setters are shared by the constructor defaults and the explicit interface
   /// methods, so a later call overwrites the earlier value.
   /// </summary>
   void OnCanOk(Func<string, bool> canOk) => this.canOk = canOk;
   
   void OkTitle(string okTitle) => this.okTitle = okTitle;
   
   void CancelTitle(string cancelTitle) => this.cancelTitle = cancelTitle;
   
   void OnValidateText(Func<string, ValidationResult> validText) => this.validText = validText;

   /// <summary>
   /// The string is captured in a lambda, so Title returns the same fixed value on every call.
   /// </summary>
   IInputTextConfig IInputTextConfig.Title(string title) { this.Title = () => title; return this; }

   IInputTextConfig IInputTextConfig.Title(Func<string> titleProvider) { this.Title = titleProvider; return this; }

   IInputTextConfig IInputTextConfig.Text(string text) { this.Text = () => text; return this; }

   IInputTextConfig IInputTextConfig.Text(Func<string> textProvider) { this.Text = textProvider; return this; }

   IInputTextConfig IInputTextConfig.Label(string label) { this.Label = () => label; return this;  }

   IInputTextConfig IInputTextConfig.Label(Func<string> labelProvider) { this.Label = labelProvider; return this; }

   IInputTextConfig IInputTextConfig.OkTitle(string okTitle)
   {
      this.OkTitle(okTitle);
      return this;
   }

   IInputTextConfig IInputTextConfig.CancelTitle(string cancelTitle)
   {
      this.CancelTitle(cancelTitle);
      return this;
   }

   IInputTextConfig IInputTextConfig.OnCanOk(Func<string, bool> canOk)
   {
      this.OnCanOk(canOk);
      return this;
   }

   IInputTextConfig IInputTextConfig.OnValidateText(Func<string, ValidationResult> validText)
   {
      this.OnValidateText(validText);
      return this;
   }

   /// <summary>
   /// One-way switch: no member sets IsMultiline back to false.
   /// </summary>
   IInputTextConfig IInputTextConfig.Multiline()
   {
      this.IsMultiline = true;
      return this;
   }

   #endregion


   #region Fields

   Func<string, bool> canOk;
   
   string okTitle;
   string cancelTitle;

   Func<string, ValidationResult> validText;

   #endregion
}
