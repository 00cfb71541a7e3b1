/*
 * Maps a named expiration group whose Expirations list is linked through each entry's
 * ExpirationGroupId. The list starts empty rather than null, so it can be enumerated before
 * anything is loaded into it.
 */
using System.Collections.Generic;
using LinqToDB.Mapping;
using Utils.Common.Database;

namespace BRARIVIA.Core.Models;

[Table("InstrumentExpirationGroup")]
public class InstrumentExpirationGroup : IDatabaseEntity
{
    [PrimaryKey]
    [Column(DataType = LinqToDB.DataType.Int32)]
    public long Id { get; set; }

    [Column]
    public string Name { get; set; }
    
    [Association(ThisKey = nameof(Id), OtherKey = nameof(InstrumentExpiration.ExpirationGroupId))]
    public List<InstrumentExpiration> Expirations { get; set; } = new List<InstrumentExpiration>();

    public override string ToString()
    {
        return Name;
    }
}
