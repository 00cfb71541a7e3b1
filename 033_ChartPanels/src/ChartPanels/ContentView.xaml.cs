/*
 * Code-behind for a user control that only loads its XAML layout.
 */
namespace ChartPanels
{
	using System.Runtime.InteropServices;
	using System.Windows.Controls;

	[Guid("9532898D-7C50-45C3-AA3C-165034E7C649")]
	internal sealed partial class ContentView : UserControl
	{
		public ContentView()
		{
			this.InitializeComponent();
		}
	}
}
