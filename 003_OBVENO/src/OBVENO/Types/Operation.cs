/*
 * Kind of change an update applies: modify, remove or insert an entry.
 */
namespace OBVENO.Types
{
    public enum Operation
    {
        Update,
        Remove,
        Insert
    }
}
