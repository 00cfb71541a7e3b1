namespace SyveFen.Indicators
{
    public partial class Indicator
    {
        /// <summary>
        /// The indicators' string hider: only its called signature, giving back the text's number.
        /// </summary>
        protected static string L(string id) => id;
    }
}
