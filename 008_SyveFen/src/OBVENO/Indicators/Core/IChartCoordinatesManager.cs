namespace OBVENO.Indicators
{
    /// <summary>
    /// What an indicator may change of the chart's price scale.
    /// </summary>
    public interface IChartCoordinatesManager
    {
        void ScrollPrice(int ticksCount);

        void ChangeRowsHeight(decimal newHeight);

        void MoveChartUpAndDown(int offset);

        void EnableAutoScale();
    }
}
