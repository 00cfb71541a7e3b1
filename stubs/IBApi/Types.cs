// Stand-in for the IB API client library (IBApi): the data types that 017 reads and fills. No field beyond those it uses.
using System.Collections.Generic;

namespace IBApi
{
	public class Contract
	{
		public int ConId { get; set; }
		public string Symbol { get; set; }
		public string SecType { get; set; }
		public string Exchange { get; set; }
		public string Currency { get; set; }
		public string LocalSymbol { get; set; }
		public string Multiplier { get; set; }

		public override string ToString() => $"{ConId} {SecType} {LocalSymbol} {Exchange} {Currency}";
	}

	public class ContractDetails
	{
		public Contract Contract { get; set; }
		public string MarketName { get; set; }
		public double MinTick { get; set; }
		public string TimeZoneId { get; set; }
	}

	public class Order
	{
		public int OrderId { get; set; }
		public int ClientId { get; set; }
		public int PermId { get; set; }
		public string Action { get; set; }
		public double TotalQuantity { get; set; }
		public string OrderType { get; set; }
		/// <summary>
		/// LmtPrice and AuxPrice start at 0 here, where IB's Order constructor sets both to
		/// double.MaxValue to mean unset.
		/// </summary>
		public double LmtPrice { get; set; }
		public double AuxPrice { get; set; }
		public string Tif { get; set; }
		public string OcaGroup { get; set; }
		public int OcaType { get; set; }
		public string Account { get; set; }
		public string FaProfile { get; set; }
		public bool OutsideRth { get; set; }
	}

	public class OrderState
	{
		public string Status { get; set; }
	}

	public class Execution
	{
		public int OrderId { get; set; }
		public int PermId { get; set; }
		public string ExecId { get; set; }
		public string Time { get; set; }
		public string AcctNumber { get; set; }
		public string Side { get; set; }
		public double Shares { get; set; }
		public double Price { get; set; }
	}

	public class ExecutionFilter
	{
	}

	public class TagValue
	{
	}
}
