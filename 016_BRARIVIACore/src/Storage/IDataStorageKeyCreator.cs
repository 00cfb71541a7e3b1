/*
 * Builds storage keys for a contract, optionally with a subkey and a date. DateFormat,
 * GroupByExchange and TwoDigitYearCode are settings that shape those keys.
 */
namespace BRARIVIA.Core.Storage;

using System;
using Models;
using BRARIVIA.Core.Storage.DataStorage;

public interface IDataStorageKeyCreator
{
    string DateFormat { get; }

    bool GroupByExchange { get; set; }

    bool TwoDigitYearCode { get; set; }

    DataStorageKey GetKey(Contract contract);

    DataStorageKey GetKey(Contract contract, string key);

    DataStorageKey GetKey(Contract contract, DateTime date, string key);
}
