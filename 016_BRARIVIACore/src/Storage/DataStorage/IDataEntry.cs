namespace BRARIVIA.Core.Storage.DataStorage;

using System;
using System.Collections.Generic;

/// <summary>
///     Represent data entry on the storage
/// </summary>
public interface IDataEntry : IDisposable
{
    /// <summary>
    /// The header is written separately from the appended data.
    /// </summary>
    void WriteHeader(byte[] data);

    /// <summary>
    ///     Append data to end of existing data.
    /// </summary>
    /// <param name="data">Data to write.</param>
    void AppendData(byte[] data);

    /// <summary>
    ///     Read header value.
    /// </summary>
    /// <returns>Return header if there is </returns>
    byte[] ReadHeader();

    /// <summary>
    ///     Read all data by chunck size.
    /// </summary>
    /// <returns>Data.</returns>
    IEnumerable<byte[]> ReadData();
}
