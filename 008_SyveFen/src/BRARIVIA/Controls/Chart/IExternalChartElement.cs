/*
 * Declares a chart element fixed by two times, two prices and two bar positions, with a completion
 * percentage and a proportion flag, drawn through Render onto a RenderContext.
 */
using System;
using OBVENO.Types;
using BRARIVIA.Rendering.Context;

namespace BRARIVIA.Controls.Chart
{
    public interface IExternalChartElement
    {
        DateTime _firstTime { get; set; }
        DateTime _secondTime { get; set; }
        int SecondPos { get; set; }
        bool UseAdditionalProportion { get; set; }
        double FirstPrice { get; set; }
        double SecondPrice { get; set; }
        int FirstPos { get; set; }
        decimal PercentComplete { get; set; }

        void Render(RenderContext g);
    }
}
