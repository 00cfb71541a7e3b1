/*
 * Base of a contract's storage: its backing IDataStorage, the dates that hold data, and deletion
 * by date.
 */
namespace BRARIVIA.Core.Storage;

using System;
using System.Collections.Generic;
using Models;
using Utils.Common.Logging;

public interface IStorage : ILoggerSource
{
    DataStorage.IDataStorage DataStorage { get; }

    Contract Contract { get; }

    IEnumerable<DateTime> Dates { get; }

    void Delete(DateTime date);
}
