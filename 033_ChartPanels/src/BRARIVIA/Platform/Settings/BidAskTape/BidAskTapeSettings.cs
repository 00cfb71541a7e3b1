/*
 * Plain settings object for a tape view. It records the contract and connector the view follows,
 * its background, buy, sell and between colours, its font size, the parent chart it is linked to,
 * a grid layout string and a freeze flag. The constructor fills in display defaults.
 */
using System;
using BRARIVIA.Core.Models;
using BRARIVIA.Platform.Settings.Charting;
using CustomControls;
using _21.CustomControls;
using System.Windows.Media;

namespace BRARIVIA.Platform.Settings.BidAskTape
{
    public class BidAskTapeSettings : IContractSettings, ILinkedChartTapeSettings
    {
        /// <summary>
        /// Buy and between colours start out identical, sell starts as a separate red, and the font
        /// size starts at 13.
        /// </summary>
        public BidAskTapeSettings()
        {
            Background = Color.FromRgb(21,27,38);
            BuyColor = Color.FromRgb(8,153,129);
            SellColor = Color.FromRgb(242,56,90);
            BetweenColor = Color.FromRgb(8,153,129);
            FontSize = 13;
        }
        
        public long? ContractId { get; set; }
        public ContractIdentifier? ContractIdentifier { get; set; }
        public Guid? ConnectorId { get; set; }
        public string ConnectorName { get; set; }
        public Color Background { get; set; }
        public Color BuyColor { get; set; }
        public Color SellColor { get; set; }
        public Color BetweenColor { get; set; }
        public double FontSize { get; set; }
        public string ParentChartId { get; set; }
        public string GridLayout { get; set; }
        public bool IsFreeze { get; set; }
    }
}
