/*
 * Holds one order record read from JSON, with each property tied to a snake_case key through
 * DataMember names and one JsonProperty. Two aliases map an alternate key onto the same storage:
 * "stop_order_id" onto OrderId and "stop_px" onto TriggerPrice. Two write-only setters map
 * "created_time" and "updated_time" onto CreatedAt and UpdatedAt. IsStopOrder classifies the
 * record from its stop fields, and ToString renders every field as labelled lines.
 */
namespace BRARIVIA.Bybit.Models;

using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Text;

/// <summary>
/// Newtonsoft treats a DataContract class as opt-in, so only members marked DataMember or
/// JsonProperty take part; IsStopOrder and ToString are never serialized.
/// </summary>
[DataContract]
public class BybitOrder
{
	/// <summary>
	/// The string properties start as null despite the null! initializer, and stay null when their
	/// key is absent from the input.
	/// </summary>
	[DataMember(Name = "order_id", EmitDefaultValue = false)]
	public string OrderId { get; set; } = null!;

	[DataMember(Name = "order_link_id", EmitDefaultValue = false)]
	public string OrderLinkId { get; set; } = null!;

	[DataMember(Name = "symbol", EmitDefaultValue = false)]
	public string Symbol { get; set; } = null!;

	[DataMember(Name = "side", EmitDefaultValue = false)]
	public string Side { get; set; } = null!;

	[DataMember(Name = "order_type", EmitDefaultValue = false)]
	public string OrderType { get; set; } = null!;

	/// <summary>
	/// The nullable numbers stay null when their key is absent; with EmitDefaultValue false, null
	/// values are also left out when writing.
	/// </summary>
	[DataMember(Name = "price", EmitDefaultValue = false)]
	public decimal? Price { get; set; }
	
	[DataMember(Name = "qty", EmitDefaultValue = false)]
	public decimal? Qty { get; set; }
	
	[DataMember(Name = "time_in_force", EmitDefaultValue = false)]
	public string TimeInForce { get; set; } = null!;
	
	[DataMember(Name = "create_type", EmitDefaultValue = false)]
	public string CreateType { get; set; } = null!;

	[DataMember(Name = "order_status", EmitDefaultValue = false)]
	public string OrderStatus { get; set; } = null!;

	[DataMember(Name = "leaves_qty", EmitDefaultValue = false)]
	public decimal? LeavesQty { get; set; }

	[DataMember(Name = "cum_exec_qty", EmitDefaultValue = false)]
	public decimal? CumExecQty { get; set; }
	
	[DataMember(Name = "cum_exec_value", EmitDefaultValue = false)]
	public decimal? CumExecValue { get; set; }
	
	[DataMember(Name = "cum_exec_fee", EmitDefaultValue = false)]
	public decimal? CumExecFee { get; set; }

	[DataMember(Name = "timestamp", EmitDefaultValue = false)]
	public DateTime? Timestamp { get; set; }

	[DataMember(Name = "take_profit", EmitDefaultValue = false)]
	public decimal? TakeProfit { get; set; }
	
	[DataMember(Name = "stop_loss", EmitDefaultValue = false)]
	public decimal? StopLoss { get; set; }
	
	[DataMember(Name = "trailing_stop", EmitDefaultValue = false)]
	public decimal? TrailingStop { get; set; }
	
	[DataMember(Name = "trailing_active", EmitDefaultValue = false)]
	public decimal? TrailingActive { get; set; }

	[DataMember(Name = "last_exec_price", EmitDefaultValue = false)]
	public decimal? LastExecPrice { get; set; }

	[DataMember(Name = "user_id", EmitDefaultValue = false)]
	public long? UserId { get; set; }

	[DataMember(Name = "reject_reason", EmitDefaultValue = false)]
	public string RejectReason { get; set; } = null!;
	
	/// <summary>
	/// Shares OrderId's storage, so a payload with either "order_id" or "stop_order_id" fills
	/// OrderId; if both appear, the later key in the input wins.
	/// </summary>
	[JsonProperty("stop_order_id")]
	public string StopOrderId
	{
		get => OrderId;
		set => OrderId = value;
	}
	
	[DataMember(Name = "stop_order_type", EmitDefaultValue = false)]
	public string StopOrderType { get; set; } = null!;
	
	[DataMember(Name = "trigger_by", EmitDefaultValue = false)]
	public string TriggerBy { get; set; } = null!;
	
	[DataMember(Name = "trigger_price", EmitDefaultValue = false)]
	public decimal? TriggerPrice { get; set; }
	
	/// <summary>
	/// Same aliasing as StopOrderId: "stop_px" and "trigger_price" write one value, and reading
	/// either property returns it.
	/// </summary>
	[DataMember(Name = "stop_px", EmitDefaultValue = false)]
	public decimal? StopPx
	{
		get => TriggerPrice;
		set => TriggerPrice = value;
	}

	/// <summary>
	/// True when either StopOrderType or TriggerBy holds non-whitespace text. For example,
	/// TriggerBy "LastPrice" with StopOrderType null gives true, while both empty or whitespace
	/// gives false.
	/// </summary>
	public bool IsStopOrder() => !string.IsNullOrWhiteSpace(this.StopOrderType) || !string.IsNullOrWhiteSpace(this.TriggerBy);
	
	/// <summary>
	/// This is a non-nullable DateTime, so a missing key leaves DateTime.MinValue, and
	/// EmitDefaultValue false omits that value on output.
	/// </summary>
	[DataMember(Name = "created_at", EmitDefaultValue = false)]
	public DateTime CreatedAt { get; set; }
	
	[DataMember(Name = "updated_at", EmitDefaultValue = false)]
	public DateTime UpdatedAt { get; set; }

	#region UDP fields
    
	/// <summary>
	/// Has a setter only, so it can be filled from "created_time" but is never written back out;
	/// the value lands in CreatedAt.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DataMember(Name = "created_time", EmitDefaultValue = false)]
	public DateTime CreatedAt2 { set => this.CreatedAt = value; }
	
	/// <summary>
	/// Works like CreatedAt2 but routes "updated_time" into UpdatedAt.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DataMember(Name = "updated_time", EmitDefaultValue = false)]
	public DateTime UpdatedAt2 { set => this.UpdatedAt = value; }

	#endregion

	//! ToString override
	public override string ToString()
    {
        // A null nullable field interpolates as an empty string, so its label prints with nothing
        // after it.
        StringBuilder str = new StringBuilder("Order Data" + Environment.NewLine);
        str.AppendLine($"Order Id: {OrderId}");
        str.AppendLine($"Order Link Id: {OrderLinkId}");
        str.AppendLine($"Symbol: {Symbol}");
        str.AppendLine($"Side: {Side}");
        str.AppendLine($"Order Type: {OrderType}");
        str.AppendLine($"Price: {Price}");
        str.AppendLine($"Qty: {Qty}");
        str.AppendLine($"Time In Force: {TimeInForce}");
        str.AppendLine($"Create Type: {CreateType}");
        str.AppendLine($"Order Status: {OrderStatus}");
        str.AppendLine($"Leaves Qty: {LeavesQty}");
        str.AppendLine($"Cum Exec Qty: {CumExecQty}");
        str.AppendLine($"Cum Exec Value: {CumExecValue}");
        str.AppendLine($"Cum Exec Fee: {CumExecFee}");
        str.AppendLine($"Timestamp: {Timestamp}");
        str.AppendLine($"Take Profit: {TakeProfit}");
        str.AppendLine($"Stop Loss: {StopLoss}");
        str.AppendLine($"Trailing Stop: {TrailingStop}");
        str.AppendLine($"Trailing Active: {TrailingActive}");
        str.AppendLine($"Last Exec Price: {LastExecPrice}");
        str.AppendLine($"User Id: {UserId}");
        str.AppendLine($"Reject Reason: {RejectReason}");
        str.AppendLine($"Stop Order Type: {StopOrderType}");
        str.AppendLine($"Trigger By: {TriggerBy}");
        str.AppendLine($"Trigger Price: {TriggerPrice}");
        // Repeats the Trigger Price value, because StopPx reads TriggerPrice; StopOrderId is not
        // printed because it always equals OrderId.
        str.AppendLine($"Stop Px: {StopPx}");
        str.AppendLine($"Created At: {CreatedAt}");
        str.AppendLine($"Updated At: {UpdatedAt}");
        str.AppendLine("Order Data End");
        return str.ToString();
    }
}
