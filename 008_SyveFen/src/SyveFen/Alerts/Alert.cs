    /*
     * Holds one alert as public fields: its time, layout, sound path, instrument, message and WPF
     * colours. Text fields start empty, colours default to a black background with gray text, and
     * the constructor sets only the layout.
     */
    using System;

    using Color = System.Windows.Media.Color;
    using Colors = System.Windows.Media.Colors;

    namespace SyveFen.Alerts
    {
        public class Alert
        {
            public DateTime Time;
            public string Layout = string.Empty;
            public string SoundPath = "";
            public string Instrument = string.Empty;
            public string Message = string.Empty;
            public Color BackGround = Colors.Black;
            public Color ForeGround = Colors.Gray;

            public Alert(string layout)
            {
                Layout = layout;
            }
        }
    }
