/*
 * Wraps a single Contract in a record, giving it value equality and hashing.
 */
using BRARIVIA.Core.Models;

internal sealed record ContractKey(Contract Contract);
