/*
 * Backs a dialog that shows a server system message. Setting Model copies its fields into display
 * properties. LoadedCommand reports a push view to analytics. OkCommand closes the dialog, then,
 * when Url parses as absolute, adds api_key and locale parameters as the message asks and opens
 * the link. After a successful open it can report the click and marks the message on the server.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm;
using BRARIVIA.Core.Server;
using BRARIVIA.SystemStatistics.Amplitude;
using Utils.Common;

public sealed class SystemMessageViewModel : ViewModelBase
{
    private readonly IAccountInfoProvider _accountInfo;

    private readonly IServerConnector _serverConnector;

    private readonly IAmplitudeService _amplitude;

    private SystemMessage _model;

    private string _header;

    private string _message;

    private string _urlDescription;

    private string _url;

    private bool _isUrlVisible;
    private readonly SizeToContent _sizeToContent = SizeToContent.WidthAndHeight;

    /// <summary>
    /// Never assigned, so it keeps the enum default, ResizeMode.NoResize.
    /// </summary>
    private readonly ResizeMode _resizeMode;

    private readonly ICommand _loadedCommand;

    private readonly ICommand _okCommand;

    /// <summary>
    /// Every dependency is checked before any field is set, so a null argument leaves no half-built
    /// instance.
    /// </summary>
    public SystemMessageViewModel(IAccountInfoProvider accountInfo, IServerConnector serverConnector, IAmplitudeService amplitude)
    {
        if (accountInfo == null)
            throw new ArgumentNullException(nameof(accountInfo));

        if (serverConnector == null)
            throw new ArgumentNullException(nameof(serverConnector));

        if (amplitude == null)
            throw new ArgumentNullException(nameof(amplitude));

        _accountInfo = accountInfo;
        _serverConnector = serverConnector;
        _amplitude = amplitude;

        _loadedCommand = new DelegateCommand(OnLoad, OnCanLoad);
        _okCommand = new DelegateCommand(OnOk);
    }

    public SystemMessage Model
    {
        get => this._model;
        set => this.SetValue(ref this._model, value, OnSetModel);
    }
    public string Header
    {
        get => _header;
        set => this.SetValue(ref this._header, value);
    }

    public string Message
    {
        get => _message;
        set => this.SetValue(ref this._message, value);
    }

    public string UrlDescription
    {
        get => _urlDescription;
        set => this.SetValue(ref this._urlDescription, value);
    }

    public string Url
    {
        get => _url;
        set => this.SetValue(ref this._url, value);
    }
    public bool IsUrlVisible
    {
        get => this._isUrlVisible;
        set => this.SetValue(ref this._isUrlVisible, value);
    }
    public SizeToContent SizeToContent => this._sizeToContent;

    public ResizeMode ResizeMode => this._resizeMode;

    private void OnSetModel()
    {
        // Null parts print as empty: Header "Update" with Author "Team" gives "Update # Team", and
        // a null Model gives " # ". The link shows only for a non-blank Url.
        Header = $"{Model?.Header} # {Model?.Author}";
        Message = Model?.Message;
        UrlDescription = Model?.UrlDescription;
        Url = Model?.Url;
        IsUrlVisible = !string.IsNullOrWhiteSpace(Url);
    }

    public ICommand LoadedCommand => this._loadedCommand;

    private bool OnCanLoad()
    {
        return true;
    }

    private void OnLoad()
    {
        _amplitude.ShowPush();
    }

    public ICommand OkCommand => this._okCommand;

    /// <summary>
    /// The dialog closes first in every case. A null, relative or malformed Url then stops here.
    /// </summary>
    private void OnOk()
    {
        ((ICurrentWindowService)GetService<ICurrentDialogService>()).Close();
        if (!Uri.TryCreate(Url, UriKind.Absolute, out var uri))
            return;

        // With a null Model, "?? false" skips both parameters.
        if (Model?.AddApiKeyToUrl ?? false)
            uri = uri.AddParameter("api_key", _accountInfo.ApiKey);

        if (Model?.AddLocalizationToUrl ?? false)
            uri = uri.AddParameter("locale", CultureInfo.CurrentUICulture.Name);

        var uriString = uri.AbsoluteUri;

        // If the link fails to open, there is no click report and no server mark.
        if (!NetworkHelper.OpenLink(uriString, false))
            return;

        // Model cannot be null here because the flag check above returned true.
        if (Model?.SendToAmplitude ?? false)
            _amplitude.ClickedPush(Model.PromotionId);

        // Runs only after a successful open, so a message with no usable link is never marked
        // as opened.
        _serverConnector.MarkMessage(Model, SystemMessageStates.LinkOpened);
    }
}
