using OBVENO.DataFeedsCore;

namespace BRARIVIA.Core.Models
{
	/// <summary>
	/// ContractFilter
	/// </summary>
	public class ContractFilter
	{
		/// <summary>
		/// Идентификатор запроса
		/// </summary>
		public long RequestId { get; set; }
		
		/// <summary>
		/// Идентификатор инструмента
		/// </summary>
		public long InstrumentId { get; set; }

		/// <summary>
		/// Идентификатор контракта
		/// </summary>
		public long ContractId { get; set; }

		/// <summary>
		/// Код
		/// </summary>
		public string Code { get; set; }

		/// <summary>
		/// Код биржи
		/// </summary>
		public string Exchange { get; set; }

		/// <summary>
		/// Тип инструмента
		/// </summary>
		public InstrumentTypes Type { get; set; }

		/// <summary>
		/// ToString
		/// </summary>
		/// <returns>Текстовое представление</returns>
		public override string ToString()
		{
			// Used in log text; RequestId and InstrumentId are left out.
			return $"ContractId = {ContractId}, Code = {Code}, ExchangeCode = {Exchange}, InstrumentType = {Type}";
		}
	}
}
