namespace BRARIVIA.Core.Models;

/// <summary>
/// A row of the client database, keyed by an identity that the database assigns on insert.
/// </summary>
public interface IDatabaseEntity
{
    long Id { get; set; }
}
