/*
 * Fills a DevExpress lookup editor with the values of an enum type, which is given through an
 * attached property on the editor. Each value is shown by a display name, and the editor's value
 * is the enum value itself. On attach, every value is wrapped in an item that first asks an
 * optional name converter for its text and otherwise uses the value's display name. Each item
 * recomputes that text whenever the localization provider reports a culture change. On detach,
 * each item unsubscribes from the provider again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Editors;
using Utils.Common;
using Utils.Xaml.Localization;

namespace ChartPanels;

internal sealed class EnumLookUpBehavior : Behavior<LookUpEditBase>
{

    #region EnumType Dependency Property
    /// <summary>
    /// This property is read only in OnAttached, so it must be set on the editor before the
    /// behavior attaches; setting it later has no effect.
    /// </summary>
    public static readonly DependencyProperty EnumTypeProperty = DependencyProperty.RegisterAttached(
        "EnumType",
        typeof(Type),
        typeof(EnumLookUpBehavior),
        new PropertyMetadata(null));

    public static void SetEnumType(DependencyObject element, Type value) => element.SetValue(EnumTypeProperty, value);
    public static Type GetEnumType(DependencyObject element) => (Type)element.GetValue(EnumTypeProperty);
    #endregion

    #region NameConverter Dependency Property
    public static readonly DependencyProperty NameConverterProperty = DependencyProperty.RegisterAttached(
        nameof(IValueConverter),
        typeof(IValueConverter),
        typeof(EnumLookUpBehavior),
        new PropertyMetadata(null));

    public static void SetNameConverter(DependencyObject element, IValueConverter value) => element.SetValue(NameConverterProperty, value);
    public static IValueConverter GetNameConverter(DependencyObject element) => (IValueConverter)element.GetValue(NameConverterProperty);
    #endregion

    protected override void OnAttached()
    {
        base.OnAttached();
        this.AssociatedObject.DisplayMember = nameof(EnumItem.Name);
        this.AssociatedObject.ValueMember = nameof(EnumItem.Value);

        var localization = BRARIVIA.Docking.Extensions.ResolveExtension.Resolve<LocalizationProvider>(this);
        var enumType = GetEnumType(this.AssociatedObject);
        // When no enum type is set, the display and value members are already assigned but
        // ItemsSource is left unchanged.
        if (enumType is null)
            return;

        var nameConverter = GetNameConverter(this.AssociatedObject);
        // One item is built for each entry returned by Enum.GetValues. For example, an enum with
        // members A and B yields two items whose Value is A and B.
        var items = Enum.GetValues(enumType)
            .OfType<Enum>()
            .Select(x => new EnumItem(x, localization, nameConverter))
            .ToArray();

        this.AssociatedObject.ItemsSource = items;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        // Items are disposed only when the source is still a sequence of EnumItem. Each Dispose
        // removes the culture-change handler, which otherwise keeps the item referenced by the
        // provider.
        if (this.AssociatedObject.ItemsSource is IEnumerable<EnumItem> items)
        {
            foreach (var item in items)
                item.Dispose();
        }
    }

    private sealed class EnumItem : ViewModelBase, IDisposable
    {
        public EnumItem([NotNull] Enum value, [NotNull] LocalizationProvider localization, IValueConverter? nameConverter)
        {
            this.Value = value ?? throw new ArgumentNullException(nameof(value));
            _nameConverter = nameConverter;
            _localization = localization ?? throw new ArgumentNullException(nameof(localization));
            this.Name = this.GetNameFromValue(value);
            localization.CultureChanged += this.OnCultureChanged;
        }

        private readonly LocalizationProvider _localization;
        private readonly IValueConverter? _nameConverter;

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value, nameof(Name));
        }

        public Enum Value { get; private set; }

        /// <summary>
        /// The converter is tried first, with the current culture; a missing converter or a
        /// non-string result falls back to the value's GetDisplayName.
        /// </summary>
        private string GetNameFromValue(Enum value)
        {
            string? name = _nameConverter?.Convert(value, typeof(string), null, CultureInfo.CurrentCulture) as string;
            return name ?? value.GetDisplayName();
        }

        /// <summary>
        /// Assigning through Name raises the change notification, so the editor's displayed text
        /// switches to the new culture.
        /// </summary>
        private void OnCultureChanged()
        {
            this.Name = this.GetNameFromValue(this.Value);
        }

        #region IDisposable implementation
        public void Dispose()
        {
            _localization.CultureChanged -= this.OnCultureChanged;
        }
        #endregion

        #region Implementation
        private string _name = null!;
        #endregion
    }
}
