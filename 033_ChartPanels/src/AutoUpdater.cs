// A stand-in for the automatic updater engine, which no part holds: its update server is the
// maker's and can't be had. It keeps the settings and branch the program hands it and raises the
// updater's events; a check for updates fails, as no update server answers it, so nothing is ever
// downloaded or installed.
using System;
using System.Threading.Tasks;

namespace Utils.Common.AutomaticUpdater
{
	public enum UpdateType
	{
		Full,
	}

	public class AutoUpdaterSettings
	{
		public string AutoUpdateID { get; set; }

		public string Branch { get; set; }
	}

	public class BeforeArgs : EventArgs
	{
	}

	public class SuccessArgs : EventArgs
	{
		public string Version { get; set; }
	}

	public class UpdateAvailableArgs : EventArgs
	{
		public bool ShowInfo { get; set; }
	}

	public class CloseAppEventArgs : EventArgs
	{
		/// <summary>
		/// What the updater does once the program has released its files.
		/// </summary>
		public Action Continue { get; set; }
	}

	public class AutoUpdater : IDisposable
	{
		private readonly IApplicationPathsProvider paths;
		private readonly AutoUpdaterSettings settings;

		public AutoUpdater(IApplicationPathsProvider paths, string productName, AutoUpdaterSettings settings, string settingsFolder, string guid)
		{
			this.paths = paths ?? throw new ArgumentNullException(nameof(paths));
			this.settings = settings ?? throw new ArgumentNullException(nameof(settings));
			this.ProductName = productName;
			this.SettingsFolder = settingsFolder;
			this.Guid = guid;
		}

		public event EventHandler<BeforeArgs> BeforeChecking;
		public event EventHandler<UpdateAvailableArgs> UpdateAvailable;
		public event EventHandler<SuccessArgs> UpToDate;
		public event EventHandler<BeforeArgs> BeforeDownloading;
		public event EventHandler<BeforeArgs> BeforeExtracting;
		public event EventHandler<BeforeArgs> BeforeInstalling;
		public event EventHandler ReadyToBeInstalled;
		public event EventHandler<SuccessArgs> UpdateSuccessful;
		public event EventHandler<int> ProgressChanged;
		public event Action<AutoUpdaterSettings> SettingsChanged;
		public event EventHandler Cancelled;
		public event EventHandler<FailArgs> DownloadingFailed;
		public event EventHandler<FailArgs> ExtractingFailed;
		public event EventHandler<FailArgs> CheckingFailed;
		public event EventHandler<FailArgs> UpdateFailed;
		public event EventHandler<CloseAppEventArgs> CloseAppNow;

		public string ProductName { get; }

		public string SettingsFolder { get; }

		public string Guid { get; }

		public UpdateType UpdateType { get; set; }

		public string UpdateLocation { get; set; }

		public string Login { get; set; }

		/// <summary>
		/// The offered version and its change list; none is ever offered here.
		/// </summary>
		public string Version { get; private set; }

		public string Changes { get; private set; }

		public string Branch
		{
			get => this.settings.Branch;
			set
			{
				if (this.settings.Branch == value)
					return;
				this.settings.Branch = value;
				this.SettingsChanged?.Invoke(this.settings);
			}
		}

		public Task Initialize() => Task.CompletedTask;

		public void ForceCheckForUpdate(bool showInfo)
		{
			this.BeforeChecking?.Invoke(this, new BeforeArgs());
			this.CheckingFailed?.Invoke(this, new FailArgs { ErrorTitle = this.ProductName, ErrorMessage = this.UpdateLocation });
		}

		public void Cancel() => this.Cancelled?.Invoke(this, EventArgs.Empty);

		/// <summary>
		/// Nothing is downloaded, so there is nothing to install or skip.
		/// </summary>
		public void InstallNow()
		{
		}

		public void SkipUpdate()
		{
		}

		public void Dispose()
		{
		}
	}
}
