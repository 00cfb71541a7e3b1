namespace BRARIVIA.Core.Extensions
{
	public static partial class ComputerInformation
	{
		/// <summary>
		/// Gets the product id of the Windows installation, or <see langword="null"/> when it has none.
		/// </summary>
		private static string GetProductKey()
		{
			using var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey( @"SOFTWARE\Microsoft\Windows NT\CurrentVersion", false );
			return key?.GetValue( "ProductId" ) as string;
		}
	}
}
