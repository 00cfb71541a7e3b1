/*
 * Holds a title with its font weight and style for binding. Each property is stored and
 * change-notified by ViewModelBase's GetProperty and SetProperty, keyed by its property
 * expression.
 */
using DevExpress.Mvvm;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Linq.Expressions;

namespace ChartPanels
{
	public sealed class TextStyleViewModel : ViewModelBase
	{
		public FontWeight FontWeight
		{
			get => GetProperty(() => FontWeight);
			set => SetProperty(() => FontWeight, value);
		}

		public FontStyle FontStyle
		{
			get => GetProperty(() => FontStyle);
			set => SetProperty(() => FontStyle, value);
		}

		public string Title
		{
			get => GetProperty(() => Title);
			set => SetProperty(() => Title, value);
		}
	}
}
