/*
 * Resolves a type in XAML the way TypeExtension does, then returns the array type of that type;
 * any result that is not a Type passes through unchanged.
 */
using System;
using System.Windows.Markup;

namespace ChartPanels;

internal sealed class ArrayTypeExtension : TypeExtension
{
	public override object ProvideValue(IServiceProvider serviceProvider)
	{
		if (base.ProvideValue(serviceProvider) is Type type)
		{
			return type.MakeArrayType();
		}
		return base.ProvideValue(serviceProvider);
	}
}
