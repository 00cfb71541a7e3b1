/*
 * Each nested context links one column to a property of a stored entity. The setter contexts write
 * either the text unchanged, the text parsed by the column's type converter, or the result of a
 * handler called with the model and the text or a data feed. The format contexts read back the
 * property as a string, through a handler, or through the converter.
 */
using System;
using System.Reflection;

/// <summary>
/// The delegates the factory hands out: each writes or reads one property of a stored entity, as
/// text (through the column's converter or the mapping's conversion) or from a data feed.
/// </summary>
internal static partial class PropertyAccessorFactory
{
	private sealed partial class StringSetterContext<TModel>
	{
		public void SetValue(TModel model, IColumnDescriptor<TModel> column, string value)
			=> Property.SetValue(model, value);
	}

	private sealed partial class FormatSetterContext<TModel>
	{
		/// <summary>
		/// Parsing uses the invariant culture, so "1.5" reads as one and a half whatever the user's
		/// locale.
		/// </summary>
		public void SetValue(TModel model, IColumnDescriptor<TModel> column, string value)
			=> Property.SetValue(model, column.GetConverter().ConvertFromInvariantString(value));
	}

	private sealed partial class DelegateStringSetterContext<TModel>
	{
		/// <summary>
		/// The handler gets the model and the text, and whatever it returns is stored; an exception
		/// it throws arrives wrapped in a TargetInvocationException.
		/// </summary>
		public void SetValue(TModel model, IColumnDescriptor<TModel> column, string value)
			=> Property.SetValue(model, Handler.DynamicInvoke(model, value));
	}

	private sealed partial class CommandSetterContext<TModel>
	{
		public void SetValue(TModel model, IColumnDescriptor<TModel> column, IDataFeedBase feed)
			=> Property.SetValue(model, Handler.DynamicInvoke(model, feed));
	}

	private sealed partial class StringFormatContext<TModel>
	{
		public string GetValue(TModel model, IColumnDescriptor<TModel> column, string name)
			=> (string)Property.GetValue(model);
	}

	private sealed partial class DelegateFormatContext<TModel>
	{
		/// <summary>
		/// The handler gets the model and the current property value and must return a string, or
		/// the cast throws.
		/// </summary>
		public string GetValue(TModel model, IColumnDescriptor<TModel> column, string name)
			=> (string)Handler.DynamicInvoke(model, Property.GetValue(model));
	}

	private sealed partial class ValueFormatContext<TModel>
	{
		/// <summary>
		/// Formatting with the invariant culture matches the parsing in FormatSetterContext, so a
		/// value written out reads back the same.
		/// </summary>
		public string GetValue(TModel model, IColumnDescriptor<TModel> column, string name)
			=> column.GetConverter().ConvertToInvariantString(Property.GetValue(model));
	}
}
