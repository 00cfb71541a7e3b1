using OBVENO.DataFeedsCore;

namespace BRARIVIA.Bittrex.SystemMessages
{
	/// <summary>
	/// A search for securities, queued so that it runs after the markets already queued.
	/// </summary>
	internal sealed class SecuritySearchRequest : BaseResponse
	{
		private SecurityFilter filter;

		public SecuritySearchRequest() : base(MessageChanelTypes.SecurityFilter)
		{
		}

		public SecurityFilter GetFilter() => filter;

		public void Copy(SecurityFilter value) => filter = value;
	}

	/// <summary>
	/// A portfolio's currency and amount.
	/// </summary>
	internal sealed class CurrencyResponse : BaseResponse
	{
		private string currencyCode;
		private Currencies currency;
		private decimal amount;

		public CurrencyResponse() : base(MessageChanelTypes.Portfolio)
		{
		}

		public string GetCurrencyCode() => currencyCode;

		public void SetCurrencyCode(string value) => currencyCode = value;

		public Currencies GetCurrency() => currency;

		public void SetCurrency(Currencies value) => currency = value;

		public decimal GetAmount() => amount;

		public void SetAmount(decimal value) => amount = value;
	}
}
