/*
 * Chooses how each PropertyGrid row is drawn. PropertyDefinitionTemplate pairs a type with a
 * template and flags, and PropertyDefinitionTemplateCollection indexes these entries by type.
 * SelectTemplate resolves a row in priority order: editor attributes on the property descriptor,
 * then an EditorAttribute on the value type, then the collection entry for the value type, then
 * the entry registered without a type, then the base selector. An entry flagged as edit settings
 * puts a BaseEditSettings object on the row instead of returning a template. Any exception is
 * logged and answered with ErrorTemplate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.PropertyGrid;

using BRARIVIA.Attributes.Editors;
using BRARIVIA.Core;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Editors;
using BRARIVIA.Editors.Behaviors;
using BRARIVIA.Editors.Extensions;
using Utils.Common;
using Utils.Common.Logging;


namespace BRARIVIA.Docking.Selectors
{
    /// <summary>
    /// Шаблон для отрисовки в PropertyGrid
    /// </summary>
    [System.Windows.Markup.ContentProperty(nameof(PropertyDefinitionTemplate.Template))]
    [System.ComponentModel.DefaultProperty(nameof(PropertyDefinitionTemplate.Template))]
    public class PropertyDefinitionTemplate
    {
        /// <summary>
        /// This is the key the collection indexes the entry under. A null Type makes the entry the
        /// fallback for rows that match no other entry.
        /// </summary>
        private Type _type;
        private DataTemplate _template;
        /// <summary>
        /// When true, the Template must produce a BaseEditSettings through LoadContent. The
        /// selector assigns that object to the row rather than returning the template.
        /// </summary>
        private bool _isEditSettings;
        /// <summary>
        /// This is read only for Nullable&lt;T&gt; rows. An entry registered for int serves int?
        /// only when this is true.
        /// </summary>
        private bool _allowNullable;


        /// <summary>
        /// Тип для которого редактируется поведение
        /// </summary>
        public Type Type
        {
            get => _type; set => _type = value;
        }


        /// <summary>
        /// Шаблон
        /// </summary>
        public DataTemplate Template
        {
            get => _template; set => _template = value;
        }


        /// <summary>
        /// Является ли шаблон редактированием настороек
        /// </summary>
        public bool IsEditSettings
        {
            get => _isEditSettings; set => _isEditSettings = value;
        }


        /// <summary>
        /// Разрешить обработку для null значений типа
        /// </summary>
        public bool AllowNullable
        {
            get => _allowNullable; set => _allowNullable = value;
        }
    }


    /// <summary>
    /// Коллекция шаблонов для отрисовки в PropertyGrid
    /// </summary>
    public class PropertyDefinitionTemplateCollection : Collection<PropertyDefinitionTemplate>
    {
        /// <summary>
        /// Maps each Type to its template and is filled in InsertItem. If two items share a Type,
        /// the later one wins here, while the list keeps both.
        /// </summary>
        private readonly IDictionary<Type, PropertyDefinitionTemplate> _dictionary;


        public PropertyDefinitionTemplateCollection()
        {
            this._dictionary = new Dictionary<Type, PropertyDefinitionTemplate>();
        }


        public PropertyDefinitionTemplate this[Type type]
        {
            get
            {
                // A null type asks for the fallback entry, which is the one added without a Type.
                if (type == null)
                {
                    return this._dictionary.TryGetValue(typeof(NullTypeKey), out var result) ? result : null;
                }

                // Example: for int? the underlying type is int, so the int entry is looked up. For
                // plain int, GetUnderlyingType returns null, so int itself is the key.
                var nullableType = Nullable.GetUnderlyingType(type);
                if (!this._dictionary.TryGetValue(nullableType ?? type, out var template))
                {
                    return null;
                }
                if (nullableType == null)
                {
                    return template;
                }

                // For int?, the int entry is returned only if its AllowNullable is set; otherwise
                // the caller gets no template.
                return template.AllowNullable ? template : null;
            }
            // Setting ignores the index argument and appends the value, so the value's own Type
            // decides its key.
            set => this.Add(value);
        }


        /// <inheritdoc />
        protected override void InsertItem(int index, PropertyDefinitionTemplate item)
        {
            // Items without a Type are stored under the private NullTypeKey marker, which is what
            // this[null] reads.
            this._dictionary[item.Type ?? typeof(NullTypeKey)] = item;
            base.InsertItem(index, item);
        }


        /// <summary>
        /// Ключ для шаблона без указанного типа
        /// </summary>
        private sealed class NullTypeKey
        {
        }
    }



    /// <summary>
    /// Селектор шаблонов для PropertyGrid
    /// </summary>
    public sealed class PropertyDefinitionTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// This is the resource key of a Style applied to every row definition. Null skips the
        /// lookup.
        /// </summary>
        private object _childDefinitionStyleKey;
        private PropertyDefinitionTemplateCollection _templatesSource;
        private DataTemplate _errorTemplate;

        /// <summary>
        /// These are the allowed base types for editors named by an EditorAttribute;
        /// IsValidBaseEditor checks against them.
        /// </summary>
        private readonly IEnumerable<Type> _baseEditTypes = new Type[]
        {
            typeof(BaseEditSettings),
            typeof(DevExpress.Xpf.Editors.BaseEdit),
            typeof(ItemsSource),
            typeof(System.Windows.Controls.UserControl)
        };


        /// <summary>
        /// Создать стандартный <see cref="PropertyDefinitionTemplateSelector"/>
        /// </summary>
        public PropertyDefinitionTemplateSelector()
        {
            // The selector starts with an empty collection, so the lookups in SelectTemplate work
            // when no templates are declared.
            this.TemplatesSource = new PropertyDefinitionTemplateCollection();
        }


        public object ChildDefinitionStyleKey
        {
            get => _childDefinitionStyleKey; set => _childDefinitionStyleKey = value;
        }


        public PropertyDefinitionTemplateCollection TemplatesSource
        {
            get => _templatesSource; set => _templatesSource = value;
        }


        public DataTemplate ErrorTemplate
        {
            get => _errorTemplate; set => _errorTemplate = value;
        }


        /// <inheritdoc />
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            try
            {
                // These casts expect a FrameworkElement container and a RowData item. Any other
                // type throws InvalidCastException, which the catch turns into ErrorTemplate.
                var containerObject = (FrameworkElement)container;
                var rowData = (RowData)item;

                var definition = rowData?.Definition;
                if (definition == null)
                {
                    return base.SelectTemplate(null, container);
                }

                object key = this.ChildDefinitionStyleKey;
                // TryFindResource searches from the container, and the result is applied only if
                // it is a Style.
                Style childDefinitionStyle = key == null ? null : containerObject?.TryFindResource(key) as Style;
                if (childDefinitionStyle != null)
                {
                    ((FrameworkElement)rowData.Definition).Style = childDefinitionStyle;
                }

                // Without an owning PropertyGrid there is no descriptor to consult, so the base
                // selector decides.
                var propertyGrid = PropertyGridHelper.GetPropertyGrid(rowData.Definition);
                if (propertyGrid == null)
                {
                    return base.SelectTemplate(item, container);
                }

                // Read-only state is recomputed on every selection. A null definition value counts
                // as false, and a read-only descriptor can only switch it on, never off.
                rowData.IsReadOnly = rowData.Definition.IsReadOnly == true;

                var propertyDescriptor = propertyGrid.GetPropertyDescriptor(rowData);
                if (propertyDescriptor != null)
                {
                    if (propertyDescriptor.IsReadOnly)
                    {
                        rowData.IsReadOnly = true;
                    }

                    rowData.TryExpandRow(propertyDescriptor);
                    // Attribute-driven editors take priority over the type-based lookups below.
                    if (this.TryGetTemplateByEditorAttribute(rowData, propertyDescriptor, out var template))
                    {
                        return template;
                    }
                }

                // Second priority is an EditorAttribute on the value type itself. It is used only
                // if it names an allowed editor type; otherwise the lookup continues.
                var aliasEditorAttribute = rowData.ValueType.GetCustomAttribute<EditorAttribute>();
                if (aliasEditorAttribute != null
                    && this.GetBaseEditTemplate(aliasEditorAttribute, rowData, out var templateFromAliasEditorAttribute))
                {
                    return templateFromAliasEditorAttribute;
                }

                var customTemplate = this.TemplatesSource[rowData.ValueType];
                if (customTemplate == null)
                {
                    // When no entry matches, the fallback entry registered without a Type is used,
                    // or else the base selector.
                    return this.TemplatesSource[null]?.Template ?? base.SelectTemplate(item, container);
                }

                // Rows matched by a custom entry are made non-expandable before either branch
                // below returns.
                rowData.CanExpand = false;
                if (customTemplate.IsEditSettings == false)
                {
                    return customTemplate.Template;
                }

                // The content is created anew on each call. If it is not a BaseEditSettings, the
                // base selector is used instead.
                var data = customTemplate.Template.LoadContent() as BaseEditSettings;
                if (data == null)
                {
                    return base.SelectTemplate(item, container);
                }

                // Edit settings already on the row are kept; the new instance is assigned only
                // when none is set. Both paths fall through to return null, so no template is
                // supplied for the row.
                if (rowData.EditSettings == null)
                {
                    rowData.EditSettings = data;
                }
            }
            catch (Exception e)
            {
                // The error template may itself be null, in which case null is returned.
                LoggerHelper.LogError(this, "Ошибка при вычислении шаблона свойства", e, true);
                return this.ErrorTemplate;
            }

            return null;
        }



        /// <summary>
        /// Walks the descriptor's attributes in order and stops at the first of the five recognised
        /// editor kinds, returning that handler's result. Later attributes are not examined even if
        /// that handler fails. Example: an EditorAttribute naming a disallowed type returns false
        /// even when a NumericEditorAttribute follows it.
        /// </summary>
        private bool TryGetTemplateByEditorAttribute(RowData rowData, PropertyDescriptor propertyDescriptor,
                                                        out DataTemplate template)
        {
            foreach (var attribute in propertyDescriptor.Attributes)
            {
                switch (attribute)
                {
                    case EditorAttribute editorAttribute:
                    {
                        return this.GetBaseEditTemplate(editorAttribute, rowData, out template);
                    }

                    case ComboBoxEditorAttribute comboBoxEditorAttribute:
                    {
                        return this.GetBaseEditTemplate(comboBoxEditorAttribute, rowData, out template);
                    }

                    case NumericEditorAttribute numericEditorAttribute:
                    {
                        return this.GetBaseEditTemplate(numericEditorAttribute, rowData, out template);
                    }

                    case SelectFileEditorAttribute selectFileEditorAttribute:
                    {
                        var result = this.GetBaseEditTemplate(selectFileEditorAttribute, rowData, out template);
                        return result;
                    }

                    case SelectDirectoryEditorAttribute selectDirectoryEditorAttribute:
                    {
                        var result = this.GetBaseEditTemplate(selectDirectoryEditorAttribute, rowData, out template);
                        return result;
                    }
                }
            }

            template = null;
            return false;
        }



        private bool GetBaseEditTemplate(NumericEditorAttribute attribute, RowData row,
                                        out DataTemplate template)
        {
            // The attribute's config is attached to the row first; only the editor type depends on
            // EditorType.
            NumericEditorBehavior.SetConfig(row, attribute);
            // Any EditorType other than SpinEditor or TrackBarEditor throws, which SelectTemplate
            // catches and answers with ErrorTemplate.
            template = (attribute.EditorType switch
            {
                NumericEditorTypes.SpinEditor => typeof(SpinEditor),
                NumericEditorTypes.TrackBarEditor => typeof(TrackBarEditor),
                _ => throw new ArgumentOutOfRangeException()
            }).ToDataTemplate();

            return true;
        }



        /// <summary>
        /// The combo box, file and directory overloads always succeed. Each attaches its attribute
        /// config to the row and returns a template for its fixed editor type.
        /// </summary>
        private bool GetBaseEditTemplate(ComboBoxEditorAttribute attribute, RowData row,
                                        out DataTemplate template)
        {
            ComboBoxEditorBehavior.SetConfig(row, attribute);
            template = (typeof(ComboBoxEditor)).ToDataTemplate();
            return true;
        }



        private bool GetBaseEditTemplate(SelectFileEditorAttribute attribute, RowData row,
                                        out DataTemplate template)
        {
            SelectFileEditorBehavior.SetConfig(row, attribute);
            template = (typeof(SelectFileEditor)).ToDataTemplate();
            return true;
        }



        private bool GetBaseEditTemplate(SelectDirectoryEditorAttribute attribute, RowData row,
                                        out DataTemplate template)
        {
            SelectDirectoryEditorBehavior.SetConfig(row, attribute);
            template = (typeof(SelectDirectoryEditor)).ToDataTemplate();
            return true;
        }



        /// <summary>
        /// Resolves the editor from its type name with Type.GetType, which yields null for a name
        /// it cannot find. The template is built only for an allowed type; otherwise the method
        /// returns false with a null template.
        /// </summary>
        private bool GetBaseEditTemplate(EditorAttribute attribute, RowData row,
                                        out DataTemplate template)
        {
            if (attribute != null)
            {
                var typeEditor = Type.GetType(attribute.EditorTypeName);
                if (typeEditor != null && this.IsValidBaseEditor(typeEditor))
                {
                    template = PropertyDefinitionExtensions.CreateBaseEditTemplate(typeEditor, row);
                    return true;
                }
            }

            template = null;
            return false;
        }



        /// <summary>
        /// Есть ли редактор в списке допустимых редакторов
        /// </summary>
        /// <param name="editorType">Тип редактора</param>
        private bool IsValidBaseEditor(Type editorType)
        {
            // Example: a class deriving from BaseEdit passes the IsSubclassOf check, while a type
            // equal to a listed one is not its own subclass.
            return this._baseEditTypes.Any(c => editorType.IsInstanceOfType(c) || editorType.IsSubclassOf(c));
        }
    }
}
