// Stand-in: the run's input that the SBE simulation server's stand-in answers from, a JSON file given at its start
// (e.g. examples/ConnectorRun/runs/sbe/sbe-input.json): the securities with their book and trades, and the account's
// currency, balance and positions.
using System.Text.Json;
using System.Text.Json.Serialization;
using OBVENO.DataFeedsCore;

internal sealed class Input
{
	public List<InputSecurity> Securities { get; set; } = new();

	public InputAccount Account { get; set; } = new();

	public static Input Load(string path) => JsonSerializer.Deserialize<Input>(File.ReadAllText(path),
		new JsonSerializerOptions { PropertyNameCaseInsensitive = true, Converters = { new JsonStringEnumConverter() } });
}

internal sealed class InputSecurity
{
	public string Code { get; set; }

	public string Exchange { get; set; }

	public string Name { get; set; }

	public SecType Type { get; set; }

	public decimal TickSize { get; set; }

	public decimal TickCost { get; set; }

	public List<InputLevel> Bids { get; set; } = new();

	public List<InputLevel> Asks { get; set; } = new();

	public List<InputLevel> Trades { get; set; } = new();
}

/// <summary>A book level, or a trade (with the side that took the price).</summary>
internal sealed class InputLevel
{
	public TradeDirection Side { get; set; }

	public decimal Price { get; set; }

	public decimal Volume { get; set; }
}

internal sealed class InputAccount
{
	public Currencies Currency { get; set; }

	public decimal Balance { get; set; }

	public List<InputPosition> Positions { get; set; } = new();
}

internal sealed class InputPosition
{
	public string Code { get; set; }

	public string Exchange { get; set; }

	public decimal Volume { get; set; }

	public decimal AveragePrice { get; set; }

	public decimal RealizedPnl { get; set; }
}
