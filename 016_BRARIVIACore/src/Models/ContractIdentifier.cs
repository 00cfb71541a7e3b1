using System;
using Newtonsoft.Json;

namespace BRARIVIA.Core.Models
{
	/// <summary>
	/// ContractIdentifier
	/// </summary>
	[Serializable]
	public readonly struct ContractIdentifier
	{
		/// <summary>
		/// At least one of the two fields is set by every constructor; the default struct value
		/// leaves both empty.
		/// </summary>
		readonly long? obvenoId;
		readonly string stringId;

		/// <summary>
		/// ContractIdentifier
		/// </summary>
		/// <param name="obvenoId">Идентификатор OBVENO</param>
		public ContractIdentifier(long obvenoId)
		{
			this.obvenoId = obvenoId;
			stringId = null;
		}
		
		/// <summary>
		/// ContractIdentifier
		/// </summary>
		/// <param name="securityId">Строковый идентификатор</param>
		public ContractIdentifier(string securityId)
		{
			// Blank and whitespace-only strings are rejected, not only null.
			if (string.IsNullOrWhiteSpace(securityId))
				throw new ArgumentNullException("Для ContractIdentifier требуется указать obvenoId или stringId");

			this.obvenoId = null;
			stringId = securityId;
		}

		[JsonConstructor]
		public ContractIdentifier(long? obvenoId, string stringId)
		{
			// Unlike the string constructor, this accepts an empty or whitespace string as long as
			// it is not null.
			if (!obvenoId.HasValue && stringId == null)
				throw new InvalidOperationException();

			this.obvenoId = obvenoId;
			this.stringId = stringId;
		}

		/// <summary>
		/// Идентификатор OBVENO
		/// </summary>
		public long? ObvenoId => obvenoId;

		/// <summary>
		/// Строковый идентификатор
		/// </summary>
		public string StringId => stringId;

		/// <summary>
		/// Неизвестный идентификатор контракта
		/// </summary>
		/// <returns>Признак неизвестного контракта</returns>
		public bool IsOuter() => !obvenoId.HasValue && stringId != null;

		#region IEquatable

		/// <inheritdoc/>
		public bool Equals(ContractIdentifier other) => obvenoId == other.obvenoId && stringId == other.stringId;

		/// <inheritdoc/>
		public override bool Equals(object obj) => obj is ContractIdentifier contract && Equals(contract);

        /// <inheritdoc/>
		public override int GetHashCode()
		{
			unchecked
			{
				// Multiplying by 397 keeps an OBVENO id and a string id with equal hashes from
				// cancelling out; unchecked lets the product wrap.
				return (obvenoId.HasValue ? obvenoId.GetHashCode() * 397 : 0) ^ (stringId != null ? stringId.GetHashCode() : 0);
			}
		}

		/// <summary>
		/// Оператор ==
		/// </summary>
		/// <param name="left">left</param>
		/// <param name="right">right</param>
		/// <returns>Результат</returns>
		public static bool operator == (ContractIdentifier left, ContractIdentifier right) => left.Equals(right);

		/// <summary>
		/// Оператор !=
		/// </summary>
		/// <param name="left">left</param>
		/// <param name="right">right</param>
		/// <returns>Результат</returns>
		public static bool operator != (ContractIdentifier left, ContractIdentifier right) => !left.Equals(right);

		#endregion IEquatable

		/// <inheritdoc/>
		public override string ToString()
		{
            if (obvenoId.HasValue)
				return $"obvenoId:{obvenoId}";

			if (stringId != null)
				return $"obvenoId:{stringId}";

			return base.ToString();
		}
	}
}
