namespace BRARIVIA.Core.Storage;

using Models;

/// <summary>
/// Per-date storage of one kind of entity for one contract.
/// </summary>
public interface IEntityStorage<T> : IStorage<T>
    where T : IEntity
{
}
