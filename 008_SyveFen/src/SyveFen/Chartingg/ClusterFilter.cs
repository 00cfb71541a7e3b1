/*
 * Holds one cluster-highlight rule: a threshold type and value plus background and text colors,
 * shown in the settings editor and tested against each price level. The Type, Filter, Background
 * and Foreground setters call OnChangeProperty only when the stored value really changes. Check
 * compares a PriceInfo with the rule and, on a match, copies the rule's colors into the public
 * Ejection fields and sets the EjectBid/EjectAsk flags for the caller to read afterwards.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Windows.Media;
using OBVENO.Indicators;
using OBVENO.Types;
using BRARIVIA.Attributes.Editors;
using BRARIVIA.Localization;

// ReSharper disable once CheckNamespace


namespace SyveFen.Chartingg
{
    public class ClusterFilter : Settings
    {
        /// <summary>
        /// Defaults to Black and is overwritten only when Check matches a Bid, Ask or any other
        /// rule type.
        /// </summary>
        public System.Drawing.Color EjectionAsk = System.Drawing.Color.Black;

        public System.Drawing.Color EjectionBid = System.Drawing.Color.Black;

        /// <summary>
        /// Stored System.Drawing colors that back the WPF-typed Background and Foreground
        /// properties below.
        /// </summary>
        public System.Drawing.Color BackgroundCl = System.Drawing.Color.Black;

        public System.Drawing.Color ForegroundCl = System.Drawing.Color.Black;

        private EjectoinClusterType _type;

        private decimal _value;

        /// <summary>
        /// Check sets these flags to true but this class never clears them, so a flag from an
        /// earlier match stays set until the caller resets it.
        /// </summary>
        public bool EjectBid;

        public bool EjectAsk;

        public System.Drawing.Color EjectionBackground;

        public System.Drawing.Color EjectionForeground;

        public ClusterFilter()
        {
        }

        [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(BRARIVIA.Localization.Strings.FilterType))]
        public EjectoinClusterType Type
        {
            get => _type;
            set
            {
                // Returning early on an equal value means no change notification is raised for a
                // no-op assignment.
                if (_type == value)
                    return;
				
                _type = value;

                OnChangeProperty(nameof(Type));
            }
        }
		
        [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(BRARIVIA.Localization.Strings.Value))]
        [PostValueMode(SelectAllOnMode = SelectAllOnModes.GotFocus)]
        public decimal Filter
        {
            get => _value;
            set
            {
                // Same guard as Type: assigning the current threshold raises no OnChangeProperty.
                if (_value == value)
                    return;
				
                _value = value;

                OnChangeProperty(nameof(Filter));
            }
        }
		
        [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(BRARIVIA.Localization.Strings.BackGround))]
        public System.Windows.Media.Color Background
        {
            // Each read converts the stored Drawing color to a WPF color through To().
            get => BackgroundCl.To();
            set
            {
                // The incoming WPF color is converted to a Drawing color before the comparison, so
                // equality is tested in Drawing form.
                var c = value.To();
                if (c == BackgroundCl)
                    return;

                BackgroundCl = c;
                OnChangeProperty(nameof(Background));
            }
        }

        [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(BRARIVIA.Localization.Strings.TextColor))]
        public System.Windows.Media.Color Foreground
        {
            get => ForegroundCl.To();
            set
            {
                var c = value.To();
                if (c == ForegroundCl)
                    return;

                ForegroundCl = c;
                OnChangeProperty(nameof(Foreground));
            }
        }

        public bool Check(OBVENO.Types.PriceInfo pInf,decimal maxVolume, decimal maxTrades)
        {
            // A zero Filter disables the rule entirely. Relative types compare Vol or Ticks
            // against a percentage of their maximum; e.g. Filter 25 with maxVolume 400
            // matches when Vol >= 100.
            if (Filter != 0 &&
                (Type == EjectoinClusterType.RelativeTrades && pInf.Ticks >= Filter * maxTrades / 100 ||
                 Type == EjectoinClusterType.RelativeVolume && pInf.Vol >= Filter * maxVolume / 100 ||
                 Type == EjectoinClusterType.Volume && pInf.Vol >= Filter ||
                 Type == EjectoinClusterType.Ask && pInf.Ask >= Filter ||
                 Type == EjectoinClusterType.Bid && pInf.Bid >= Filter ||
                 Type == EjectoinClusterType.Trades && pInf.Ticks >= Filter))
            {
                // Bid and Ask rules mark only their own side; e.g. a Bid rule with Filter 50 and
                // Bid 60 sets EjectBid and EjectionBid but leaves EjectAsk and EjectionAsk
                // unchanged.
                switch (Type)
                {
                    case EjectoinClusterType.Bid:
                        EjectionBid = BackgroundCl;
                        EjectBid = true;
                        break;
                    case EjectoinClusterType.Ask:
                    {
                        EjectAsk = true;
                        EjectionAsk = BackgroundCl;
                        break;
                    }
                    // Volume, Trades, RelativeVolume and RelativeTrades matches mark both sides
                    // with the rule's background color.
                    default:
                        EjectBid = EjectAsk = true;
                        EjectionBid = EjectionAsk = BackgroundCl;
                        break;
                }

                // Background and text colors are recorded for every matching type, whichever side
                // was marked.
                EjectionBackground = BackgroundCl;
                EjectionForeground = ForegroundCl;
                return true;
                    
            }
			
            // When nothing matches, every Ejection field keeps its previous value.
            return false;
        }
    }
}
