/*
 * Holds the API credentials and request-rate settings shared by crypto connectors, and copies them
 * onto a connector when settings are applied.
 */
namespace BRARIVIA.Crypto;

using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Security;

using Utils.Common;

using BRARIVIA.Core;


public abstract class CryptoConnectorSettings<T> : BaseConnectorSettings<T>
    where T : BaseConnector, new()
{
    private bool _useOnlyMarketData;

    private int _requestsPerInterval;

    private TimeSpan _requestsInterval;

    private SecureString _key;
    private SecureString _secret;


    protected CryptoConnectorSettings()
    {
        // The default is 10 requests in each one-second interval.
        RequestsPerInterval = 10;
        RequestsInterval = TimeSpan.FromSeconds(1);
    }


    /// <summary>
    /// Browsable(false) hides this setting from property grids, as it does the two rate settings
    /// below, while Key and Secret stay visible.
    /// </summary>
    [Browsable( false )]
    public bool UseOnlyMarketData
    {
        get => _useOnlyMarketData;
        set => _useOnlyMarketData = value;
    }


    [Browsable(false)]
    public int RequestsPerInterval
    {
        get => _requestsPerInterval;
        set => _requestsPerInterval = value;
    }


    [Browsable(false)]
    public TimeSpan RequestsInterval
    {
        get => _requestsInterval;
        set => _requestsInterval = value;
    }

    [Required( ErrorMessage = "Not specified." )]
    public SecureString Key
    {
        get => _key;
        set => _key = value;
    }


    [Required( ErrorMessage = "Not specified." )]
    public SecureString Secret
    {
        get => _secret;
        set => _secret = value;
    }


    /// <summary>
    /// Each setting is copied onto the connector. Key and Secret are turned from SecureString into
    /// plain strings here, so the connector receives them as ordinary strings.
    /// </summary>
    protected override void OnApplySettings(T connector)
    {
        ((BaseConnector)connector).UseOnlyMarketData = UseOnlyMarketData;
        ((BaseConnector)connector).RequestsPerInterval = RequestsPerInterval;
        ((BaseConnector)connector).RequestsInterval = RequestsInterval;
        ((BaseConnector)connector).Key = Key.ToSimpleString();
        ((BaseConnector)connector).Secret = Secret.ToSimpleString();
    }
}
