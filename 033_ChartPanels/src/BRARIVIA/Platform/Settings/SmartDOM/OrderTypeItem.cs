/*
 * Pairs an order type and an order direction with a display title.
 */
using OBVENO.DataFeedsCore;
using JetBrains.Annotations;
using BRARIVIA.Attributes;
using BRARIVIA.Attributes.Editors;

namespace BRARIVIA.Platform.Settings.SmartDOM
{
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public class OrderTypeItem
    {
        #region Propeties

        public OrderTypes OrderType { get; set; }
        public OrderDirections Direction { get; set; }
        public string Title { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns Title unchanged, so anything that formats the item as text shows its title, or
        /// null when no title was set.
        /// </summary>
        public override string ToString()
        {
            return Title;
        }

        #endregion
    }
}
