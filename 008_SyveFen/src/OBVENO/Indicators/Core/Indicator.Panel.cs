using System.ComponentModel;

namespace OBVENO.Indicators
{
    /// <summary>
    /// What the chart's indicator panel asks of its indicators: shown or not, their name, whether
    /// they take the mouse, and the panel-side changes it redraws on.
    /// </summary>
    public abstract partial class Indicator
    {
        private bool _visible = true;
        private string _name;

        /// <summary>
        /// A change the indicator's panel shows (its visibility).
        /// </summary>
        public event PropertyChangedEventHandler PanelPropertyChanged;

        public bool Visible
        {
            get => _visible;
            set
            {
                if (_visible == value)
                    return;
                _visible = value;
                PanelPropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Visible)));
            }
        }

        /// <summary>
        /// Only a shown indicator takes mouse and key input.
        /// </summary>
        public bool AllowedInteraction => Visible;

        /// <summary>
        /// The indicator's panel stands beside the chart (its values run vertically).
        /// </summary>
        public bool IsVerticalIndicator { get; protected set; }

        public string Name
        {
            get => _name ?? GetType().Name;
            set => _name = value;
        }

        /// <summary>
        /// All bars are computed again from the data provider.
        /// </summary>
        public void RefreshData() => RecalculateValues();

        /// <summary>
        /// The chart's colour scheme applies to the indicator.
        /// </summary>
        public void ApplyDefaultColors() => OnApplyDefaultColors();
    }
}
