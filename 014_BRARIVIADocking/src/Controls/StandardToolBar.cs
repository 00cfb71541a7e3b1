/*
 * A DevExpress toolbar whose content is defined in its partial XAML half, which the constructor
 * loads through InitializeComponent.
 */
namespace BRARIVIA.Docking.Controls;

using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;

/// <summary>Interaction logic for StandardToolBar.xaml</summary>
internal sealed partial class StandardToolBar : ToolBarControl
{
    #region Constructors

    public
        StandardToolBar()
    {
        this.InitializeComponent();
    }

    #endregion Constructors
}
