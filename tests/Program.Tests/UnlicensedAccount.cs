/*
 * Implements IAccountInfoProvider with empty answers, so tests can run code that asks about the
 * account without any server. It gives the default account type and no expiry, roles, hypotheses,
 * key or URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRARIVIA.Core.Server;

namespace Program.Tests
{
    // An account as the platform's server stand-in leaves it: signed in, no feature granted.
    internal sealed class UnlicensedAccount : IAccountInfoProvider
    {
        public AccountTypes AccountType => default;
        public DateTime? ExpiryDate => null;
        public IEnumerable<AccountRole> Roles => Enumerable.Empty<AccountRole>();
        public TimeSpan StoragePeriod => TimeSpan.Zero;
        public string ApiKey => null;
        public string BaseUrl => null;
        /// <summary>
        /// Every feature check returns false, so any feature-gated path stays switched off.
        /// </summary>
        public bool CheckFeature(string key) => false;
        public IEnumerable<AccountHypothesis> Hypotheses => Enumerable.Empty<AccountHypothesis>();
        public AccountHypothesis TryGetHypothesis(string name) => null;
    }
}
