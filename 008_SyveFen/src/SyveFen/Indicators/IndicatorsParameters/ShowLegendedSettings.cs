/*
 * Adds a ShowLegend flag in a "Legend" group that calls CreateEvent when set, and any settings
 * class derived from it inherits this flag.
 */
using System.ComponentModel.DataAnnotations;

using Utils.Common.Localization;

using OBVENO.Indicators;

using BRARIVIA.Attributes.Editors;
using BRARIVIA.Localization;
using System.Resources;
using System.ComponentModel.DataAnnotations;

namespace SyveFen.Indicators.IndicatorsParameters
{
    public partial class ShowLegendedSettings : IndicatorSettings
    {
        [Display(ResourceType = typeof(Strings), Name = "ShowLegend", GroupName = "Legend")]
        public bool ShowLegend
        {
            get => _showLegend;
            set
            {
                // The flag is stored first, so code responding to CreateEvent already sees the new
                // value.
                _showLegend = value;
                CreateEvent();
            }
        }
    }
}
