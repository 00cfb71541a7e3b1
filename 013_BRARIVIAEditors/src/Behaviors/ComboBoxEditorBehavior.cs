/*
 * Configures a DevExpress lookup editor from a ComboBoxEditorAttribute that is stored on the
 * editor's row data, not on the editor itself. The behavior listens for DataContextChanged. When
 * the new context is a property grid RowData, it reads the attribute from that RowData and asks it
 * for the items source, passing the row's parent object. It then copies the value member, display
 * member, text-editing flag and auto-complete flag onto the editor.
 */
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.PropertyGrid;
using BRARIVIA.Attributes.Editors;
using BRARIVIA.Editors.Extensions;
using System.Windows;
using Utils.Common;

namespace BRARIVIA.Editors.Behaviors
{
    public class ComboBoxEditorBehavior : Behavior<LookUpEditBase>
    {
        #region properties

        /// <summary>
        /// Attached property that holds the attribute. The handler reads it from the RowData
        /// object, so it must be set there; a value set on the editor is never read.
        /// </summary>
        public static readonly DependencyProperty ConfigProperty =
            DependencyProperty.RegisterAttached("Config", typeof(BRARIVIA.Attributes.Editors.ComboBoxEditorAttribute), typeof(ComboBoxEditorBehavior),
                                                new PropertyMetadata(null));

        #endregion

        #region methods

        public static void SetConfig(DependencyObject element, BRARIVIA.Attributes.Editors.ComboBoxEditorAttribute value)
           => element.SetValue(ConfigProperty, value);

        public static BRARIVIA.Attributes.Editors.ComboBoxEditorAttribute GetConfig(DependencyObject element)
            => (BRARIVIA.Attributes.Editors.ComboBoxEditorAttribute)element.GetValue(ConfigProperty);

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.DataContextChanged += AssociatedObject_DataContextChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.DataContextChanged -= AssociatedObject_DataContextChanged;
        }

        private void AssociatedObject_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other data context, including null, leaves the editor as it was.
            if (e.NewValue is not RowData rd)
                return;

            var config = GetConfig(rd);
            var lookUpEdit = (LookUpEditBase)sender;
            var parentObject = rd.GetParentObject();
            // GetItemsSource receives the object that owns the property, so the item list can
            // depend on that object's state.
            lookUpEdit.ItemsSource = config.GetItemsSource(parentObject);
            // A blank ValueMember or DisplayMember keeps the editor's current member instead of
            // clearing it.
            if (!config.ValueMember.IsNullOrWhiteSpace())
                lookUpEdit.ValueMember = config.ValueMember;
            if (!config.DisplayMember.IsNullOrWhiteSpace())
                lookUpEdit.DisplayMember = config.DisplayMember;
            lookUpEdit.IsTextEditable = config.IsTextEditable;
            lookUpEdit.AutoComplete = config.AutoComplete;
            // The popup opens immediately on typing, whatever the attribute says.
            lookUpEdit.ImmediatePopup = true;
        }
        #endregion
    }
}
