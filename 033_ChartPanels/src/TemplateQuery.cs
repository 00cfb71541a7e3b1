/*
 * Value-equality key that combines a promotion scope with an optional start and end date. It has
 * record-style Equals, hash, ToString, copy constructor and deconstruction. The scope can be
 * changed through SetScope after construction. The dates are fixed once the constructor or an
 * object initializer sets them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using ChartPanels;

internal sealed class TemplateQuery : IEquatable<TemplateQuery>
{
    /// <summary>
    /// Unlike the dates, this field is not readonly, because SetScope replaces it. It takes part in
    /// Equals and GetHashCode, so changing it on an instance already stored as a dictionary or set
    /// key leaves that entry unreachable.
    /// </summary>
    private PromotionType _templateType;
    private readonly DateTime? _startDate;
    private readonly DateTime? _endDate;

    public TemplateQuery(PromotionType t, DateTime? s, DateTime? e)
    {
        _templateType = t;
        _startDate = s;
        _endDate = e;
    }

    protected TemplateQuery(TemplateQuery other)
    {
        _templateType = other._templateType;
        _startDate = other._startDate;
        _endDate = other._endDate;
    }

    public static TemplateQuery Empty = new TemplateQuery(PromotionType.None,
        null, null);

    protected Type GetEqualityContract()
    {
        return typeof(TemplateQuery);
    }

    public PromotionType GetScope()
    {
        return _templateType;
    }

    public void SetScope(PromotionType t)
    {
        _templateType = t;
    }

    public DateTime? StartDate
    {
        get => _startDate;
        init => _startDate = value;
    }

    public DateTime? EndDate
    {
        get => _endDate;
        init => _endDate = value;
    }

    public override string ToString()
    {
        var result = new StringBuilder("TemplateTypeWithPeriodKey");
        result.Append(" { ");

        // AppendMembers always returns true, so a space is always written before the closing
        // brace.
        if (AppendMembers(result))
        {
            result.Append(' ');
        }

        result.Append('}');

        return result.ToString();
    }

    protected bool AppendMembers(StringBuilder stringBuilder)
    {
        // When formatting is reached through deep recursion, this throws
        // InsufficientExecutionStackException instead of overflowing the stack.
        RuntimeHelpers.EnsureSufficientExecutionStack();

        stringBuilder.Append("TemplateType");
        stringBuilder.Append(" = ");
        stringBuilder.Append(_templateType);

        stringBuilder.Append("StartDate");
        stringBuilder.Append(" = ");
        stringBuilder.Append(StartDate);

        stringBuilder.Append("EndDate");
        stringBuilder.Append(" = ");
        stringBuilder.Append(EndDate);

        return true;
    }

    public static bool operator !=(TemplateQuery l, TemplateQuery r)
    {
        return !(l == r);
    }

    public static bool operator ==(TemplateQuery l, TemplateQuery r)
    {
        // The reference check makes two nulls equal. A null left side against a non-null right
        // side is unequal; otherwise the instance Equals handles a null right side.
        if (ReferenceEquals(l, r))
        {
            return true;
        }

        if (l is null)
        {
            return false;
        }

        return l.Equals(r);
    }

    public override int GetHashCode()
    {
        // Each step multiplies the running hash by -1521134295 and adds the next member's hash, in
        // the order type, scope, start, end. These are the same fields Equals compares, so equal
        // queries hash alike.
        return (((EqualityComparer<Type>.Default.GetHashCode(GetEqualityContract()) * -1521134295) +
                 EqualityComparer<PromotionType>.Default.GetHashCode(_templateType)) * -1521134295 +
                EqualityComparer<DateTime?>.Default.GetHashCode(_startDate)) * -1521134295 +
               EqualityComparer<DateTime?>.Default.GetHashCode(_endDate);
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as TemplateQuery);
    }

    public bool Equals(TemplateQuery other)
    {
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        if (other is null)
        {
            return false;
        }

        // GetEqualityContract always returns typeof(TemplateQuery), so this check never differs
        // between two instances. A null date equals only another null date.
        return GetEqualityContract() == other.GetEqualityContract() &&
               EqualityComparer<PromotionType>.Default.Equals(_templateType, other._templateType) &&
               EqualityComparer<DateTime?>.Default.Equals(_startDate, other._startDate) &&
               EqualityComparer<DateTime?>.Default.Equals(_endDate, other._endDate);
    }

    /// <summary>
    /// All three fields are copied through the protected constructor, so changing the clone's scope
    /// leaves the source untouched.
    /// </summary>
    public TemplateQuery Clone() => new TemplateQuery(this);

    public void Deconstruct(out PromotionType t, out DateTime? s, out DateTime? e)
    {
        t = GetScope();
        s = StartDate;
        e = EndDate;
    }
}
