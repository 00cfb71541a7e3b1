namespace BRARIVIA.Core.Models
{
	/// <summary>
	/// ContractSubscriptionResult
	/// </summary>
	public class ContractSubscriptionResult
	{
		/// <summary>
		/// Идентификатор контракта
		/// </summary>
		public long ContractId { get; set; }

		/// <summary>
		/// Result
		/// </summary>
		public ContractSubscriptionResults Result { get; set; }
	}
}
