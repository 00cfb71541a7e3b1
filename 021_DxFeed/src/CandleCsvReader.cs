/*
 * Wraps a downloaded CSV candle stream together with its request, a success flag and an optional
 * error, and turns the stream into candles as it is enumerated. Parsing happens lazily: nothing is
 * read until enumeration starts. The first record builds a CandleEvent, and that one instance is
 * then refilled for each later record. One-field records are skipped, a candle with Open equal to
 * 0 stops the sequence, and the number of candles yielded is logged when enumeration ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using BRARIVIA.Core.Candles;
using com.dxfeed.api.events;
using com.dxfeed.io;
using Utils.Common.Logging;

/// <summary>
/// Исторические данные из интернет-источника
/// </summary>
internal sealed class CandleCsvReader : MarketEventBase, IEnumerable<IDxCandle>
{
	#region Fields

	private readonly OuterCandlesRequest _request;

	private readonly MemoryStream _stream;

	private readonly bool _success;

	private readonly Exception _error;

	#endregion Fields
	#region Constructors

	/// <summary>
	/// .ctor
	/// </summary>
	/// <param name="request">Запрос</param>
	/// <param name="stream">Массив свечей</param>
	/// <param name="success">Результат запроса: true - успешно, иначе - false (по умолчанию true)</param>
	/// <param name="error">Ошибка при неуспешном запросе (по умолчанию null)</param>
	public CandleCsvReader(OuterCandlesRequest request, MemoryStream stream, bool success = true, Exception error = null)
	{
		if (request == null)
			throw new ArgumentNullException(nameof(request));

		if (stream == null)
			throw new ArgumentNullException(nameof(stream));

		_success = success;
		_request = request;
		_stream = stream;

		_error = error;
	}

	#endregion
	#region Public

	public OuterCandlesRequest GetRequest() => _request;

	public MemoryStream GetStream() => _stream;

	/// <summary>
	/// Returns the success flag given to the constructor, which defaults to true.
	/// </summary>
	public bool HasHeader() => _success;

	public Exception Error => _error;

	/// <summary>
	/// Checks the whole stream length, not the bytes left after the current position.
	/// </summary>
	public bool IsEmpty() => GetStream().Length == 0;
	#endregion
	#region IEnumerable

	public IEnumerator<IDxCandle> GetEnumerator()
	{
		int Items = default;

		try
		{
			if (IsEmpty())
			{
				yield break;
			}

			// Disposing the reader also closes the MemoryStream, so the sequence can be enumerated
			// only once.
			using var streamReader = new StreamReader(GetStream());

			using var reader = new CSVReader(streamReader);

			// The first record goes to the constructor. Later records overwrite the same object
			// through SetFields, so every yielded candle is the same instance.
			var result = new CandleEvent(reader.ReadRecord());

			string[] record;

			while ((record = reader.ReadRecord()) is not null)
			{
				if (record.Length == 1)
				{
					continue;
				}
				result.SetFields(record);

				//Если свечка закрыта <Open == 0>, то это окончание загрузки истории, выходим
				if (result.Open == 0d)
				{
					yield break;
				}

				yield return result;
				// Runs only when the consumer asks for the next item, so a consumer that stops
				// early leaves the last candle uncounted.
				Items++;
			}
		}
		finally
		{
			// Runs on normal end, on the Open == 0 break, on an exception, or when the consumer
			// disposes the enumerator.
			LoggerHelper.LogDebug(this, $"Выгружено {Items} свечей по запросу: {GetRequest()}");
		}
	}

	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	#endregion
}
