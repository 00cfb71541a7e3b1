namespace BRARIVIA.Core.Storage.MetaData;

/// <summary>
/// A contract's traded volume, one value per day.
/// </summary>
public interface IDailyVolumeStorage : IMetaDataStorage<decimal>
{
}
