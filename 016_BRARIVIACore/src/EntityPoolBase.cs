using BRARIVIA.Core.Models;

internal sealed class EntityPoolBase : DepthStorageBase<IEntity>
{
    /// <summary>
    /// Fixed capacity of 100000 entities for this pool.
    /// </summary>
    protected override int GetCapacity()
    {
        return 100000;
    }
}
