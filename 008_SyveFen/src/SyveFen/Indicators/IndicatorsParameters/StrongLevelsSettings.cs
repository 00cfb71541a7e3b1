/*
 * Keeps the display options of a strong-levels indicator: fixed or variable sizing, object size,
 * visual shape, colour and an integer filter. Every property writes its private field and then
 * calls the inherited CreateEvent. The colour is stored as System.Drawing.Color but exposed
 * through To() as a System.Windows.Media.Color. No setter clamps its input, so negative Size or
 * Filter values are kept.
 */
using Color = System.Windows.Media.Color;
using BRARIVIA.Localization;
using System.ComponentModel.DataAnnotations;
using SyveFen.Chartingg;
using OBVENO.Indicators;

namespace SyveFen.Indicators.IndicatorsParameters
{
    public class StrongLevelsSettings : IndicatorSettings
    {
        public StrongLevelsSettings()
        {

        }



        [Display(ResourceType = typeof(Strings), Name = "FixedSizes", GroupName = "Visualization")]
        public bool FixedSizes
        {
            get => _fixedSizes;
            set
            {
                _fixedSizes = value;
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "Size", GroupName = "Visualization")]
        public int Size
        {
            get => _size;
            set
            {
                _size = value;
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "VisualMode", GroupName = "Visualization")]
        public ObjectType VisualType
        {
            get => _visualType;
            set
            {
                _visualType = value;
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "Color", GroupName = "Visualization")]
        public System.Windows.Media.Color Colorr
        {
            // Each read converts the stored colour, which defaults to Magenta, into the WPF colour
            // type.
            get => _color.To();
            set
            {
                _color = value.To();
                CreateEvent();
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "Filter", GroupName = "Visualization")]
        public int Filter
        {
            get => _filter;
            set
            {
                _filter = value;
                CreateEvent();
            }
        }



        /// <summary>
        /// _filter has no initializer, so it is 0 until the Filter setter runs.
        /// </summary>
        private int _filter;
        private bool _fixedSizes = false;
        /// <summary>
        /// The defaults are a Circle shape, a Magenta colour, size 5 and FixedSizes off.
        /// </summary>
        private ObjectType _visualType = ObjectType.Circle;
        private System.Drawing.Color _color = System.Drawing.Color.Magenta;
        private int _size = 5;




        public override string ToString()
        {
            return "Business Time And Sales Settings";
        }
    }
}
