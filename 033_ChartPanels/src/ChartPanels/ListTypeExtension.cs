/*
 * Markup extension that resolves a type like TypeExtension, then returns the List<T> type closed
 * over it.
 */
using System;
using System.Collections.Generic;

namespace ChartPanels
{
    /// <summary>
    /// Provides the value as a List&lt;T&gt;.
    /// </summary>
    internal sealed class ListTypeExtension : System.Windows.Markup.TypeExtension
    {
        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            object value = base.ProvideValue(serviceProvider);
            Type type = value as Type;
            if ((object)type == null)
            {
                return value;
            }
            // For example, a resolved String gives List<String>. A base result that is not a Type
            // is returned unchanged.
            return typeof(List<>).MakeGenericType(new Type[1] { type });
        }

        public ListTypeExtension()
        {
        }
    }
}
