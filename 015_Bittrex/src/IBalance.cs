/*
 * Contract for a mutable balance record: every member, from identifier to amounts and flag, is
 * read-write.
 */
using System;

internal interface IBalance
{
  Guid Uuid { get; set; }

  string CryptoAddress { get; set; }

  string Currency { get; set; }
    
  decimal Balance { get; set; }

  decimal Available { get; set; }

  decimal Pending { get; set; }

  bool Requested { get; set; }
}
