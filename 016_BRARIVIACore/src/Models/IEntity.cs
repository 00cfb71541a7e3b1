/*
 * Base for models; each reports its kind as an EntityTypes value.
 */
namespace BRARIVIA.Core.Models;

using Utils.Common;

public interface IEntity
{
    EntityTypes EntityType { get; }
}
