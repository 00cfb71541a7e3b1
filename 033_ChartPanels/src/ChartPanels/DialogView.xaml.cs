/*
 * Code-behind for a public user control that only loads its XAML layout.
 */
namespace ChartPanels
{
	using System.Runtime.InteropServices;
	using System.Windows.Controls;

	[Guid("6C9B85EF-52FD-476D-B8AC-E96C31D2FD2B")]
	public sealed partial class DialogView : UserControl
	{
		public DialogView()
		{
			this.InitializeComponent();
		}
	}
}
