/*
 * Links DevExpress property-grid rows to the component-model properties behind them and chooses
 * editors for those rows. A row is mapped to an owning object and a property name, either through
 * the grid and the row path or by walking up the row tree, and TypeDescriptor then supplies
 * descriptors and attributes. From an editor type, CreateBaseEditTemplate either returns a sealed
 * DataTemplate or sets the row's EditSettings and returns null. TryExpandRow hands expansion to
 * the dispatcher.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.PropertyGrid;
using BRARIVIA.Attributes.Editors;
using BRARIVIA.Core;
using Utils.Common;
using Utils.Common.Linq;

namespace BRARIVIA.Editors.Extensions;

public static class PropertyDefinitionExtensions
{
	public static PropertyDescriptor GetPropertyDescriptor(this PropertyGridControl propertyGrid, RowData rowData)
	{
		if (propertyGrid == null) throw new ArgumentNullException(nameof(propertyGrid));
		if (rowData == null) throw new ArgumentNullException(nameof(rowData));

		var fullPath = rowData.FullPath;
		string propertyName;
		object owner;
		// The last dot separates the owner path from the property name: "Style.Border.Width" gives
		// "Width" on the row value at "Style.Border". A path without dots names a property of the
		// selected object.
		if (fullPath.Contains("."))
		{
			var indexOfLastDot = fullPath.LastIndexOf(".", StringComparison.Ordinal);
			propertyName = fullPath.Substring(indexOfLastDot + 1);
			owner = propertyGrid.GetRowValueByRowPath(fullPath.Substring(0, indexOfLastDot));
		}
		else
		{
			propertyName = fullPath;
			owner = propertyGrid.SelectedObject;
		}

		var members = TypeDescriptor.GetProperties(owner).Cast<PropertyDescriptor>().ToArray();
		// Returns null when no property has exactly that name.
		return members.FirstOrDefault(x => x.Name == propertyName);
	}

	public static EditorAttribute? GetEditorAttribute(this MemberDescriptor propertyDescriptor)
	{
		if (propertyDescriptor == null) throw new ArgumentNullException(nameof(propertyDescriptor));
		return propertyDescriptor.Attributes[typeof(EditorAttribute)] as EditorAttribute;
	}

	public static T? GetAttribute<T>(this PropertyDescriptor descriptor)
		where T : Attribute
	{
		if (descriptor == null) throw new ArgumentNullException(nameof(descriptor));

		// An attribute on the property wins; otherwise one declared on the property's type is
		// used.
		if (descriptor.Attributes[typeof(T)] is T value)
			return value;
		return descriptor.PropertyType.GetCustomAttribute<T>();
	}

	public static DataTemplate? CreateBaseEditTemplate(this Type editorType, RowData rowData)
	{
		if (editorType == null)
			throw new ArgumentNullException(nameof(editorType));
		if (rowData == null)
			throw new ArgumentNullException(nameof(rowData));

		//если надо использовать свой класс настроек
		if (editorType.IsSubclassOf(typeof(BaseEditSettings)))
		{
			// A settings type is assigned only when the row does not already use it. In either
			// case no template is returned, because EditSettings drive the editor.
			if (rowData.EditSettings?.GetType() != editorType)
			{
				return CreateUserControlTemplate(rowData, editorType);
			}
		}
		else if (editorType.IsSubclassOf(typeof(BaseEdit)))
		{
			return CreateBaseEditTemplate(rowData, editorType);
		}
		else if (editorType.IsSubclassOf(typeof(ItemsSource)) && rowData.EditSettings == null)
		{
			// Item sources and user controls apply only to rows that have no EditSettings.
			return CreateComboBoxEditTemplate(rowData, editorType);
		}
		else if (editorType.IsSubclassOf(typeof(System.Windows.Controls.UserControl)) && rowData.EditSettings == null)
		{
			return CreateUserControlTemplate(editorType);
		}

		return null;
	}

	private static DataTemplate CreateUserControlTemplate(Type editorType)
	{
		var editor = Activator.CreateInstance(editorType);

		var factory = new FrameworkElementFactory(editorType);
		// The control receives the row's Value as its DataContext through a two-way binding that
		// updates on every change.
		factory.SetBinding(FrameworkElement.DataContextProperty, new Binding
		{
			Path = new PropertyPath("Value"),
			Mode = BindingMode.TwoWay,
			UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
		});

		var template = new DataTemplate
		{
			VisualTree = factory
		};
		template.Seal();

		return template;
	}
	private static DataTemplate? CreateUserControlTemplate(RowData rowData, Type editorType)
	{
		rowData.EditSettings = (BaseEditSettings)Activator.CreateInstance(editorType);
		rowData.IsReadOnly = false;
		return null;
	}

	private static DataTemplate CreateBaseEditTemplate(RowData rowData, Type editorType)
	{
		var factory = new FrameworkElementFactory(editorType);
		factory.SetBinding(BaseEdit.EditValueProperty, new Binding
		{
			Path = new PropertyPath("Value"),
			Mode = BindingMode.TwoWay,
			UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
		});
		factory.SetValue(BaseEdit.ShowBorderProperty, false);
		factory.SetValue(BaseEdit.EditModeProperty, EditMode.InplaceInactive);

		var template = new DataTemplate
		{
			VisualTree = factory,
		};
		template.Seal();

		// The inline editor shows the whole value, so the row is kept from expanding or acting as
		// a collection.
		rowData.CanExpand = false;
		rowData.IsExpanded = false;
		rowData.IsCollectionRow = false;
		rowData.IsModifiableCollectionItem = false;

		return template;
	}

	private static DataTemplate? CreateComboBoxEditTemplate(RowData rowData, Type editorType)
	{
		// Lists the ItemsSource values, showing Name and storing Value; typing is off, so only
		// listed values can be chosen.
		var settings = new ComboBoxEditSettings
		{
			DisplayMember = "Name",
			ValueMember = "Value",
			ItemsSource = ((ItemsSource)Activator.CreateInstance(editorType)).GetValues(),
			IsTextEditable = false
		};

		rowData.EditSettings = settings;
		rowData.IsReadOnly = false;
		return null;
	}

	public static object GetParentObject(this RowData data)
	{
		var parent = data.Parent;
		if (parent == null)
			return data.Value;

		var parentObject = parent.Value;
		// Recursion skips category and collection rows. A property under a category under object
		// row O resolves to O's value, and a row without a parent returns its own value.
		if (parent.IsCategory || parent.IsCollectionRow)
			parentObject = GetParentObject(parent);
		return parentObject;
	}

	public static string GetPropertyName(this RowData row)
		=> (row.Parent?.IsCollectionRow == true ? row.Parent.FullPath : row.FullPath)
			.Reverse()
			.TakeWhile(x => x != '.')
			.Reverse()
			.StringConcat();

	public static AttributeCollection? TryGetPropertyAttributes(this RowData data, out object parentObject)
	{
		if (data == null) throw new ArgumentNullException(nameof(data));

		parentObject = data.GetParentObject();

		var descriptor = TypeDescriptor.GetProperties(parentObject);

		var propertyName = data.GetPropertyName();

		// Returns null when the parent object has no property by that name; parentObject is set in
		// either case.
		return descriptor[propertyName]?.Attributes;
	}

	public static void TryExpandRow(this RowData row, PropertyDescriptor propertyDescriptor)
	{
		if (row == null) throw new ArgumentNullException(nameof(row));
		if (propertyDescriptor == null) throw new ArgumentNullException(nameof(propertyDescriptor));

		var isExpandedAttribute = propertyDescriptor.GetAttribute<IsExpandedAttribute>();
		if (isExpandedAttribute == null)
			return;

		// Runs later at Background priority, after pending higher-priority dispatcher work, and
		// expands the top-level ancestor before the row itself.
		row.Dispatcher.BeginInvoke(() =>
		{
			var rootRowData = row;
			while (rootRowData.Level > 0)
				rootRowData = rootRowData.Parent;

			if (!rootRowData.IsExpanded)
				rootRowData.IsExpanded = true;

			if (!row.IsExpanded)
				row.IsExpanded = true;
		}, DispatcherPriority.Background);
	}

	public static void TryExpandRow(this RowData row)
	{
		if (row == null) throw new ArgumentNullException(nameof(row));

		var parentObject = row.GetParentObject();
		var propertyName = row.GetPropertyName();
		// A name with no matching property gives a null descriptor, which the overload rejects
		// with ArgumentNullException.
		var propertyDescriptor = TypeDescriptor.GetProperties(parentObject)[propertyName];

		row.TryExpandRow(propertyDescriptor);
	}
}
