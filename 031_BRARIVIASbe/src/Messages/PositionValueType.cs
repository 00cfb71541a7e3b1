namespace BRARIVIA.Sbe.Messages
{
    /// <summary>
    /// Kinds of position value, coded as bytes 0 to 4, with 255 as null.
    /// </summary>
    public enum PositionValueType : byte
    {
        Volume = 0,
        OpenVolume = 1,
        AvgPrice = 2,
        OpenedPnl = 3,
        ClosedPnl = 4,
        NULL_VALUE = 255
    }
}
