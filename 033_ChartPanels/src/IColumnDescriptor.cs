/*
 * Generic contract that describes a grid column over class items T0 through paired getters and
 * setters. It stores a TypeConverter, header text and the column data type. It also holds editing
 * and formatting callbacks and value getter and setter functions.
 */
using System;
using System.ComponentModel;

internal interface IColumnDescriptor<T0> where T0 : class
{
	/// <summary>
	/// IsFilterable/SetFilterable and CanFilter/SetCanFilter are two separate flag pairs with no
	/// link declared between them.
	/// </summary>
	bool IsFilterable();

	void SetFilterable(bool p0);

	/// <summary>
	/// Filter, sort and group handlers are typed only as Delegate, so a caller must know the
	/// concrete signature to invoke one.
	/// </summary>
	Delegate GetFilterHandler();

	void SetFilterHandler(Delegate p0);

	Delegate GetSortHandler();

	void SetSortHandler(Delegate p0);

	Delegate GetGroupHandler();

	void SetGroupHandler(Delegate p0);

	TypeConverter GetConverter();

	void SetConverter(TypeConverter p0);

	string GetHeader();

	void SetHeader(string p0);

	bool IsAllowEditing();

	void SetAllowEditing(bool p0);

	/// <summary>
	/// Editor and formatter callbacks receive both the item and this descriptor.
	/// </summary>
	Action<T0, IColumnDescriptor<T0>, string> GetStringEditor();

	void SetStringEditor(Action<T0, IColumnDescriptor<T0>, string> p0);

	Action<T0, IColumnDescriptor<T0>, IDataFeedBase> GetItemEditor();

	void SetItemEditor(Action<T0, IColumnDescriptor<T0>, IDataFeedBase> p0);

	Func<T0, IColumnDescriptor<T0>, string, string> GetValueFormatter();

	void SetValueFormatter(Func<T0, IColumnDescriptor<T0>, string, string> p0);

	Func<T0, object> GetValueGetter();

	void SetValueGetter(Func<T0, object> p0);

	Action<T0, object> GetValueSetter();

	void SetValueSetter(Action<T0, object> p0);

	bool CanSort();

	void SetCanSort(bool p0);

	bool CanFilter();

	void SetCanFilter(bool p0);

	Type GetDataType();
}
