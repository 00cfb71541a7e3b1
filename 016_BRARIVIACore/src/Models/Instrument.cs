/*
 * Maps an instrument row through LinqToDB and pairs each foreign key with an optional navigation
 * object. Each key getter returns the loaded object's Id when one is present and otherwise the
 * stored backing value. Each navigation setter writes its key, so assigning an Exchange, group or
 * expiration group keeps the two in step. The session, week and month checks ask the linked
 * Exchange when one is loaded and otherwise fall back to plain calendar comparisons.
 */
using System;
using LinqToDB.Mapping;
using Utils.Common;
using Utils.Common.Database;

namespace BRARIVIA.Core.Models;

[Table("Instrument")]
public class Instrument : IDatabaseEntity, IKnowSession
{
    private long _exchangeId;
    private Exchange _exchange;
    private long _groupId;
    private InstrumentGroup _group;
    private long? _expirationGroupId;
    private InstrumentExpirationGroup _expirationGroup;

    [PrimaryKey]
    [Column(DataType = LinqToDB.DataType.Int32)]
    public long Id { get; set; }

    [Column]
    public string Code { get; set; }

    [Column]
    public string Name { get; set; }
    
    [Column]
    public InstrumentTypes Type { get; set; }
    
    [Column]
    public bool IsDeleted { get; set; }

    [Column]
    public int DefaultScale { get; set; } = 1;

    [Column(CanBeNull = false)]
    public long ExchangeId
    {
        // The key follows a later-assigned Exchange even if a different raw value was set earlier.
        // With no exchange loaded, the stored value is returned.
        get => Exchange?.Id ?? _exchangeId;
        set => _exchangeId = value;
    }
    
    [Association(ThisKey = nameof(ExchangeId), OtherKey = nameof(Models.Exchange.Id))]
    public Exchange Exchange
    {
        get => _exchange;
        set 
        {
            _exchange = value;
            // Setting Exchange to null resets the key to 0, not to its previous value.
            ExchangeId = value?.Id ?? 0;
        }
    }
    
    public string ExchangeCode => Exchange?.Code;

    [Column(CanBeNull = false)]
    public long GroupId
    {
        get => Group?.Id ?? _groupId;
        set => _groupId = value;
    }

    [Association(ThisKey = nameof(GroupId), OtherKey = nameof(InstrumentGroup.Id))]
    public InstrumentGroup Group
    {
        get => _group;
        set 
        {
            _group = value;
            GroupId = value?.Id ?? 0;
        }
    }
    
    [Column]
    public long? ExpirationGroupId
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
            // This key is nullable, unlike the other two, so clearing the group leaves it null
            // rather than 0.
            ExpirationGroupId = value?.Id;
        }
    }

        
    public bool IsNewSession(DateTime prevTime, DateTime newTime)
    {
        if (Exchange == null)
        {
            // Without an exchange, any change of day-of-month counts as a new session. For
            // example, 23:59 on the 5th to 00:01 on the 6th gives true.
            return prevTime.Day != newTime.Day;
        }

        return Exchange.IsNewSession(prevTime, newTime);
    }
    
    public bool IsNewWeek(DateTime prevTime, DateTime newTime)
    {
        if (Exchange == null)
        {
            // Without an exchange, the week numbers from GetWeekOfYear are compared directly.
            return prevTime.GetWeekOfYear() != newTime.GetWeekOfYear();
        }

        return Exchange.IsNewWeek(prevTime, newTime);
    }
    
    public bool IsNewMonth(DateTime prevTime, DateTime newTime)
    {
        if (Exchange == null)
        {
            return prevTime.Month != newTime.Month;
        }

        return Exchange.IsNewMonth(prevTime, newTime);
    }
    
    /// <summary>
    /// The default variants use the same calendar fallbacks as the plain ones and differ only in
    /// which Exchange method they call.
    /// </summary>
    public bool IsNewDefaultSession(DateTime prevTime, DateTime newTime)
    {
        if (Exchange == null)
        {
            return prevTime.Day != newTime.Day;
        }

        return Exchange.IsNewDefaultSession(prevTime, newTime);
    }
    
    public bool IsNewDefaultWeek(DateTime prevTime, DateTime newTime)
    {
        if (Exchange == null)
        {
            return prevTime.GetWeekOfYear() != newTime.GetWeekOfYear();
        }

        return Exchange.IsNewDefaultWeek(prevTime, newTime);
    }
    
    public bool IsNewDefaultMonth(DateTime prevTime, DateTime newTime)
    {
        if (Exchange == null)
        {
            return prevTime.Month != newTime.Month;
        }

        return Exchange.IsNewDefaultMonth(prevTime, newTime);
    }

    public override string ToString()
    {
        // A null ExchangeCode interpolates as empty, so Name "Gold" with Code "GC" and no exchange
        // gives "Gold - (GC, )".
        return $"{Name} - ({Code}, {ExchangeCode})";
    }
}
