/*
 * Extends the shared risk record with a Bybit risk-limit entry. It hand-writes the record members
 * (copy constructor, equality contract, printing, hashing and equality) so that RiskLimit takes
 * part in each. Equality and hashing go through the default comparer, which compares
 * BybitRiskLimit by reference because that class has no Equals override.
 */
namespace BRARIVIA.Bybit.Models;

using System;
using System.Collections.Generic;
using System.Text;
using OBVENO.DataFeedsCore;

/// <summary>
/// Информация по риску
/// </summary>
public record BybitRiskInfo : RiskInfo
{
    /// <summary>
    /// Called when the record is cloned, as by a with expression; the copy shares the same
    /// BybitRiskLimit instance.
    /// </summary>
    protected BybitRiskInfo(BybitRiskInfo original) : base(original)
    {
        RiskLimit = original.RiskLimit;
    }

    /// <summary>
    /// Keeps records of different derived types from comparing equal even when their members match.
    /// </summary>
    protected override Type EqualityContract { get { return typeof(BybitRiskInfo); } }

    /// <summary>
    /// Информация по риску
    /// </summary>
    public BybitRiskLimit RiskLimit { get; init; }

    /// <inheritdoc/>
    public override string ToString()
    {
        var sb = new StringBuilder("RiskInfo { ");
        sb.Append("RiskLimit = ");
        if (PrintMembers(sb))
            sb.Append(' ');
        sb.Append('}');

        return sb.ToString();
    }

    /// <summary>
    /// Always returns true, so ToString always adds a space before the closing brace; the newline
    /// goes in only when the base printed members.
    /// </summary>
    protected override bool PrintMembers(StringBuilder builder)
    {
        if (base.PrintMembers(builder))
            builder.Append("\n");
        builder.Append("RiskLimit = ").Append(RiskLimit);
        return true;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode() * -1521134295 + EqualityComparer<BybitRiskLimit>.Default.GetHashCode(RiskLimit);
    }

    public virtual bool Equals(BybitRiskInfo other)
    {
        // && binds tighter than ||, so the same instance is equal at once; otherwise the base
        // members and RiskLimit must both match.
        return ReferenceEquals(this, other) || base.Equals(other) && EqualityComparer<BybitRiskLimit>.Default.Equals(RiskLimit, other.RiskLimit);
    }
}
