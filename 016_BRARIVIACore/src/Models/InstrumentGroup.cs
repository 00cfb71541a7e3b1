/*
 * Maps an instrument group that can sit under a parent group of the same type, with an optional
 * order and a hidden flag. The parent key getter prefers the loaded parent's Id. Assigning
 * ParentGroup writes that Id, or null when cleared, so top-level groups hold null.
 */
using LinqToDB.Mapping;
using Utils.Common.Database;

namespace BRARIVIA.Core.Models;

[Table("InstrumentGroup")]
public class InstrumentGroup : IDatabaseEntity
{
    private long? _parentGroupId;
    private InstrumentGroup _parentGroup;

    [PrimaryKey]
    [Column(DataType = LinqToDB.DataType.Int32)]
    public long Id { get; set; }

    [Column]
    public string Name { get; set; }

    [Column]
    public int? Order { get; set; }

    [Column]
    public bool IsHidden { get; set; }

    /// <summary>
    /// Maps to the "ParentId" column; the association below refers to this property's name,
    /// not the column name.
    /// </summary>
    [Column("ParentId", CanBeNull = true)]
    public long? ParentGroupId
    {
        // A loaded parent takes precedence over a value that was set directly.
        get => ParentGroup?.Id ?? _parentGroupId;
        set => _parentGroupId = value;
    }
    
    [Association(ThisKey = nameof(ParentGroupId), OtherKey = nameof(Models.InstrumentGroup.Id))]
    public InstrumentGroup ParentGroup
    {
        get => _parentGroup;
        set 
        {
            _parentGroup = value;
            ParentGroupId = value?.Id;
        }
    }

    public override string ToString()
    {
        return Name;
    }
}
