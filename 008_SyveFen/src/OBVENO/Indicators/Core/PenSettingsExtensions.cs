using System.Drawing.Drawing2D;
using BRARIVIA.Rendering.Settings;

namespace OBVENO.Indicators
{
    public static class PenSettingsExtensions
    {
        extension(PenSettings pen)
        {
            /// <summary>
            /// The pen's dash as the indicators' line style.
            /// </summary>
            public LineDashStyle LineDashStyle => pen.DashStyle == DashStyle.Dash ? LineDashStyle.Dash : LineDashStyle.Solid;
        }
    }
}
