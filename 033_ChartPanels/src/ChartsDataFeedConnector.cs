namespace OBVENO.ChartLib3.ObjObvenoBars
{
    /// <summary>
    /// The chart library's data-feed connector. No part holds the library; the platform uses only
    /// this type's name, to pick that connector out of the attached ones (DataFeedConnectorFilter).
    /// </summary>
    internal abstract class ChartsDataFeedConnector
    {
    }
}
