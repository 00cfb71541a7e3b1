/*
 * Event arguments that carry one order request's direction, type, price, security and volume.
 */
using OBVENO.DataFeedsCore;
using System;

namespace BRARIVIA.Controls.SmartDom
{
    public class OpenOrderArgs : EventArgs
    {
        public OrderDirections Direction { get; set; }

        public OrderTypes OrderType { get; set; }

        public decimal Price { get; set; }

        public Security Security { get; set; }

        /// <summary>
        /// Nullable, so a request can leave the volume unset.
        /// </summary>
        public decimal? Volume { get; set; }
    }
}
