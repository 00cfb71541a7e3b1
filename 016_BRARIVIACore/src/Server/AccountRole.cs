using System;

namespace BRARIVIA.Core.Server
{
    /// <summary>
    /// AccountRole class
    /// </summary>
    public class AccountRole
    {
        private string    name;
        private DateTime expiration;

        /// <summary>
        /// Gets or sets name.
        /// </summary>
        public string Name
        {
            get => name;
            set => name = value;
        }

        /// <summary>
        /// Gets or sets expiration.
        /// </summary>
        public DateTime Expiration
        {
            get => expiration;
            set => expiration = value;
        }
    }
}
