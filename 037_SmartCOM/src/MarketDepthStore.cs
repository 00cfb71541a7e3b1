using OBVENO.DataFeedsCore;
using Utils.Common.Collections;

/// <summary>
/// Gathers each symbol's book snapshot level by level; taking it gives the snapshot's levels, and the levels of the
/// previous snapshot that it no longer holds with no volume, so the book downstream loses them.
/// </summary>
internal sealed class MarketDepthStore
{
	private readonly Dictionary<string, Book> _books = new();

	public void Update(string symbol, DateTime time, decimal price, int volume, MarketDataType type)
		=> _books.GetOrAdd(symbol).Gathering.Add(new MarketDepth { Time = time, Price = price, Volume = volume, Type = type });

	public ICollection<MarketDepth> Get(string symbol)
	{
		var book = _books.GetOrAdd(symbol);
		var result = new List<MarketDepth>(book.Gathering);

		foreach (var old in book.Published)
		{
			if (!book.Gathering.Any(d => d.Type == old.Type && d.Price == old.Price))
				result.Add(new MarketDepth { Time = old.Time, Price = old.Price, Volume = 0, Type = old.Type });
		}

		book.Published = book.Gathering;
		book.Gathering = new List<MarketDepth>();
		return result;
	}

	private sealed class Book
	{
		public List<MarketDepth> Gathering = new();

		public List<MarketDepth> Published = new();
	}
}
