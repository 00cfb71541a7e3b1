/*
 * Decides which agreement, if any, must still be taken for stop or OCO orders on a connector. Each
 * Get method returns null when the connector handles that order type on the server, or when an
 * agreement for the same connector type is already in the collection. Otherwise it returns a new
 * agreement keyed by the connector type.
 */
using System;
using BRARIVIA.Core;
using BRARIVIA.Platform.Settings.Agreements;

internal static class OrderAgreementExtensions
{
    public static ValueKey GetStopOrdersAgreement(this IItemCollectionHandler agreements, IConnectorSettings settings)
    {
        if (agreements == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805346223));
        }
        if (settings == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805346234));
        }
        // A connector with server-side stop orders needs no agreement. HasFeature also returns
        // true for connectors without trading, so those yield null too.
        if (HasFeature(settings, ConnectorFeatures.ServerStopOrders))
        {
            return null;
        }

        StopOrdersAgreement agreement = new StopOrdersAgreement { ConnectorType = settings.Type };
        // A freshly built instance is looked up, so whether this matches depends on how the
        // collection compares agreements.
        if (agreements.Contains(agreement))
        {
            return null;
        }
        return agreement;
    }

    public static ValueKey GetOcoOrdersAgreement(this IItemCollectionHandler agreements, IConnectorSettings settings)
    {
        if (agreements == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805346177));
        }
        if (settings == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805346188));
        }
        if (HasFeature(settings, ConnectorFeatures.ServerOcoOrders))
        {
            return null;
        }

        OcoOrdersAgreement agreement = new OcoOrdersAgreement { ConnectorType = settings.Type };
        if (agreements.Contains(agreement))
        {
            return null;
        }
        return agreement;
    }

    public static bool HasFeature(this IConnectorSettings settings, ConnectorFeatures feature)
    {
        if (settings == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805346203));
        }
        // Connectors lacking the Trading flag report every feature as present, so callers skip
        // agreements for them. For example, Features = Trading | ServerStopOrders gives true for
        // ServerStopOrders and false for ServerOcoOrders.
        if ((settings.Features & ConnectorFeatures.Trading) != ConnectorFeatures.Trading)
        {
            return true;
        }
        // When a combined flag is passed, every one of its bits must be set.
        return (settings.Features & feature) == feature;
    }
}
