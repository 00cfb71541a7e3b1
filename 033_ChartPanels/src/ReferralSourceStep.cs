/*
 * Interview step that asks where the user heard about the product, using eight option flags and
 * two free-text fields. Each option setter passes OnSelectionChanged to SetValue as its callback;
 * that callback turns Next back on and clears the error message. ValidateAsync passes only when at
 * least one option is set. It then copies the answers into a new InterviewData through Handle and
 * sends them with the Amplitude service.
 */
using CommonServiceLocator;
using BRARIVIA.Core.Models;
using BRARIVIA.Localization;
using BRARIVIA.SystemStatistics.Amplitude;
using BRARIVIA.SystemStatistics.Models;
using System;
using System.Threading.Tasks;

internal sealed class ReferralSourceStep : InterviewHandlerBase
{
    private bool google;
    private bool youTube;
    private bool bannerAd;
    private bool educator;
    private bool facebookInstagram;
    private bool twitter;
    private bool other;
    /// <summary>
    /// Free text for the Other option. Its setter passes no callback, so typing here does not clear
    /// a validation error on its own.
    /// </summary>
    private string otherValue;
    private bool telegram;
    /// <summary>
    /// Free text for the Educator option. Like OtherValue, its setter passes no callback to
    /// SetValue.
    /// </summary>
    private string educatorName;
    private readonly IAmplitudeService amplitudeService;

    public ReferralSourceStep(IAmplitudeService ans)
    {
        this.amplitudeService = ans;
        // Cancel is hidden for this step.
        this.ShowCancel = false;
    }

    public bool Google
    {
        get => this.google;
        set => this.SetValue<bool>(ref this.google, value, new Action(this.OnSelectionChanged), "Google");
    }

    public bool YouTube
    {
        get => this.youTube;
        set
        {
            this.SetValue<bool>(ref this.youTube, value, new Action(this.OnSelectionChanged), "YouTube");
        }
    }

    public bool BannerAd
    {
        get => this.bannerAd;
        set
        {
            this.SetValue<bool>(ref this.bannerAd, value, new Action(this.OnSelectionChanged), "BannerAd");
        }
    }

    public bool Educator
    {
        get => this.educator;
        set => this.SetValue<bool>(ref this.educator, value, new Action(this.OnSelectionChanged), "Educator");
    }

    public string EducatorName
    {
        get => this.educatorName;
        set => this.SetValue<string>(ref this.educatorName, value, "EducatorName");
    }

    public bool FacebookInstagram
    {
        get => this.facebookInstagram;
        set => this.SetValue<bool>(ref this.facebookInstagram, value, new Action(this.OnSelectionChanged), "FacebookInstagram");
    }

    public bool Twitter
    {
        get => this.twitter;
        set => this.SetValue<bool>(ref this.twitter, value, new Action(this.OnSelectionChanged), "Twitter");
    }

    public bool Telegram
    {
        get => this.telegram;
        set => this.SetValue<bool>(ref this.telegram, value, new Action(this.OnSelectionChanged), "Telegram");
    }

    public bool Other
    {
        get => this.other;
        set => this.SetValue<bool>(ref this.other, value, new Action(this.OnSelectionChanged), "Other");
    }

    public string OtherValue
    {
        get => this.otherValue;
        set => this.SetValue<string>(ref this.otherValue, value, "OtherValue");
    }

    public override Task<bool> ValidateAsync(object parameter)
    {
        // Only the eight option flags count here. A filled EducatorName or OtherValue with no
        // option ticked still fails validation.
        if (this.YouTube || this.BannerAd || this.Educator || this.FacebookInstagram || this.Twitter || this.Telegram || this.Other || this.Google)
        {
            // This InterviewData is built only for the analytics event. SentDataReferral runs
            // before any result is returned, so an exception from it leaves ValidateAsync without
            // returning a result.
            InterviewData data = new InterviewData();
            this.Handle(data);
            this.amplitudeService.SentDataReferral(data);
            return Task.FromResult<bool>(true);
        }
        // Next stays blocked until the next option change runs OnSelectionChanged.
        this.ErrorMessage = Strings.SelectOneOptionToContinue;
        this.AllowNext = false;
        return Task.FromResult<bool>(false);
    }

    public override void Handle(InterviewData data)
    {
        // Every field is copied whether or not it is set. EducatorName and OtherValue are passed
        // on even when Educator or Other is unticked.
        data.FromBannerAd = this.BannerAd;
        data.FromEducator = this.Educator;
        data.EducatorName = this.EducatorName;
        data.FromFacebookInstagram = this.FacebookInstagram;
        data.FromTwitter = this.Twitter;
        data.FromTelegram = this.Telegram;
        data.FromOther = this.Other;
        data.FromOtherValue = this.OtherValue;
        data.FromYouTube = this.YouTube;
        data.FromGoogle = this.Google;
    }

    private void OnSelectionChanged()
    {
        // This undoes what a failed ValidateAsync set.
        this.AllowNext = true;
        this.ErrorMessage = string.Empty;
    }
}
