namespace BRARIVIA.Bitget.EnumMessages;

/// <summary>
/// The side a position is held on, as the exchange gives it in "holdSide".
/// </summary>
public static class HoldSide
{
    public const string Long = "long";

    public const string Short = "short";
}
