using System.Threading.Tasks;
using System.Windows;
using BRARIVIA.Platform.Settings.Connectors;

namespace ChartPanels;

internal sealed partial class MainViewModel
{
	/// <summary>
	/// Captures the main window and hands the image on, as a chart panel's screenshot does.
	/// </summary>
	private Task MakeScreenshotAsync()
	{
		return WindowScreenshot.CaptureAndOpenAsync(Application.Current.MainWindow, GetApplicationName());
	}

	/// <summary>
	/// Connects again with the session's login, to the chosen server's address when it has one.
	/// </summary>
	private Task ConnectToServerAsync(ServerItem server)
	{
		if (server?.EndPoint != null)
		{
			serverConnector.EndPoint = server.EndPoint;
		}
		return Task.Run(() => serverConnector.Connect(false));
	}
}
