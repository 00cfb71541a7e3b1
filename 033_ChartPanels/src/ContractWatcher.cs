/// <summary>
/// The platform's catalogue of strategy types, loaded from the strategy libraries and the custom
/// strategies folder.
/// </summary>
internal interface ContractWatcher : IAsyncItemSource<StrategyDescriptor>
{
}
