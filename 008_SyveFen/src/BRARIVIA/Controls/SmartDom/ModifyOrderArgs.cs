using System;
using System.Collections.Generic;
using OBVENO.DataFeedsCore;

namespace BRARIVIA.Controls.SmartDom
{
	/// <summary>
	/// Arguments for moving orders to a new price.
	/// </summary>
	public class ModifyOrderArgs : EventArgs
    {
        #region Fields

        /// <summary>
        /// Both members are plain settable values with no validation; a null list or any price is
        /// accepted.
        /// </summary>
        private IList<Order> _orders;
        private decimal _price;
        #endregion Fields

        #region Properties

        /// <summary>
        /// Orders.
        /// </summary>
        public IList<Order> Orders
        {
            get => _orders;
            set => _orders = value;
        }

        /// <summary>
        /// Price.
        /// </summary>
        public decimal Price
        {
            get => _price;
            set => _price = value;
        }

        #endregion Properties
    }
}
