/*
 * A DevExpress bar submenu that tracks the chosen group: clicking an item stores the item's
 * integer command parameter in SelectedGroup, and every change of that property copies the
 * matching item's Tag and content binding onto the submenu itself, so its header mirrors the
 * choice.
 */
using DevExpress.Xpf.Bars;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace BRARIVIA.Docking.Views.Grouping
{
    /// <summary>
    ///     Логика взаимодействия для GroupSelectorControl.xaml
    /// </summary>
    public partial class GroupSelectorControl : BarSubItem
    {
        public static readonly DependencyProperty SelectedGroupProperty =
            DependencyProperty.Register(nameof(SelectedGroup), typeof(int?), typeof(GroupSelectorControl),
                new PropertyMetadata(null));

        public GroupSelectorControl()
        {
            InitializeComponent();
        }

        public int? SelectedGroup
        {
            get => (int?) GetValue(SelectedGroupProperty);
            set => SetValue(SelectedGroupProperty, value);
        }

        private void OnMenuItemClicked(object sender, ItemClickEventArgs e)
        {
            // An item whose parameter is not an int clears the selection to null.
            SelectedGroup = e.Item.CommandParameter is int value
                ? value
                : (int?) null;
        }

        private void OnSelectedGroupChanged(int? selectedGroup)
        {
            // When no item's parameter equals the value, rootButton supplies the header; an item
            // with a null parameter matches a null selection.
            var selectedItem = Items.OfType<BarItem>().FirstOrDefault(item => Equals(item.CommandParameter, selectedGroup)) 
                               ?? rootButton;
            Tag = selectedItem.Tag;
            var barItemContentBinding = BindingOperations.GetBinding(selectedItem, ContentProperty);
            // If the chosen item has no content binding, the submenu keeps its previous content
            // binding.
            if (barItemContentBinding != null)
                SetBinding(ContentProperty, barItemContentBinding);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // The property is registered without a change callback, so changes are caught here by
            // name.
            if (e.Property.Name == nameof(SelectedGroup))
                OnSelectedGroupChanged(e.NewValue as int?);
        }
    }
}
