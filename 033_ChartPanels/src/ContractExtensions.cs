/*
 * Extension helpers that build an instrument key from a contract, fill in a default currency
 * description when none is named, and convert an amount between a security's base and quote
 * currencies through a data feed connector.
 */
using System;
using OBVENO.DataFeedsCore;
using Utils.Common.Logging;
using BRARIVIA.Core.Models;
using BRARIVIA.Localization;
using ChartPanels;
using Money = ChartPanels.Money;

internal static class ContractExtensions
{
    public static CurrencyPair ToInstrumentKey(this Contract contract, CurrencyInfo currency)
    {
        // A null contract gives an empty code instead of null.
        var code = contract?.Instrument.Code;
        if (code == null)
            code = string.Empty;

        return new CurrencyPair(code, currency?.Currency);
    }

    public static string GetInstrumentCode(this Contract contract)
    {
        return contract?.Instrument.Code;
    }

    public static CurrencyInfo WithDefaultCurrency(this CurrencyInfo currency, Contract contract, bool useDefaultName)
    {
        var name = currency?.Currency;
        if (name == null || string.IsNullOrWhiteSpace(name))
        {
            // The fallback values depend on the contract: a crypto contract gets precision 3 and a
            // step of 0.001, any other gets precision 0 and a step of 1. Values the incoming
            // currency already has take priority. For example, a null currency on a non-crypto
            // contract with useDefaultName becomes "DefaultCurrency", base, precision 0, min move
            // 1.
            var isCrypto = contract != null && contract.IsCrypto();
            var result = new CurrencyInfo(useDefaultName ? (isCrypto ? "DefaultCryptoCurrency" : "DefaultCurrency") : string.Empty)
            {
                IsBase = currency?.IsBase ?? true,
                Precision = currency?.Precision ?? (isCrypto ? 3 : 0)
            };
            result.SetMinMove(currency?.GetMinMove() ?? (isCrypto ? 0.001m : 1m));
            result.Step = currency?.Step ?? (isCrypto ? 0.001m : 1m);
            currency = result;
        }

        return currency;
    }

    public static bool TryConvertCurrency(this IDataFeedConnector connector, Security security, Money value, out Money result)
    {
        try
        {
            var source = value.Currency;
            var from = source?.Currency;
            var isBase = source == null || source.IsBase;

            // A non-base amount converts to the base currency, with precision taken from the lot
            // size. A base amount, or one with no currency, converts to the quote currency.
            var target = !isBase
                ? new CurrencyInfo(security.BaseCurrency ?? string.Empty) { Precision = security.LotSize.GetDecimalDigits() }
                : new CurrencyInfo(security.QuoteCurrency ?? string.Empty) { Precision = security.QuoteCurrencyPrecision?.GetDecimalDigits() ?? 0 };
            var converVal = connector.ConvertCurrency(security, from ?? string.Empty, target.Currency, value.Value, null);

            result = new Money(target, converVal);

            return true;
        }
        catch (Exception e)
        {
            // Any failure is logged and reported as false with a default result, so callers must
            // check the return value.
            connector.LogError(Strings.FailedConvertCurrencyToText, e, true);
            result = default;
            return false;
        }
    }
}
