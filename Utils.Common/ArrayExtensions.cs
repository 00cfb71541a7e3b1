namespace Utils.Common
{
	using System;

	public static class ArrayExtensions
	{
		/// <summary>Runs the action on each item of the array, in order.</summary>
		public static void ForEach<T>(this T[] array, Action<T> action) => Array.ForEach(array, action);

		/// <summary>
		/// Whether <paramref name="signature"/> is the RSA (SHA-256, PKCS#1) signature of the data
		/// under the public key given as SubjectPublicKeyInfo bytes.
		/// </summary>
		public static bool CheckSign(this byte[] data, byte[] signature, byte[] publicKey)
		{
			if (signature == null)
				return false;
			using var rsa = System.Security.Cryptography.RSA.Create();
			rsa.ImportSubjectPublicKeyInfo(publicKey, out _);
			return rsa.VerifyData(data, signature, System.Security.Cryptography.HashAlgorithmName.SHA256, System.Security.Cryptography.RSASignaturePadding.Pkcs1);
		}
	}
}
