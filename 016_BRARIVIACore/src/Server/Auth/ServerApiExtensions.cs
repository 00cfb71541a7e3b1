/*
 * Converts between the server's protobuf wire messages and the core model types in both
 * directions, and maps logon and logout result codes to connector states and back. Each method is
 * a standalone extension with no shared state. The converters for server descriptions and
 * supported market data types call each other. Collection fields are copied element by element,
 * either into the target's own lists or into new arrays.
 */
using LinqToDB.Common;
using BRARIVIA.Core.Enums;
using BRARIVIA.Core.Models;
using System;
using System.Linq;

namespace BRARIVIA.Core.Server.Auth;

/// <summary>
/// Extension функции для работы с API.
/// </summary>
public static class ServerApiExtensions
{
	/// <summary>
	/// An unmapped code throws ArgumentOutOfRangeException with no parameter name or value
	/// attached, unlike the logout overloads below.
	/// </summary>
	public static ServerConnectorStates ToServerConnectorStates(this LogonResponse.LogonResultCodes resultCode)
	{
		return resultCode switch
		{
			LogonResponse.LogonResultCodes.Success => ServerConnectorStates.LoggedIn,
			LogonResponse.LogonResultCodes.Failed => ServerConnectorStates.Failed,
			LogonResponse.LogonResultCodes.WrongLoginOrPassword => ServerConnectorStates.LoginFailed,
			LogonResponse.LogonResultCodes.OutdatedVersion => ServerConnectorStates.OutdatedVersion,
			LogonResponse.LogonResultCodes.AccountExpired => ServerConnectorStates.AccountExpired,
			LogonResponse.LogonResultCodes.LimitedConnection => ServerConnectorStates.LimitedConnection,
			LogonResponse.LogonResultCodes.MultipleConnection => ServerConnectorStates.MultipleConnection,
			LogonResponse.LogonResultCodes.MaintenanceMode => ServerConnectorStates.MaintenanceMode,
			_ => throw new ArgumentOutOfRangeException(),
		};
	}

	/// <summary>
	/// A server-side SessionExpired is shown locally as ConnectionLost, not as a separate expired
	/// state.
	/// </summary>
	public static ServerConnectorStates ToServerConnectorStates(this LogoutResponse.LogoutResultCodes resultCode)
	{
		return resultCode switch
		{
			LogoutResponse.LogoutResultCodes.Success => ServerConnectorStates.LoggedOut,
			LogoutResponse.LogoutResultCodes.SessionKicked => ServerConnectorStates.Kicked,
			LogoutResponse.LogoutResultCodes.SessionExpired => ServerConnectorStates.ConnectionLost,
			LogoutResponse.LogoutResultCodes.AccountExpired => ServerConnectorStates.AccountExpired,
			LogoutResponse.LogoutResultCodes.MultipleConnection => ServerConnectorStates.MultipleConnection,
			LogoutResponse.LogoutResultCodes.MaintenanceMode => ServerConnectorStates.MaintenanceMode,
			_ => throw new ArgumentOutOfRangeException(nameof(resultCode), resultCode, null),
		};
	}

	/// <summary>
	/// Reverses the logout mapping above, so Kicked becomes SessionKicked and maps back to Kicked.
	/// States with no logout meaning, such as LoggedIn or Failed, throw.
	/// </summary>
	public static LogoutResponse.LogoutResultCodes ToLogoutResultCode(this ServerConnectorStates resultCode)
	{
		return resultCode switch
		{
			ServerConnectorStates.AccountExpired => LogoutResponse.LogoutResultCodes.AccountExpired,
			ServerConnectorStates.MultipleConnection => LogoutResponse.LogoutResultCodes.MultipleConnection,
			ServerConnectorStates.Kicked => LogoutResponse.LogoutResultCodes.SessionKicked,
			ServerConnectorStates.ConnectionLost => LogoutResponse.LogoutResultCodes.SessionExpired,
			ServerConnectorStates.LoggedOut => LogoutResponse.LogoutResultCodes.Success,
			ServerConnectorStates.MaintenanceMode => LogoutResponse.LogoutResultCodes.MaintenanceMode,
			_ => throw new ArgumentOutOfRangeException(nameof(resultCode), resultCode, null),
		};
	}

	/// <summary>
	/// The model's Time is rebuilt from the wire ticks with the DateTime(long) constructor. A round
	/// trip through the reverse overload keeps the ticks but leaves Kind Unspecified.
	/// </summary>
	public static SystemMessage Convert(this SystemMessageValue msg) => new()
	{
		Id = msg.Id,
		Type = (SystemMessageTypes)msg.Type,
		Time = new(msg.Time),
		Author = msg.Author,
		Header = msg.Header,
		Message = msg.Message,
		Url = msg.Url,
		UrlDescription = msg.UrlDescription,
		AddApiKeyToUrl = msg.AddApiKeyToUrl,
		AddLocalizationToUrl = msg.AddLocalizationToUrl,
		SendToAmplitude = msg.SendToAmplitude,
		PromotionId = msg.PromotionId,
	};

	public static SystemMessageValue Convert(this SystemMessage msg)
	{
		DateTime time;
		SystemMessageValue smv = new()
		{
			Id = msg.Id,
			Type = (SystemMessageValue.SystemMessageTypes)msg.Type,
			Time = (time = msg.Time).Ticks,
			Author = msg.Author,
			Header = msg.Header,
			Message = msg.Message,
			AddApiKeyToUrl = msg.AddApiKeyToUrl,
			AddLocalizationToUrl = msg.AddLocalizationToUrl,
			SendToAmplitude = msg.SendToAmplitude,
			PromotionId = msg.PromotionId,
		};

		// Url and UrlDescription are assigned only when they are non-empty, so null or empty
		// strings never reach the wire message and those fields keep their defaults.
		if (!msg.Url.IsNullOrEmpty())
			smv.Url = msg.Url;
		if (!msg.UrlDescription.IsNullOrEmpty())
			smv.UrlDescription = msg.UrlDescription;
		return smv;
	}

	/// <summary>
	/// After the scalar copy, each supported market data type is converted with the overload below
	/// and appended to SupportedInstrumentTypes.
	/// </summary>
	public static ServerResponse Convert(this ServerDescription msg) => new ServerResponse()
	{
		Id = msg.Id,
		Type = (ServerResponse.ServerTypes)msg.Type,
		Name = msg.Name,
		EndPoint = msg.EndPoint,
		Priority = msg.Priority,
		IsCompressionSupported = msg.IsCompressionSupported,
	}.Set(v => v.SupportedInstrumentTypes.AddRange(msg.SupportedMarketDataTypes.Select(Convert)));

	/// <summary>
	/// The repeated fields are filled with AddRange into the value's own lists, each include list
	/// and its matching exclude list.
	/// </summary>
	public static SupportedMarketDataTypeValue Convert(this SupportedMarketDataType type) => new SupportedMarketDataTypeValue()
	{
		InstrumentType = (InstrumentResponse.InstrumentTypes)type.InstrumentType,
		MarketDataType = (SupportedMarketDataTypeValue.MarketDataTypes)type.MarketDataType,
	}.Set(v =>
	{
		v.Exchanges.AddRange(type.Exchanges);
		v.Instruments.AddRange(type.Instruments);
		v.Contracts.AddRange(type.Contracts);

		v.ExcludeExchanges.AddRange(type.ExcludeExchanges);
		v.ExcludeInstruments.AddRange(type.ExcludeInstruments);
		v.ExcludeContracts.AddRange(type.ExcludeContracts);
	});

	/// <summary>
	/// If the wire message never set MarketDataType, the result falls back to Level2 instead of
	/// casting the enum's default. The repeated lists are copied into new arrays, so the model does
	/// not share them with the message.
	/// </summary>
	public static SupportedMarketDataType Convert(this SupportedMarketDataTypeValue type) => new()
	{
		InstrumentType = (InstrumentTypes)type.InstrumentType,
		MarketDataType = type.MarketDataTypeSpecified ? (SubscriptionTypes)type.MarketDataType : SubscriptionTypes.Level2,

		Exchanges = type.Exchanges.ToArray(),
		Instruments = type.Instruments.ToArray(),
		Contracts = type.Contracts.ToArray(),

		ExcludeExchanges = type.ExcludeExchanges.ToArray(),
		ExcludeInstruments = type.ExcludeInstruments.ToArray(),
		ExcludeContracts = type.ExcludeContracts.ToArray(),
	};

	/// <summary>
	/// Each working time sends its days as integers and its start and end times as their Ticks
	/// values.
	/// </summary>
	public static ExchangeResponse Convert(this Exchange msg) => new ExchangeResponse()
	{
		Id = msg.Id,
		Code = msg.Code,
		ExchangeCode = msg.ExchangeCode,
		Name = msg.Name,
		CountryCode = msg.Country,
		TimeZone = msg.TimeZone,
		ConvertTradeTimeToLocal = msg.ConvertTradeTimeToLocal,
		FirstDayOfWeek = (int)msg.FirstDayOfWeek,
	}.Set(v => v.WorkingTimes.AddRange(msg.WorkingTimes.Select(c => new WorkingTimeResponse
	{
		StartDay = (int)c.StartDay,
		StartTime = c.StartTime.Ticks,
		EndDay = (int)c.EndDay,
		EndTime = c.EndTime.Ticks,
	})));

	/// <summary>
	/// A root group with a null ParentGroupId is sent as 0. Order is assigned only when the model
	/// has one, so an absent order stays unset on the message.
	/// </summary>
	public static InstrumentGroupResponse Convert(this InstrumentGroup msg) => new InstrumentGroupResponse()
	{
		Id = msg.Id,
		ParentId = msg.ParentGroupId ?? default,
		Name = msg.Name,
	}.Set(v =>
	{
		if (msg.Order is not null)
			v.Order = msg.Order.Value;
	});

	/// <summary>
	/// ExchangeId is read through msg.Exchange, so an instrument whose Exchange is null throws
	/// NullReferenceException here.
	/// </summary>
	public static InstrumentResponse Convert(this Instrument msg) => new()
	{
		Id = msg.Id,
		Group = msg.GroupId,

		Code = msg.Code,
		ExchangeId = msg.Exchange.Id,
		Name = msg.Name,

		Type = (InstrumentResponse.InstrumentTypes)msg.Type,

		DefaultScale = msg.DefaultScale,
	};

	/// <summary>
	/// The four size and cost values are cast to double for the wire format.
	/// </summary>
	public static ContractResponse Convert(this Contract msg) => new ContractResponse()
	{
		Id = msg.Id,
		InstrumentId = msg.InstrumentId,
		Code = msg.Code,

		TickSize = (double)msg.TickSize,
		TickCost = (double)msg.TickCost,
		MinLot = (double)msg.MinLot,
		LotSize = (double)msg.LotSize,
	}.Set(v =>
	{
		// Expiration is written only for contracts that have one, as its Ticks value.
		if (msg.Expiration is not null)
			v.Expiration = msg.Expiration.Value.Ticks;
	});

	public static CurrentContractResponse Convert(this CurrentContract msg) => new()
	{
		ContinuousId = msg.ContinuousId,
		CurrentId = msg.CurrentId,
	};
}
