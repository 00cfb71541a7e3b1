namespace BRARIVIA.Core.Server
{
    /// <summary>
    /// AccountHypothesis class
    /// </summary>
    public class AccountHypothesis
    {
        private string name;
        private string group;

        /// <summary>
        /// Gets or sets name
        /// </summary>
        public string Name
        {
            get => name;
            set => name = value;
        }

        /// <summary>
        /// Gets or sets group.
        /// </summary>
        public string Group
        {
            get => group;
            set => group = value;
        }

        /// <inheritdoc/>
        public override string ToString() => Name + "/" + Group;
    }
}
