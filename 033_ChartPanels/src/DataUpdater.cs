/// <summary>
/// The platform's catalogue of indicator types, loaded from the indicator libraries and the custom
/// indicators folder.
/// </summary>
internal interface DataUpdater : IAsyncItemSource<IndicatorDescriptor>
{
}
