namespace ChartPanels
{
	using System.Runtime.InteropServices;
	using System.Windows.Controls;

	/// <summary>
	/// The dialog LeverageSettingsViewModel opens to change margin type and leverage; it binds
	/// IsIsolated, Leverage (within MinLeverage and MaxLeverage) and IsBusy of that model.
	/// </summary>
	[Guid("3F1D6C2A-8B47-4E59-9A0C-5D2E7B6F4A13")]
	public sealed partial class ChangeMarginTypeDialog : UserControl
	{
		public ChangeMarginTypeDialog()
		{
			this.InitializeComponent();
		}
	}
}
