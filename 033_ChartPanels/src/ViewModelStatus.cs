/*
 * Supplies a status view with a version date, a logo visibility flag that follows a market depth
 * gate's enabled state, and commands that open three fixed web links. The constructor subscribes
 * to the gate's enabled changes and applies its current state at once. The close command removes
 * that subscription, so it has to run when the view goes away.
 */
using DevExpress.Mvvm;
using BRARIVIA.Localization;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Input;
using System.ComponentModel.DataAnnotations;
using OBVENO.Types;
using Utils.Common.Logging;

public sealed class ViewModelStatus : ViewModelBase
{
	private readonly MarketDepthGate settings;
	private bool showDXFeedLogo;
	private DateTime versionDate;
	private readonly ICommand companyUrlCommand;
	private readonly ICommand dxFeedCommand;
	private readonly ICommand devExpertsCommand;
	private readonly IDelegateCommand closeCommand;

	public ViewModelStatus(MarketDepthGate settings)
	{
		if (settings == null)
			throw new ArgumentNullException("settings");
		this.settings = settings;

		VersionDate = GetVersionDateTime();

		settings.AddEnabledChanged(OnShowDXFeedLogoChanged);
		// Without this call the flag would stay false until the gate next changes.
		OnShowDXFeedLogoChanged(settings.IsEnabled());

		companyUrlCommand = new DelegateCommand(OnCompanyUrlCommand);
		dxFeedCommand = new DelegateCommand(OnDxFeedCommand);
		devExpertsCommand = new DelegateCommand(OnDevExpertsCommand);
		closeCommand = new DelegateCommand(OnClose);
	}

	public bool ShowDXFeedLogo
	{
		get { return showDXFeedLogo; }
		set { SetProperty(ref showDXFeedLogo, value, "ShowDXFeedLogo" ); }
	}

	public DateTime VersionDate
	{
		get { return versionDate; }
		set { SetProperty(ref versionDate, value, nameof(VersionDate)); }
	}
	private DateTime GetVersionDateTime()
	{
		var appPath = Assembly.GetEntryAssembly()?.Location;
		// Uses the entry executable's file creation time; with no entry assembly or no file on
		// disk it falls back to the current time.
		return appPath != null && File.Exists(appPath) ? File.GetCreationTime(appPath) : DateTime.Now;
	}

	private void OnShowDXFeedLogoChanged(bool value)
	{
		ShowDXFeedLogo = value;
	}

	public ICommand PrivacyPolicyCommand { get { return companyUrlCommand; } }

	private void OnCompanyUrlCommand()
	{
		try
		{
			NetworkHelper.OpenLink("http://obveno.net/privacy-policy/", true);
		}
		catch (Exception ex)
		{
			// A failure to open the link is logged as a warning instead of propagating; the other
			// two link commands do the same.
			this.LogWarn(Strings.InternetException,ex);
		}
	}
       
	public ICommand DxFeedCommand { get { return dxFeedCommand; } }

	private void OnDxFeedCommand()
	{
		try
		{
			NetworkHelper.OpenLink("http://click.dxfeed.com/159583243", true);
		}
		catch (Exception ex)
		{
			this.LogWarn(Strings.InternetException,ex);
		}
	}

	public ICommand DevExpertsCommand { get { return devExpertsCommand; } }

	private void OnDevExpertsCommand()
	{
		try
		{
			NetworkHelper.OpenLink("https://www.devexpress.com/Subscriptions/Universal", true);
		}
		catch (Exception ex)
		{
			this.LogWarn(Strings.InternetException,ex);
		}
	}
    public IDelegateCommand CloseCommand { get { return closeCommand; } }

    private void OnClose()
	{
		// This has to be the same handler passed to AddEnabledChanged in the constructor for the
		// unsubscription to match.
		settings.RemoveEnabledChanged(OnShowDXFeedLogoChanged);
	}
}
