/*
 * Contract maps one row of the Contract table, linked to its Instrument through InstrumentId. From
 * the instrument's type it builds its display names, Name and ShortName. Futures names add an
 * expiration that GetExpiration rebuilds from the month and year in Code, anchored to the stored
 * Expiration. Identifier is built from Id on first read and then cached. It therefore needs a
 * non-zero Id before that read unless a value has been assigned.
 */
using System;
using OBVENO.DataFeedsCore;
using Utils.Common;
using Utils.Common.Database;
using LinqToDB.Mapping;
using Newtonsoft.Json;

namespace BRARIVIA.Core.Models
{
	/// <summary>
	/// Contract
	/// </summary>
	[Table("Contract")]
	public class Contract : IDatabaseEntity
	{
		/// <summary>
		/// Used for InstrumentId only while no Instrument object is attached.
		/// </summary>
		private long instrumentId;
		private Instrument instrument;
		private string securityCode;
		/// <summary>
		/// Null until assigned or first built by the Identifier getter.
		/// </summary>
		private ContractIdentifier? identifier;
		private long id;
		private string code;
		private DateTime? expiration;
		private decimal tickSize;
		private decimal tickCost;
		private decimal minLot;
		private decimal lotSize;
		private bool isDeleted;
		
		/// <summary>
		/// Contract identifier
		/// </summary>
		public ContractIdentifier Identifier
		{
			get
			{
				// Once created, the identifier is kept, so a later change of Id does not change
				// Identifier.
				if (!identifier.HasValue)
				{
					if (Id == 0)
						throw new InvalidOperationException("Unable to store instrument without id to new identifier");
					
					identifier = new ContractIdentifier(Id);
				}

				return identifier.Value;
			}
			set => identifier = value;
		}

		/// <summary>
		/// Идентификатор в базе данных
		/// </summary>
		[Column]
		[PrimaryKey]
		public long Id
		{
			get => id;
			set => id = value;
		}

		/// <summary>
		/// Идентификатор инструмента OBVENO
		/// </summary>
		[Column(CanBeNull = false)]
		public long InstrumentId
		{
			// An attached Instrument takes precedence over the stored key, keeping both in step.
			get => Instrument?.Id ?? instrumentId;
			set => instrumentId = value;
		}

		/// <summary>
		/// Инструмент
		/// </summary>
		[Association(ThisKey = "InstrumentId", OtherKey = "Id")]
		public Instrument Instrument
		{
			get => instrument;
			set
			{
				instrument = value;
				// Clearing Instrument with null also resets the stored key to 0.
				instrumentId = value?.Id ?? 0;
			}
		}

		/// <summary>
		/// Код
		/// </summary>
		[Column]
		public string Code
		{
			get => code;
			set => code = value;
		}

		/// <summary>
		/// Дата экспирации
		/// </summary>
		[Column]
		public DateTime? Expiration
		{
			get => expiration;
			set => expiration = value;
		}

		/// <summary>
		/// Размер тика
		/// </summary>
		[Column]
		public decimal TickSize
		{
			get => tickSize;
			set => tickSize = value;
		}

		/// <summary>
		/// Стоимость тика
		/// </summary>
		[Column]
		public decimal TickCost
		{
			get => tickCost;
			set => tickCost = value;
		}

		/// <summary>
		/// Минимальный объем
		/// </summary>
		[Column]
		public decimal MinLot
		{
			get => minLot;
			set => minLot = value;
		}

		/// <summary>
		/// Размер объема
		/// </summary>
		[Column]
		public decimal LotSize
		{
			get => lotSize;
			set => lotSize = value;
		}

		/// <summary>
		/// Признак удаленности
		/// </summary>
		[Column]
		public bool IsDeleted
		{
			get => isDeleted;
			set => isDeleted = value;
		}

		/// <summary>
		/// Наименование
		/// </summary>
		public string Name
		{
			get
			{
				switch (Type)
				{
					case InstrumentTypes.Unknown:
					case InstrumentTypes.UsStocks:
					case InstrumentTypes.RusStocks:
					case InstrumentTypes.RusCurrency:
					case InstrumentTypes.Forex:
					case InstrumentTypes.EuStocks:
					case InstrumentTypes.Indexes:
					case InstrumentTypes.RusPerpetualFutures:
						return GetCode();
					case InstrumentTypes.UsFutures:
					case InstrumentTypes.RusFutures:
                        // A continuous contract gives just the code, or an empty string if both
                        // names are null. A dated one joins the code with the expiration's
                        // year-month string, which is empty when Expiration is null.
                        return IsContinuos ? GetCode() ?? string.Empty : $"{GetCode()}-{GetExpirationString()}";

                    case InstrumentTypes.Crypto:
					case InstrumentTypes.CryptoFutures:
						return SecurityId;
				}

				// Any type not listed above, such as a new enum value, makes Name throw.
				throw new ArgumentOutOfRangeException(nameof(Type), Type, null);
			}
		}

		private string GetCode()
		{
			return Instrument?.Name ?? Code;
		}

		/// <summary>
		/// Имя без символа
		/// </summary>
		public string ShortName
		{
			get
			{
				switch (Type)
				{
					case InstrumentTypes.Unknown:
					case InstrumentTypes.UsStocks:
					case InstrumentTypes.RusStocks:
					case InstrumentTypes.RusCurrency:
					case InstrumentTypes.Forex:
					case InstrumentTypes.EuStocks:
					case InstrumentTypes.Indexes:
					case InstrumentTypes.RusPerpetualFutures:
						return GetCode();
					case InstrumentTypes.UsFutures:
					case InstrumentTypes.RusFutures:
						// The code itself is left out here, so continuous contracts read "CONT"
						// and dated ones read only their expiration.
						return IsContinuos ? "CONT" : GetExpirationString();

                    case InstrumentTypes.Crypto:
					case InstrumentTypes.CryptoFutures:
						return SecurityId;
				}

				throw new ArgumentOutOfRangeException(nameof(Type), Type, null);
			}
		}

		/// <summary>
		/// Код инструмента для подписки
		/// </summary>
		public string SecurityCode
		{
			// A null securityCode, whether unset or set to null, falls back to Code.
			get => securityCode ?? Code;
			set => securityCode = value;
		}

		/// <summary>
		/// Внутренний идентификатор инструмента
		/// </summary>
		public string SecurityId => SecurityCode + "-" + Instrument?.Exchange?.ExchangeCode;

		/// <summary>
		/// Является ли контракт непрерывным?
		/// </summary>
		public bool IsContinuos
		{
			get
			{
				// A futures contract counts as continuous when its own Code matches the
				// instrument's Code by CompareInvariant. Other types never count.
				if (Type is InstrumentTypes.RusFutures or InstrumentTypes.UsFutures)
					return Code.CompareInvariant(Instrument?.Code);
				return false;
			}
		}

		/// <summary>
		/// Тип контракта
		/// </summary>
		public InstrumentTypes Type => Instrument?.Type ?? InstrumentTypes.Unknown;

        /// <summary>
        /// Код биржи
        /// </summary>
        public string Exchange => Instrument?.ExchangeCode;

		private string GetExpirationString()
		{
            var date = GetExpiration();

            return date.HasValue ? $"{date:Y}" : string.Empty;
        }

        private DateTime? GetExpiration()
        {
            if (!Expiration.HasValue)
                return null;

            // Identifier throws for a contract with Id 0 and no identifier set, so such a contract keeps its stored expiration.
            if ((!identifier.HasValue && Id == 0) || Identifier.IsOuter())
                return Expiration;

			try
			{
                var initial = Expiration.Value;

                var (_, monthStr, yearStr) = Code.ToSecurityCodeInfo();

                if (monthStr.IsNullOrWhiteSpace() || yearStr.IsNullOrWhiteSpace())
                    return Expiration;

                var month = monthStr.ToMonth();

                // Code carries a short year, so 2000 is added. An unparseable year counts as 0
                // here.
                var year = yearStr.ToInt32().GetValueOrDefault() + 2000;

                // Example: stored expiration in 2031 and year string "1" gives 2001, which rises
                // to 2011, 2021 and then 2031.
                while (year < initial.Year)
                    year += 10;

                // The day is clamped to the target month, so day 31 becomes 28 for February 2031.
                var day = Math.Min(initial.Day, DateTime.DaysInMonth(year, month));

				return new DateTime(year, month, day);
			}
			catch
			{
                // Any failure while parsing Code or building the date keeps the stored Expiration.
                return Expiration;
            }
            
        }

        /// <summary>
        /// Преобразовать в строчное представление
        /// </summary>
        /// <returns>Строчное представление</returns>
        public override string ToString()
		{
			// Uses the raw Code, not Name, and an empty exchange part when no instrument is
			// attached.
			return $"{Code}-{Exchange}";
		}
	}
}
