/*
 * Maps one day-and-month expiration entry that belongs to an expiration group. The group key
 * getter prefers the loaded group's Id, and setting the group writes its Id, or 0 when it is
 * cleared.
 */
using LinqToDB.Mapping;
using Utils.Common.Database;

namespace BRARIVIA.Core.Models;

[Table("InstrumentExpiration")]
public class InstrumentExpiration : IDatabaseEntity
{
    private long _expirationGroupId;
    private InstrumentExpirationGroup _expirationGroup;

    [PrimaryKey]
    [Column(DataType = LinqToDB.DataType.Int32)]
    public long Id { get; set; }

    [Column]
    public long ExpirationGroupId
    {
        get => ExpirationGroup?.Id ?? _expirationGroupId;
        set => _expirationGroupId = value;
    }

    [Association(ThisKey = nameof(ExpirationGroupId), OtherKey = nameof(InstrumentExpirationGroup.Id))]
    public InstrumentExpirationGroup ExpirationGroup
    {
        get => _expirationGroup;
        set 
        {
            _expirationGroup = value;
            ExpirationGroupId = value?.Id ?? 0;
        }
    }
    
    [Column]
    public int Month { get; set; }
    
    [Column]
    public int Day { get; set; }

    public override string ToString()
    {
        // Day comes before month, so Day 5 and Month 3 print as "5.3".
        return $"{Day}.{Month}";
    }
}
