/*
 * Property grid that listens for property-change notifications from the selected object and
 * reloads its display when they arrive.
 */
using BRARIVIA.Docking.Controls;
using BRARIVIA.Docking.Extensions;
using Utils.Common;

namespace ChartPanels
{
    public sealed partial class ObjectPropertyGrid : PropertyGridControlEx
    {
        #region Constructors

        public ObjectPropertyGrid() => InitializeComponent();

        #endregion

        #region Overrides

        protected override void OnSelectedObjectChanged(object oldObject, object newObject)
        {
            // A null selection becomes an empty object, so the base never receives null.
            newObject ??= new object();

            base.OnSelectedObjectChanged(oldObject, newObject);

            // Moves the subscription from the old object to the new one, so notifications from a
            // replaced object stop reaching the grid.
            if(oldObject is INotifyPropertiesChanged nPC1)
                nPC1.PropertiesChanged -= OnUpdateGrid;

            if((newObject as INotifyPropertiesChanged) is { } nPC2)
                nPC2.PropertiesChanged += OnUpdateGrid;
        }
        #endregion
        
        private void OnUpdateGrid()
        {
            // Clearing the selection and then assigning it again makes the grid read the object's
            // properties anew.
            this.GuiAsync(() =>
            {
                var selectedObject = SelectedObject;
                SelectedObject = null!;
                SelectedObject = selectedObject;
            });
        }
    }
}
