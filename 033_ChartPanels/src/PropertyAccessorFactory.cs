/*
 * Builds delegates that read, write and format model properties. Each setter and formatter factory
 * stores the property, and the handler where one is given, in a fresh private context object, then
 * returns that object's SetValue or GetValue method. Every returned delegate therefore carries its
 * own captured settings. The remaining methods compile expression trees into typed constructors,
 * getters and setters.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

internal static partial class PropertyAccessorFactory
{
	/// <summary>
	/// The delegate is bound to a new context, so two calls for the same property give independent
	/// delegates.
	/// </summary>
	public static Action<TModel, IColumnDescriptor<TModel>, string> CreateStringSetter<TModel>(PropertyInfo property) 
        where TModel : class
	{
		var callSetValue = new StringSetterContext<TModel>();
		callSetValue.Property = property;
		
		return callSetValue.SetValue;
	}

	/// <summary>
	/// The handler is stored with the property; the type argument is not stored.
	/// </summary>
	public static Action<TModel, IColumnDescriptor<TModel>, IDataFeedBase> CreateCommandSetter<TModel>(PropertyInfo property, Type type, Delegate handler) 
        where TModel : class
	{
		var callSetValue = new CommandSetterContext<TModel>();

		callSetValue.Property = property;
		callSetValue.Handler = handler;

		return callSetValue.SetValue;
	}

	public static Action<TModel, IColumnDescriptor<TModel>, string> CreateDelegateStringSetter<TModel>(PropertyInfo property, Delegate handler) 
        where TModel : class
	{
		var callSetValue = new DelegateStringSetterContext<TModel>();
		
		callSetValue.Handler = handler;
		callSetValue.Property = property;

		return callSetValue.SetValue;
	}	
	
	public static Action<TModel, IColumnDescriptor<TModel>, string> CreateFormattedSetter<TModel>(PropertyInfo property) 
        where TModel : class
	{
		var callSetValue = new FormatSetterContext<TModel>();
		callSetValue.Property = property;

		return callSetValue.SetValue;
	}
	
	public static Func<TModel, IColumnDescriptor<TModel>, string, string> CreateStringFormatter<TModel>(PropertyInfo property) 
        where TModel : class
	{
		var callGetValue = new StringFormatContext<TModel>();
		callGetValue.Property = property;
		
		return callGetValue.GetValue;
	}
	
	public static Func<TModel, IColumnDescriptor<TModel>, string, string> CreateDelegateFormatter<TModel>(PropertyInfo property, Delegate handler) 
        where TModel : class
	{
		var callGetValue = new DelegateFormatContext<TModel>();

		callGetValue.Property = property;
		callGetValue.Handler = handler;
		
		return callGetValue.GetValue;
	}

	public static Func<TModel, IColumnDescriptor<TModel>, string, string> CreateValueFormatter<TModel>(PropertyInfo property) 
        where TModel : class
	{
		var callGetValue = new ValueFormatContext<TModel>();
		callGetValue.Property = property;

		return callGetValue.GetValue;
	}

	/// <summary>
	/// Compiles a call to the parameterless constructor. Compilation runs on every call, so the
	/// result is worth keeping.
	/// </summary>
	public static Func<TModel> CreateInstanceFactory<TModel>() 
        where TModel : new()
	{
		var modelType = typeof(TModel);
		var exprNew = Expression.New(modelType);
		
		return Expression.Lambda<Func<TModel>>(exprNew).Compile();
	}

	/// <summary>
	/// The value is converted to object, which boxes value types. Building fails unless the
	/// property belongs to TModel or one of its base types.
	/// </summary>
	public static Func<TModel, object> CreatePropertyGetter<TModel>(PropertyInfo propertyInfo)
    {
        var instanceParameter = Expression.Parameter(typeof(TModel), "instance");
        var exprDateProperty = Expression.Property(instanceParameter, propertyInfo);
        var exprConvertIntoObject = Expression.ConvertChecked(exprDateProperty, typeof(object));

        return Expression.Lambda<Func<TModel, object>>(exprConvertIntoObject, instanceParameter).Compile();
    }
	
	public static Action<TModel, object> CreatePropertySetter<TModel>(PropertyInfo propertyInfo)
    {
        var instanceParameter = Expression.Parameter(typeof(TModel));
        var valueParameter = Expression.Parameter(typeof(object));
        var exprDateProperty = Expression.Property(instanceParameter, propertyInfo);
        // Casts or unboxes the incoming object to the property's type, so a value of another type
        // throws when the delegate runs. Assign also needs the property to have a setter before
        // the tree can be built.
        var exprConvertToPropertyType = Expression.ConvertChecked(valueParameter, propertyInfo.PropertyType);
        var exprDateAssign = Expression.Assign(exprDateProperty, exprConvertToPropertyType);
        
        return Expression.Lambda<Action<TModel, object>>(exprDateAssign, instanceParameter, valueParameter).Compile();
    }

	#region Nested Types

	private sealed partial class FormatSetterContext<TModel> where TModel : class
	{
		/// <summary>
		/// Filled in by CreateFormattedSetter before the bound SetValue is returned.
		/// </summary>
		public PropertyInfo Property;
	}

	private sealed partial class ValueFormatContext<TModel> where TModel : class
	{
		/// <summary>
		/// Filled in by CreateValueFormatter.
		/// </summary>
		public PropertyInfo Property;
	}

	private sealed partial class DelegateFormatContext<TModel> where TModel : class
	{
		public PropertyInfo Property;
		/// <summary>
		/// The handler passed to CreateDelegateFormatter, kept beside the property.
		/// </summary>
		public Delegate Handler;
	}

	private sealed partial class CommandSetterContext<TModel> where TModel : class
	{
		public PropertyInfo Property;
		/// <summary>
		/// The handler passed to CreateCommandSetter.
		/// </summary>
		public Delegate Handler;
	}

	private sealed partial class StringSetterContext<TModel> where TModel : class
	{
		/// <summary>
		/// Filled in by CreateStringSetter.
		/// </summary>
		public PropertyInfo Property;
	}

	private sealed partial class StringFormatContext<TModel> where TModel : class
	{
		/// <summary>
		/// Filled in by CreateStringFormatter.
		/// </summary>
		public PropertyInfo Property;
	}

	private sealed partial class DelegateStringSetterContext<TModel> where TModel : class
	{
		/// <summary>
		/// The handler passed to CreateDelegateStringSetter.
		/// </summary>
		public Delegate Handler;
		public PropertyInfo Property;
	}
	
	#endregion
}
