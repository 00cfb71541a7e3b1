namespace Utils.Xaml
{
	using System.Windows;
	using System.Windows.Data;

	public static class XamlExtensions
	{
		/// <summary>
		/// Binds the target's property to the path on the source, through the converter where one is given.
		/// </summary>
		public static BindingExpressionBase SetBinding(this DependencyObject target, DependencyProperty property, object source, string path, IValueConverter converter = null)
			=> BindingOperations.SetBinding(target, property, new Binding(path) { Source = source, Converter = converter });

		/// <summary>
		/// The nearest element of the type up the visual tree (null when there is none).
		/// </summary>
		public static T FindVisualParent<T>(this DependencyObject element) where T : DependencyObject
		{
			for (var parent = System.Windows.Media.VisualTreeHelper.GetParent(element); parent != null; parent = System.Windows.Media.VisualTreeHelper.GetParent(parent))
			{
				if (parent is T found)
					return found;
			}
			return null;
		}
	}
}
