/*
 * Base for indicator settings that keeps panel index, visibility, height and the legend flag,
 * raises OnChange through CreateEvent, and copies itself through serialization.
 */
using Utils.Common.Serialization;

namespace SyveFen.Indicators.IndicatorsParameters;

public class IndicatorSettings : BaseIndicatorSettings
{
		public int PanelN = 0;

		private bool _visible = true;

		public bool Visible
		{
				get => _visible;
				set => _visible = value;
		}

		public int Height = 60;

		public event Action OnChange;

		public void CreateEvent()
		{
				OnChange?.Invoke();
		}

		public IndicatorSettings Clone()
		{
				// Using the runtime type for both steps returns an instance of the derived class.
				var type = GetType();
				return this.Serialize(type, true).Deserialize<IndicatorSettings>(type, true);
		}

		public bool _showLegend = true;
}
