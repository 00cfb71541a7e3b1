/*
 * Extension methods that turn account and connection objects into yes/no answers and download
 * links. Most feature checks build a key string and pass it to CheckFeature on the account
 * provider, while the online checks reduce an auth client or connector to its connection state.
 * Both URI builders start from GetBaseUrl, which falls back to a localized default when the
 * provider's own base URL is blank. Most methods throw ArgumentNullException on a null receiver,
 * but IsInGroup, GetBaseUrl, IsDefaultGroup and both BuildUri overloads do not check it.
 */
using System;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Server;
using BRARIVIA.Localization;
using Utils.Common;

internal static class AccountInfoExtensions
{
    public static bool IsExpired(this IAccountInfoProvider self)
    {
        if (self == null)
            throw new ArgumentNullException("self");

        // A missing expiry date becomes DateTime.MinValue, so an account without one counts as
        // expired.
        var expiryDate = self.ExpiryDate ?? DateTime.MinValue;
        var utc = expiryDate.ToLocalTime();
        var now = DateTime.Now;
        // The converted expiry is compared with midnight at the start of today, so an expiry at
        // 09:00 today is not yet expired, while one at 23:00 yesterday is.
        return utc < now.Date;
    }

    public static bool IsOnline(this IAuthClient self)
    {
        if (self == null)
            throw new ArgumentNullException("self");

        // Delegates to the state overload, so clients and connectors share one definition of
        // online.
        return self.State.IsOnline();
    }

    public static bool IsOnline(this IServerConnector self)
    {
        if (self == null)
            throw new ArgumentNullException("self");

        return self.State.IsOnline();
    }

    public static bool IsOnline(this ServerConnectorStates self)
    {
        // Logged in and a lost connection count as online; every other state is offline.
        if (self == ServerConnectorStates.ConnectionLost ||
            self == ServerConnectorStates.LoggedIn)
            return true;

        return false;
    }

    public static bool HasFeature(this IAccountInfoProvider self, ConnectorDescriptor server)
    {
        if (self == null)
            throw new ArgumentNullException("self");
        if (server == null)
            throw new ArgumentNullException("server");

        // A server named Foo is checked under the key Foo.Available.
        return self.CheckFeature($"{server.Name}.Available");
    }

    public static bool HasFeature(this IAccountInfoProvider self, ServerDescription server)
    {
        if (self == null)
            throw new ArgumentNullException("self");
        if (server == null)
            throw new ArgumentNullException("server");

        return self.CheckFeature($"{server.Name}.Available");
    }

    public static bool HasInstrumentFeature(this IAccountInfoProvider self, Contract contract)
    {
        if (self == null)
            throw new ArgumentNullException("self");
        if (contract == null)
            throw new ArgumentNullException("contract");

        // The key ends in the contract's Type, so each contract type has its own flag.
        return self.CheckFeature($"Profile.Platform.Instrument.{contract.Type}");
    }

    public static bool HasFeatureAccess(this IAccountInfoProvider self, ConnectorDescriptor server)
    {
        if (self == null)
            throw new ArgumentNullException("self");
        if (server == null)
            throw new ArgumentNullException("server");

        // Commercial access has its own key, Foo.Commercial.Available for a server named Foo,
        // separate from plain availability.
        return self.CheckFeature($"{server.Name}.Commercial.Available");
    }

    public static bool HasFeatureAccess(this IAccountInfoProvider self, ServerDescription server)
    {
        if (self == null)
            throw new ArgumentNullException("self");
        if (server == null)
            throw new ArgumentNullException("server");

        return self.CheckFeature($"{server.Name}.Commercial.Available");
    }

    public static bool HasDefaultFeature(this IAccountInfoProvider self)
    {
        if (self == null)
            throw new ArgumentNullException("self");

        return self.CheckFeature("Profile.Platform.CommercialMode.OrdersHistoryAvailable");
    }

    public static bool IsInGroup(this IAccountInfoProvider self, string name, string group)
    {
        // Yields false when no hypothesis exists for the name; the group match uses ordinal,
        // case-sensitive string equality.
        var hypothesis = self.TryGetHypothesis(name);
        return hypothesis != null && hypothesis.Group == group;
    }

    public static bool HasSecondaryFeature(this IAccountInfoProvider self)
    {
        if (self == null)
            throw new ArgumentNullException("self");

        return self.CheckFeature("Profile.Crypto.Available");
    }

    public static bool HasPremiumFeature(this IAccountInfoProvider self)
    {
        if (self == null)
            throw new ArgumentNullException("self");

        return self.CheckFeature("Profile.Platform.ScalpTrading.Available");
    }

    public static bool HasStandardFeature(this IAccountInfoProvider self)
    {
        if (self == null)
            throw new ArgumentNullException("self");

        return self.CheckFeature("Profile.Platform.OrderDigestion.Available");
    }

    public static string GetBaseUrl(this IAccountInfoProvider self)
    {
        var url = self.BaseUrl;
        // Empty or whitespace-only base URLs fall back to the localized default.
        return !string.IsNullOrWhiteSpace(url) ? url : Strings.MyObvenoBaseUrl;
    }

    public static bool IsDefaultGroup(this IAccountInfoProvider self)
    {
        return self.IsInGroup("EnhanceOrders", "Test");
    }

    public static Uri BuildUri(this IAccountInfoProvider self, int orderId)
    {
        return new Uri(new Uri(self.GetBaseUrl()), "/download/count/")
            .AddParameter("apikey", self.ApiKey)
            .AddParameter("orderId", $"{orderId}")
            .AddParameter("language", System.Globalization.CultureInfo.CurrentUICulture.Name);
    }

    /// <summary>
    /// Unlike the int overload, this one adds no language parameter.
    /// </summary>
    public static Uri BuildUri(this IAccountInfoProvider self, int? orderId)
    {
        var uri = new Uri(new Uri(self.GetBaseUrl()), "/download/count/")
            .AddParameter("apikey", self.ApiKey);

        // A null orderId leaves the parameter out entirely rather than sending an empty value.
        if (orderId != null)
            uri = uri.AddParameter("orderId", $"{orderId}");

        return uri;
    }
}
