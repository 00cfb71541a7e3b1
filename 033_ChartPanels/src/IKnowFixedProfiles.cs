/// <summary>
/// Marks a chart's online data provider that serves fixed profiles (the contract's, a month's,
/// a week's or a day's volume profile) beside its live data.
/// </summary>
internal interface IKnowFixedProfiles
{
}
