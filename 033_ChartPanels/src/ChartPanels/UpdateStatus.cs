namespace ChartPanels;

/// <summary>
/// Progress and outcome states of an application update, from checking through download and install
/// to failure.
/// </summary>
internal enum UpdateStatus
{
	None,
	Checking,
	UpToDate,
	UpdateAvailable,
	UpdateDownloading,
	UpdateExtracting,
	UpdateInstalling,
	UpdateReadyToInstall,
	UpdateCheckingFail,
	UpdateFail
}
