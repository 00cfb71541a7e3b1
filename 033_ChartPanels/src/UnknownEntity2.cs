using BRARIVIA.Core.Models;

/// <summary>
/// Reports entity type -1, a value that lies outside the named enum members.
/// </summary>
internal sealed class UnknownEntity2 : IEntity
{
	/// <summary>
	///     Тип сущности
	/// </summary>
	public EntityTypes EntityType => (EntityTypes)(-1);
}
