// Stand-in for the Ecng libraries (Ecng.Common, Ecng.Serialization): only the members 030 and 036 call.
namespace Ecng.Common
{
	using System;
	using System.Security;
	using System.Threading;

	/// <summary>Hands out the ids of transactions; a subclass says where they come from.</summary>
	public abstract class IdGenerator
	{
		public abstract long GetNextId();
	}

	/// <summary>A lock object.</summary>
	public class SyncObject
	{
	}

	public static class Strings
	{
		/// <summary>This machine's loopback address with the default port of the FIX gateway.</summary>
		public const string Localhost = "127.0.0.1:5001";
	}

	public static class StringHelper
	{
		public static bool IsEmpty(this string value) => string.IsNullOrEmpty(value);

		public static bool IsEmptyOrWhiteSpace(this string value) => string.IsNullOrWhiteSpace(value);

		public static SecureString ToSecureString(this string value)
		{
			var secure = new SecureString();
			foreach (var c in value ?? string.Empty)
				secure.AppendChar(c);
			secure.MakeReadOnly();
			return secure;
		}
	}

	public static class ThreadingHelper
	{
		public static Thread Thread(Action action) => new Thread(() => action()) { IsBackground = true };

		public static Thread Launch(this Thread thread)
		{
			thread.Start();
			return thread;
		}
	}
}

namespace Ecng.Serialization
{
	/// <summary>Namespace only: 030 imports it and calls nothing of it.</summary>
	internal static class NamespaceHolder
	{
	}
}
