/*
 * Represents one property item as a tree node: attribute values as strings, leaf text in
 * InnerValue, nested items in Children with a Parent back-link. The string indexer reads or writes
 * the InnerValue of the first child whose Name matches, which is how the parser reads the values
 * it keys by LocalizationResources constants. Clone copies the whole subtree.
 */
using System.Collections.ObjectModel;

namespace BRARIVIA.Docking.DXSerialization;

public class XtraProperty
{
    #region Свойства


    /// <summary>
    /// Set by the parser for nested items only; top-level items keep null.
    /// </summary>
    public XtraProperty Parent { get; set; }

    public string Name { get; set; }

    /// <summary>
    /// Значение
    /// </summary>
    public string Value { get; set; }

    /// <summary>
    /// Признак ключа
    /// </summary>
    public string IsKey { get; set; }

    /// <summary>
    /// Признак нулевого значения
    /// </summary>
    public string IsNull { get; set; }

    /// <summary>
    /// Внутреннее значение (сериализованное)
    /// </summary>
    public string InnerValue { get; set; }

    public Collection<XtraProperty> Children { get; set; }

    /// <summary>
    /// Тип владельца свойства
    /// </summary>
    public string OwnerType { get; set; }

    /// <summary>
    /// Тип зависимого свойства
    /// </summary>
    public string DependencyPropertyType { get; set; }

    /// <summary>
    /// Тип значения
    /// </summary>
    public string Type { get; set; }

    #endregion

    #region Конструкторы

    public XtraProperty()
    {
        Children = new();
    }

    #endregion

    #region Индексаторы

    /// <summary>
    /// The getter returns null when no child has that name; the setter only updates an existing
    /// child and never adds one.
    /// </summary>
    public string this[string propertyName]
    {
        get => Children
               .Where(value => value.Name == propertyName)
               .FirstOrDefault()
               ?.InnerValue;
        set
        {
            XtraProperty property = Children.Where(value => value.Name == propertyName).FirstOrDefault();
            if (property is not null)
            {
                property.InnerValue = value;
            }
        }
    }

    #endregion

    #region Методы

    /// <summary>
    /// Children are cloned recursively, but Parent is copied as the same reference, so the copy and
    /// each cloned descendant still point at the original parents.
    /// </summary>
    public XtraProperty Clone()
    {
        return new()
        {
            Parent = Parent,
            InnerValue = InnerValue,
            IsKey = IsKey,
            IsNull = IsNull,
            Value = Value,
            Name = Name,
            Type = Type,
            OwnerType = OwnerType,
            DependencyPropertyType = DependencyPropertyType,
            Children = new Collection<XtraProperty>(Children.Select(value => value.Clone()).ToList()),
        };
    }
    #endregion

    /// <summary>
    /// A node named Width with InnerValue 200 prints as "Width - 200".
    /// </summary>
    public override string ToString() => $"{Name} - {InnerValue}";
}
