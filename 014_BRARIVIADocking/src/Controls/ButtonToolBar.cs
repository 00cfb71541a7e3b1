/*
 * A DevExpress toolbar whose content is defined in its partial XAML half, loaded by the
 * constructor.
 */
namespace BRARIVIA.Docking.Controls;

using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;

/// <summary>Interaction logic for ButtonToolBar.xaml</summary>
internal sealed partial class ButtonToolBar : ToolBarControl
{
    #region Constructors

    public
        ButtonToolBar()
    {
        this.InitializeComponent();
    }

    #endregion Constructors
}
