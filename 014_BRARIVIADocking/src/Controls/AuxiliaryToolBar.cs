/*
 * A DevExpress toolbar whose content is defined in its partial XAML half, which the constructor
 * loads through InitializeComponent.
 */
namespace BRARIVIA.Docking.Controls;

using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;

/// <summary>Interaction logic for AuxiliaryToolBar.xaml</summary>
internal sealed partial class AuxiliaryToolBar : ToolBarControl
{
    #region Constructors

    public
        AuxiliaryToolBar()
    {
        this.InitializeComponent();
    }

    #endregion Constructors
}
