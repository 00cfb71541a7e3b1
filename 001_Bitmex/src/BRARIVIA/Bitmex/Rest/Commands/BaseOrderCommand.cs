/*
 * Defines REST command classes for order and instrument requests. Each typed property reads and
 * writes the string Parameters collection inherited from BaseCommand, under a key taken from
 * StringLookup. Setters turn numbers into text with ToInvariantString and enums with ToString, and
 * getters parse that text back with the matching helper. PostOrder and PutOrder build on
 * BaseOrderCommand, which fixes API version V1 and passes true as the last base argument.
 * DeleteOrder and GetInstrument call BaseCommand directly.
 */
namespace BRARIVIA.Bitmex.Rest.Commands
{
	using Utils.Common;
	using Bitmex.Rest.Models;

	/// <summary>
	/// The protected constructor means only subclasses can be created. The constraint requires a
	/// BaseRestResponse type that has a parameterless constructor.
	/// </summary>
	internal class BaseOrderCommand<TResponse> : BaseCommand<TResponse> where TResponse : BaseRestResponse, new()
	{
		protected BaseOrderCommand(string commandName, System.Net.Http.HttpMethod httpMethod) : base(commandName, Bitmex.Rest.Enums.ApiVersions.V1, httpMethod, true) { }
		public string ClOrdId
		{
			set => this.Parameters[StringLookup.Get(-770917250)] = value;
			get => this.Parameters[StringLookup.Get(-770917250)];
		}
		public decimal? OrderQty
		{
			// A null quantity stores null through the indexer instead of a number string.
			set => this.Parameters[StringLookup.Get(-770917268)] = value?.ToInvariantString();
			// Reads back the same invariant text that the setter wrote, so a value such as 1.5
			// survives the round trip whatever the current culture is.
			get => this.Parameters[StringLookup.Get(-770917268)].ToDecimalInvariant();
		}
		public decimal? Price
		{
			set => this.Parameters[StringLookup.Get(-770919523)] = value?.ToInvariantString();
			get => this.Parameters[StringLookup.Get(-770919523)].ToDecimalInvariant();
		}
		public decimal? StopPx
		{
			set => this.Parameters[StringLookup.Get(-770919535)] = value?.ToInvariantString();
			get => this.Parameters[StringLookup.Get(-770919535)].ToDecimalInvariant();
		}
		public decimal? PegOffsetValue
		{
			set => this.Parameters[StringLookup.Get(-770919548)] = value?.ToInvariantString();
			get => this.Parameters[StringLookup.Get(-770919548)].ToDecimalInvariant();
		}
	}

	internal class DeleteOrder : BaseCommand<DeleteOrderResult>
	{
		/// <summary>
		/// Uses the literal command name "order" like PostOrder and PutOrder. Only the HTTP method,
		/// here Delete, tells these apart.
		/// </summary>
		public DeleteOrder() : base("order", Bitmex.Rest.Enums.ApiVersions.V1, System.Net.Http.HttpMethod.Delete, true) { }
		public string OrderId
		{
			set => this.Parameters[StringLookup.Get(-770919513)] = value;
			get => this.Parameters[StringLookup.Get(-770919513)];
		}
		/// <summary>
		/// Writes to the same key as the string ClOrdId in BaseOrderCommand, but here the value is
		/// a number: it is formatted on set and parsed with ToInt64 on get.
		/// </summary>
		public long? ClOrdId
		{
			set => this.Parameters[StringLookup.Get(-770917250)] = value?.ToInvariantString();
			get => this.Parameters[StringLookup.Get(-770917250)].ToInt64();
		}
		public string Text
		{
			set => this.Parameters[StringLookup.Get(-770919467)] = value;
			get => this.Parameters[StringLookup.Get(-770919467)];
		}
	}

	internal class GetInstrument : BaseCommand<InstrumentResult>
	{
		/// <summary>
		/// The only command here that passes false as the last base argument, unlike the order
		/// commands.
		/// </summary>
		public GetInstrument() : base(StringLookup.Get(-770919474), Bitmex.Rest.Enums.ApiVersions.V1, System.Net.Http.HttpMethod.Get, false)
		{
			// Sets the start to 0 and the count to 500 on the request.
			this.RetriveStart = 0;
			this.RetriveCount = 500;
		}
	}

	internal class PostOrder : BaseOrderCommand<PostOrderResult>
	{
		public PostOrder() : base("order", System.Net.Http.HttpMethod.Post) { }
		public string Symbol
		{
			set => this.Parameters[StringLookup.Get(-770919434)] = value;
			get => this.Parameters[StringLookup.Get(-770919434)];
		}
		public OBVENO.DataFeedsCore.OrderDirections Side
		{
			// Stores the enum member name, so the getter's ToEnum works only while the stored text
			// still names an OrderDirections member.
			set => this.Parameters[StringLookup.Get(-770919451)] = value.ToString();
			get => this.Parameters[StringLookup.Get(-770919451)].ToEnum<OBVENO.DataFeedsCore.OrderDirections>();
		}
		public decimal? SimpleOrderQty
		{
			set => this.Parameters[StringLookup.Get(-770919650)] = value?.ToInvariantString();
			get => this.Parameters[StringLookup.Get(-770919650)].ToDecimalInvariant();
		}
		public decimal? DisplayQty
		{
			set => this.Parameters[StringLookup.Get(-770919675)] = value?.ToInvariantString();
			get => this.Parameters[StringLookup.Get(-770919675)].ToDecimalInvariant();
		}
		public string ClOrdLinkId
		{
			set => this.Parameters[StringLookup.Get(-770919628)] = value;
			get => this.Parameters[StringLookup.Get(-770919628)];
		}
		public Bitmex.Rest.Enums.OrderPegPriceTypes? PegPriceType
		{
			// Nullable enum properties store null when cleared. Non-nullable ones such as
			// OrderType and TimeInForce always store a member name once set.
			set => this.Parameters[StringLookup.Get(-770919642)] = value?.ToString();
			get => this.Parameters[StringLookup.Get(-770919642)].ToEnum<Bitmex.Rest.Enums.OrderPegPriceTypes>();
		}
		public Bitmex.Rest.Enums.OrderTypes OrderType
		{
			set => this.Parameters[StringLookup.Get(-770919597)] = value.ToString();
			get => this.Parameters[StringLookup.Get(-770919597)].ToEnum<Bitmex.Rest.Enums.OrderTypes>();
		}
		public Bitmex.Rest.Enums.OrderTimeInForce TimeInForce
		{
			set => this.Parameters[StringLookup.Get(-770919615)] = value.ToString();
			get => this.Parameters[StringLookup.Get(-770919615)].ToEnum<Bitmex.Rest.Enums.OrderTimeInForce>();
		}
		public Bitmex.Rest.Enums.OrderExecutionInstructions? ExecutionInstructions
		{
			// Every occurrence of a fixed looked-up substring is cut from the enum text before
			// storing, so the stored value differs from plain ToString. The getter parses that
			// stripped form.
			set => this.Parameters[StringLookup.Get(-770919565)] = value?.ToString().Replace(StringLookup.Get(-770919584), string.Empty);
			get => this.Parameters[StringLookup.Get(-770919565)].ToEnum<Bitmex.Rest.Enums.OrderExecutionInstructions>();
		}
		public Bitmex.Rest.Enums.OrderContingencyTypes? ContingencyType
		{
			set => this.Parameters[StringLookup.Get(-770919784)] = value?.ToString();
			get => this.Parameters[StringLookup.Get(-770919784)].ToEnum<Bitmex.Rest.Enums.OrderContingencyTypes>();
		}
		public string Text
		{
			set => this.Parameters[StringLookup.Get(-770919467)] = value;
			get => this.Parameters[StringLookup.Get(-770919467)];
		}
	}

	/// <summary>
	/// Sends a Put under the same command name. It adds order identifier and leaves-quantity
	/// parameters to the price, stop and peg fields from BaseOrderCommand.
	/// </summary>
	internal class PutOrder : BaseOrderCommand<PutOrderResult>
	{
		public PutOrder() : base("order", System.Net.Http.HttpMethod.Put) { }
		public string OrderId
		{
			set => this.Parameters[StringLookup.Get(-770919513)] = value;
			get => this.Parameters[StringLookup.Get(-770919513)];
		}
		public string OrigClOrdId
		{
			set => this.Parameters[StringLookup.Get(-770919802)] = value;
			get => this.Parameters[StringLookup.Get(-770919802)];
		}
		public decimal? SimpleOrderQty
		{
			set => this.Parameters[StringLookup.Get(-770919650)] = value?.ToInvariantString();
			get => this.Parameters[StringLookup.Get(-770919650)].ToDecimalInvariant();
		}
		public decimal? SimpleLeavesQty
		{
			set => this.Parameters[StringLookup.Get(-770919760)] = value?.ToInvariantString();
			get => this.Parameters[StringLookup.Get(-770919760)].ToDecimalInvariant();
		}
		public decimal? LeavesQty
		{
			set => this.Parameters[StringLookup.Get(-770919714)] = value?.ToInvariantString();
			get => this.Parameters[StringLookup.Get(-770919714)].ToDecimalInvariant();
		}
		public string Text
		{
			// Uses the same parameter key as Text in PostOrder and DeleteOrder.
			set => this.Parameters[StringLookup.Get(-770919467)] = value;
			get => this.Parameters[StringLookup.Get(-770919467)];
		}
	}
}
