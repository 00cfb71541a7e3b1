/*
 * Holds the editable settings of a depth-of-market indicator, which include bar size and
 * direction, bid and ask row colors, text color, best bid and ask highlights, cumulative values,
 * scale and price-level height. Each property carries a Display attribute whose Name is a resource
 * key in Strings and whose GroupName puts it under HistogramSize, Colors, Scale or Other. Colors
 * are stored as System.Drawing.Color and shown to the editor as System.Windows.Media.Color,
 * converted with To() in both directions. Every setter stores its value and then signals the
 * change, through either CreateEvent or invoke_event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Windows;
using SyveFen.Chartingg;
using OBVENO.Indicators.Filters;
using Newtonsoft.Json;
using BRARIVIA.Attributes;
using BRARIVIA.Attributes.Editors;
using BRARIVIA.Localization;
using BRARIVIA.Rendering.Settings;
using SyveFen.Indicators.other;
using Utils.Common.Localization;

namespace SyveFen.Indicators.IndicatorsParameters
{
    /// <summary>
    /// The settings object describes itself through ToString as "DOMHistogram", whatever its values
    /// are.
    /// </summary>
    [HelpLink("https://help.example/knowledge-bases/2/articles/352-depth-of-market")]
    public class DOMSettings : IndicatorSettings
    {
        /// <summary>
        /// Backing delegate of onChanging, which is null while nothing is subscribed; only the
        /// buycolor, textcolor and buybg setters raise it, through invoke_event.
        /// </summary>
        private EventHandler onDataChanged;
        private bool isScalee;
        /// <summary>
        /// Starts at 0, and its setter never lets it go below 0.
        /// </summary>
        private int _customPriceLevelsHeight;
        private bool isAutoSize = true;
        private int proportion = 100;
        private bool isRtL = true;
        private int width = 100;
        /// <summary>
        /// These public fields are the storage behind the buycolor, sellcolor, buybg, sellbg and
        /// textcolor properties, so assigning a field directly changes the color without any
        /// notification.
        /// </summary>
        public Color BuyColor = Color.Green;
        public Color SellColor = Color.Red;
        public Color BuyBG = Color.Transparent;
        public Color SellBg = Color.Transparent;
        public Color TextColor = Color.White;
        private Color _bestBidBackGroundColor = Color.Transparent;
        private Color _bestAskBackGroundColor = Color.Transparent;
        private bool _showCumulativeValues = true;
        /// <summary>
        /// Starts at 20, and the CustomScale setter keeps it at zero or above.
        /// </summary>
        private int _scale = 20;

        public DOMSettings()
        {
            // Clears the inherited flag so that this indicator is marked as not supported on
            // spread charts.
            IsSupportedSpreadCharts = false;
        }

        /// <summary>
        /// Returns a new Panel on every call, and nothing about it is configured here.
        /// </summary>
        public override Panel GetPanel(IChartCore chartBox)
        {
            return new Panel();
        }

        /// <summary>
        /// Defaults to true.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = "UseAutoSize", GroupName = "HistogramSize")]
        public bool AutoProportion
        {
            get { return isAutoSize; }
            set
            {
                isAutoSize = value;
                CreateEvent();
            }
        }

        /// <summary>
        /// Proportion and Width take any int unchanged and both start at 100.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = (("ProportionVolume")), GroupName = "HistogramSize")]
        public int Proportion
        {
            get { return proportion; }
            set
            {
                proportion = value;
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Width), GroupName = "HistogramSize")]
        public int Width
        {
            get { return width; }
            set
            {
                width = value;
                CreateEvent();
            }
        }

        /// <summary>
        /// Defaults to true.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(RightToLeft), GroupName = "HistogramSize")]
        public bool RightToLeft
        {
            get { return isRtL; }
            set
            {
                isRtL = value;
                CreateEvent();
            }
        }

        public event EventHandler onChanging
        {
            // Adds a handler without a lock: the loop combines the handler with the delegate it
            // last read, and CompareExchange installs the result only if the field still holds
            // that delegate. If another thread replaced it in between, the newer value returned
            // becomes the base for the next try.
            add
            {
                var current = onDataChanged;
                EventHandler original;
                do
                {
                    original = current;
                    EventHandler updated = (EventHandler)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref onDataChanged, updated, original);
                }
                while ((object)current != original);
            }
            // Uses the same retry loop as add, with Delegate.Remove, so removing a handler that
            // was never added leaves the list as it was.
            remove
            {
                var current = onDataChanged;
                EventHandler original;
                do
                {
                    original = current;
                    EventHandler updated = (EventHandler)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref onDataChanged, updated, original);
                }
                while ((object)current != original);
            }
        }

        /// <summary>
        /// Calls the subscribed handlers with this object as sender and a new empty EventArgs, and
        /// does nothing when no handler is attached.
        /// </summary>
        private void invoke_event()
        {
            if (onDataChanged != null)
            {
                onDataChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// The getter converts the stored System.Drawing color to a WPF color with To(), and the
        /// setter converts the WPF value back before storing it; the other color properties below
        /// follow the same pattern.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = "BidRows", GroupName = "Colors")]
        public System.Windows.Media.Color buycolor
        {
            get { return BuyColor.To(); }
            set
            {
                BuyColor = value.To();
                invoke_event();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(TextColor), GroupName = "Colors")]
        public System.Windows.Media.Color textcolor
        {
            get { return TextColor.To(); }
            set
            {
                TextColor = value.To(); invoke_event();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "AskRows", GroupName = "Colors")]
        public System.Windows.Media.Color sellcolor
        {
            get { return SellColor.To(); }
            set
            {
                SellColor = value.To();
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "BidsBackGround", GroupName = "Colors")]
        public System.Windows.Media.Color buybg
        {
            get { return BuyBG.To(); }
            set { BuyBG = value.To();invoke_event(); }
        }

        [Display(ResourceType = typeof(Strings), Name = "AsksBackGround", GroupName = "Colors")]
        public System.Windows.Media.Color sellbg
        {
            get { return SellBg.To(); }
            set
            {
                SellBg = value.To(); CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(BestBidBackGround), GroupName = "Colors")]
        public System.Windows.Media.Color BestBidBackGround
        {
            get { return _bestBidBackGroundColor.To(); }
            set
            {
                _bestBidBackGroundColor = value.To(); CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(BestAskBackGround), GroupName = "Colors")]
        public System.Windows.Media.Color BestAskBackGround
        {
            get { return _bestAskBackGroundColor.To(); }
            set
            {
                _bestAskBackGroundColor = value.To(); CreateEvent();
            }
        }

        /// <summary>
        /// Defaults to true.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(ShowCumulativeValues), GroupName = "Other")]
        public bool ShowCumulativeValues
        {
            get { return _showCumulativeValues; }
            set { _showCumulativeValues = value;CreateEvent(); }
        }

        /// <summary>
        /// Starts false, because isScalee has no initializer.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(UseScale), GroupName = "Scale")]
        public bool UseScale
        {
            get { return isScalee; }
            set {
                isScalee = value;
                CreateEvent();
            }
        }
        [Display(ResourceType = typeof(Strings), Name = nameof(CustomScale), GroupName = "Scale")]
        public int CustomScale
        {
            get { return _scale; }

            // Negative input is clamped to zero, so setting -5 stores 0 and setting 30 stores 30;
            // CreateEvent runs in both cases.
            set
            {
                _scale = Math.Max(0, value);
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(CustomPriceLevelsHeight), GroupName = "Other")]
        public int CustomPriceLevelsHeight
        {
            get { return _customPriceLevelsHeight; }
            // Uses the same clamp as CustomScale, so -3 becomes 0.
            set
            {
                _customPriceLevelsHeight = Math.Max(0, value);
                CreateEvent();
            }
        }

        public override string ToString()
        {
            return "DOMHistogram";
        }
    }
}
