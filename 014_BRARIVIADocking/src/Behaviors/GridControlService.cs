/*
 * Exposes the grid the service is attached to, so view models can reach the GridControl through
 * IGridControlService.
 */
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Grid;
using System.Windows;

namespace BRARIVIA.Docking.Behaviors
{
    public class GridControlService : ServiceBaseGeneric<GridControl>, IGridControlService
    {
        public GridControl GridControl => AssociatedObject;
    }
}
