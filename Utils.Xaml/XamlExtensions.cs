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
	}
}
