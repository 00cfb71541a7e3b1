// Stand-in: the run's input the FIX counterparty answers from, a JSON file (its path given to Start, or named by the
// FIX_INPUT environment variable; see examples/ConnectorRun/runs/fix/fix-input.json): the securities with their book
// and trades, and the accounts with their money and positions.
using System.Text.Json;

namespace FixCounterparty;

public sealed class Input
{
    public List<InputSecurity> Securities { get; set; } = new();

    public List<InputAccount> Accounts { get; set; } = new();

    /// <summary>The file at the path; no path, a counterparty that knows no security and no account.</summary>
    public static Input Load(string path)
    {
        if (string.IsNullOrEmpty(path))
            return new Input();

        return JsonSerializer.Deserialize<Input>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }
}

public sealed class InputSecurity
{
    public string Symbol { get; set; }

    /// <summary>The security's id (48); the symbol where none is given.</summary>
    public string SecurityId { get; set; }

    public string Id => SecurityId ?? Symbol;

    public string Exchange { get; set; }

    public string Description { get; set; }

    /// <summary>FIX SecurityType (167), e.g. CS or FUT.</summary>
    public string SecurityType { get; set; }

    public string CfiCode { get; set; }

    public decimal? TickSize { get; set; }

    public decimal? TickCost { get; set; }

    public decimal? LotSize { get; set; }

    public decimal? ContractMultiplier { get; set; }

    /// <summary>yyyyMMdd.</summary>
    public string Expiration { get; set; }

    public List<InputLevel> Bids { get; set; } = new();

    public List<InputLevel> Asks { get; set; } = new();

    public List<InputLevel> Trades { get; set; } = new();
}

public sealed class InputLevel
{
    public decimal Price { get; set; }

    public decimal Size { get; set; }
}

public sealed class InputAccount
{
    public string Account { get; set; }

    public string Currency { get; set; }

    public decimal Cash { get; set; }

    public decimal BlockedMargin { get; set; }

    public decimal ClosedPnl { get; set; }

    public decimal OpenPnl { get; set; }

    public List<InputPosition> Positions { get; set; } = new();
}

public sealed class InputPosition
{
    public string Symbol { get; set; }

    public decimal Quantity { get; set; }

    public decimal AveragePrice { get; set; }

    public decimal OpenPnl { get; set; }
}
