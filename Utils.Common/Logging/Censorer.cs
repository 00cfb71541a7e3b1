namespace Utils.Common.Logging
{
	/// <summary>
	/// Hides secrets in text before it is logged.
	/// </summary>
	public static class Censorer
	{
		private const string Mask = "***";

		/// <summary>
		/// The text with every occurrence of the secret masked.
		/// </summary>
		public static string Censor(string secret, string text)
		{
			if (string.IsNullOrEmpty(secret) || text == null)
				return text;

			return text.Replace(secret, Mask);
		}

		/// <summary>
		/// The text with the second half of every occurrence of the secret masked, so the secret
		/// can still be told apart.
		/// </summary>
		public static string CensorHalf(string secret, string text)
		{
			if (string.IsNullOrEmpty(secret) || text == null)
				return text;

			return text.Replace(secret, secret.Substring(0, secret.Length / 2) + Mask);
		}
	}
}
