/*
 * Holds a symbol with up to three price-level books (primary, detailed and origin) and formats
 * them for display. ToString writes the symbol, then each book's bids and asks through the two
 * GetInfo overloads, with prices in invariant culture.
 */
using System;
using System.Linq;
using System.Text;
using com.dxfeed.api.events;
using Utils.Common;

internal sealed class OrderBookView : MarketEventBase
{
	private readonly string symbol;
	private readonly DxPriceLevelBook book;
	private readonly DxPriceLevelBook detailedBook;
	private readonly DxPriceLevelBook originBook;

	public OrderBookView(string symbol, DxPriceLevelBook book, DxPriceLevelBook detailedBook, DxPriceLevelBook originBook)
	{
		// Only the symbol is checked, and the books are stored as given; the two-argument
		// constructor leaves the detailed and origin books null.
		if (symbol == null)
			throw new ArgumentNullException(nameof(symbol));

		this.symbol = symbol;
		this.book = book;
		this.detailedBook = detailedBook;
		this.originBook = originBook;
	}

	/// <summary>A new book: all its levels are additions.</summary>
	public OrderBookView(string symbol, DxPriceLevelBook book) : this(symbol, book, default, default)
	{
	}

	public string GetName()
	{
		return this.symbol;
	}

	public DxPriceLevelBook GetPrimaryBook()
	{
		return this.book;
	}

	public DxPriceLevelBook GetSecondaryBook()
	{
		return this.detailedBook;
	}

	public DxPriceLevelBook GetTertiaryBook()
	{
		return this.originBook;
	}

	public override string ToString()
	{
		StringBuilder buf = new StringBuilder();
		buf.Append($"symbol: {GetName()}");
		GetInfo(buf, "book", GetPrimaryBook());
		GetInfo(buf, "detailedBook", GetSecondaryBook());
		GetInfo(buf, "origin", GetTertiaryBook());
		return buf.ToString();
	}

	private void GetInfo(StringBuilder buf, string title, DxPriceLevelBook book)
	{
		buf.Append($", {title}: {{");
		{
			// A side with no level array is left out of the text.
			if (book.Bids != null)
			{
				GetInfo(buf, "bids", book.Bids);
			}
			if (book.Asks != null)
			{
				GetInfo(buf, "asks", book.Asks);
			}
		}
		buf.Append(']');
	}

	private void GetInfo(StringBuilder buf, string title, DxPriceLevelBook.DxPriceLevel[] arr)
	{
		// Each level prints as price and size, e.g. {price: 1.5, qty: 200}, and the levels are
		// joined by commas.
		String info = arr.Select(p => $"{{price: {p.Price.ToInvariantString()}, qty: {p.Size}}}").Join(", ");
		buf.Append($"{title}: {{{info}}}");
	}
}
