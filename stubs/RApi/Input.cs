// Stand-in for the R API (com.omnesys.rapi): the run's input its engine answers from, a JSON file named by the
// RAPI_INPUT environment variable (see examples/ConnectorRun/runs/rithmic/rapi-input.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace com.omnesys.rapi;

internal sealed class Input
{
	public List<InputUser> Users { get; set; } = new List<InputUser>();

	public List<InputRoute> Routes { get; set; } = new List<InputRoute>();

	public List<InputInstrument> Instruments { get; set; } = new List<InputInstrument>();

	public List<InputPosition> Positions { get; set; } = new List<InputPosition>();

	/// <summary>The file named by RAPI_INPUT; none named, an engine that knows no user, account or instrument.</summary>
	public static Input Load()
	{
		var path = Environment.GetEnvironmentVariable("RAPI_INPUT");
		if (string.IsNullOrEmpty(path))
			return new Input();

		return JsonSerializer.Deserialize<Input>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
	}

	public InputUser FindUser(string login, string password) => Users.FirstOrDefault(u => u.Login == login && u.Password == password);

	public InputInstrument FindInstrument(string exchange, string symbol) => Instruments.FirstOrDefault(i => i.Exchange == exchange && i.Symbol == symbol);
}

internal sealed class InputUser
{
	public string Login { get; set; }

	public string Password { get; set; }

	public List<InputAccount> Accounts { get; set; } = new List<InputAccount>();
}

internal sealed class InputAccount
{
	public string AccountId { get; set; }

	public string FcmId { get; set; }

	public string IbId { get; set; }

	public double Balance { get; set; }

	public double MarginBalance { get; set; }

	public double ClosedPnl { get; set; }

	public AccountInfo ToInfo() => new AccountInfo { AccountId = AccountId, FcmId = FcmId, IbId = IbId };
}

internal sealed class InputRoute
{
	public string Exchange { get; set; }

	public string TradeRoute { get; set; }

	public string Status { get; set; }
}

internal sealed class InputInstrument
{
	public string Exchange { get; set; }

	public string Symbol { get; set; }

	public string Description { get; set; }

	public double TickSize { get; set; }

	public double PointValue { get; set; }

	/// <summary>yyyyMMdd.</summary>
	public string Expiration { get; set; }

	public List<InputTrade> Trades { get; set; } = new List<InputTrade>();

	public List<InputLevel> Bids { get; set; } = new List<InputLevel>();

	public List<InputLevel> Asks { get; set; } = new List<InputLevel>();
}

internal sealed class InputTrade
{
	public double Price { get; set; }

	public int Size { get; set; }

	/// <summary>"B" or "S".</summary>
	public string Aggressor { get; set; }
}

internal sealed class InputLevel
{
	public double Price { get; set; }

	public int Size { get; set; }

	public int Orders { get; set; }
}

internal sealed class InputPosition
{
	public string AccountId { get; set; }

	public string Exchange { get; set; }

	public string Symbol { get; set; }

	public int Position { get; set; }

	public double AvgOpenFillPrice { get; set; }

	public double OpenPnl { get; set; }

	public double ClosedPnl { get; set; }
}
