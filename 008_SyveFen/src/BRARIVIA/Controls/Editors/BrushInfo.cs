/*
 * Keeps one brush for a styled element property and stores it as a serialized string for data
 * contracts, rebuilding the brush on demand. Bind records the target element type and property,
 * then either hands off to the shared static Behavior or binds the property to Brush. Setting
 * Brush, or switching Custom on, pushes the brush through Behavior. Switching Custom off restores
 * the style's default brush through ResetBrush, which does nothing until Bind has recorded a type.
 */
using System;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using Utils.Xaml;

namespace BRARIVIA.Controls.Editors
{
	/// <summary>
	/// Holds brush instance
	/// </summary>
	[DataContract]
    public class BrushInfo : NotifyPropertyChangedBase
    {
       private Brush _brush;
       private string _brushData;
       private bool _custom;
       private Type _type;
       private DependencyProperty _property;
       private object _tag;
       /// <summary>
       /// Static, so one behavior serves every instance. When it is null, Bind and ResetBrush fall
       /// back to plain WPF binding and style lookup, and SetBrush does nothing.
       /// </summary>
       private static IBrushInfoBehavior _behavior;

       public static IBrushInfoBehavior Behavior
       {
           get => _behavior;
           set => _behavior = value;
       }

	   /// <summary>
	   /// Brush
	   /// </summary>
	   [IgnoreDataMember]
	   public Brush Brush
		{
			get
			{
				// A string set through BrushData is decoded here on the first read, and only while
				// no brush is held.
				if (_brush == null && _brushData != null)
						_brush = BrushHelper.DeserializeBrush(_brushData);
					return _brush;
			}
			set => SetProperty(ref _brush, value, nameof(Brush), () => SetBrush(value));
		}

		/// <summary>
		/// Brush is custom or automatically created
		/// </summary>
		[DataMember]
		public bool Custom
		{
			get => _custom;
			// SetProperty stores the flag before this callback runs, so when it is switched off
			// ResetBrush already sees Custom as false and does not return early.
			set => SetProperty(ref _custom, value, nameof(Custom), () => 
			{
				if (value)
					SetBrush(Brush);
				else
					ResetBrush();
			});
		}

		/// <summary>
		/// Serialized brush
		/// </summary>
		[DataMember]
		public string BrushData
		{
			// Serialize does not take into account the current field and always returns the result of the current state
			get => BrushHelper.Serialize(Brush);
			set => _brushData = value;
		}

		/// <summary>
		/// Tag
		/// </summary>
		[IgnoreDataMember]
		public object Tag
		{
			get => _tag;
			set => SetProperty(ref _tag, value, nameof(Tag));
		}

		public void Bind(FrameworkElement element, DependencyProperty property)
		{
			if (element == null)
				throw new ArgumentNullException(nameof(element));
			if (property == null)
				throw new ArgumentNullException(nameof(property));

			_type = element.GetType();
			_property = property;

			if (Behavior != null)
				Behavior.Bind(this, element, property);
			else
				XamlExtensions.SetBinding(element, property, this, nameof(Brush), null);
		}

		public void ResetBrush()
		{
			if (Custom || _type == null)
				return;

			if (Behavior != null)
				Behavior.ResetBrush(this, _property, _type);
			else
			{
				// Builds a throwaway element of the bound type and applies the application style
				// keyed by that type. Reading the property from it then yields the style's default
				// brush, and assigning it to Brush raises PropertyChanged.
				var element = (FrameworkElement)Activator.CreateInstance(_type);
				element.Style = (Style)Application.Current.TryFindResource(_type);
				Brush = (Brush)element.GetValue(_property);
			}
		}

		private void SetBrush(Brush brush)
		{
			Behavior?.SetBrush(this, _property, brush);
		}
	}
}
