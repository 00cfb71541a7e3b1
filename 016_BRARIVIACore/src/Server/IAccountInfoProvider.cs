/*
 * Read-only account facts: type, optional expiry date, roles, storage period, API key, base URL,
 * feature flags checked by key, and named hypotheses.
 */
namespace BRARIVIA.Core.Server;

using System;
using System.Collections.Generic;

public interface IAccountInfoProvider
{
    AccountTypes AccountType { get; }

    DateTime? ExpiryDate { get; }

    IEnumerable<AccountRole> Roles { get; }

    TimeSpan StoragePeriod { get; }

    string ApiKey { get; }

    string BaseUrl { get; }

    bool CheckFeature(string key);

    IEnumerable<AccountHypothesis> Hypotheses { get; }

    AccountHypothesis TryGetHypothesis(string name);
}
