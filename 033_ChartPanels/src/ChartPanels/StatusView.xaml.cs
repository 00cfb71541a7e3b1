/*
 * Code-behind for a public status control that only loads its XAML layout.
 */
namespace ChartPanels
{
	using System.Runtime.InteropServices;
	using System.Windows.Controls;

	[Guid("EFB38A63-5769-4B40-825B-79E5B6375CD3")]
	public sealed partial class StatusView : UserControl
	{
		public StatusView()
		{
			this.InitializeComponent();
		}
	}
}
