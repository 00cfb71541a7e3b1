/*
 * A user control with a fixed Guid whose constructor only loads its XAML.
 */
using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace ChartPanels
{
	[Guid("63EF3571-3046-42FB-BA83-2F7AFCA2EC5D")]
	public sealed partial class DataFeedView : UserControl
	{
		public DataFeedView()
		{
			InitializeComponent();
		}
	}
}
