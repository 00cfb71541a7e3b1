/*
 * A protobuf-net message holding a logon result, repeated password requests and an optional trader
 * agreement URL.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.ComponentModel;
namespace UserSession2
{
	[ProtoBuf.ProtoContract()]
	public class LogonRoutineServer : ProtoBuf.IExtensible
	{
		
		/// <summary>
		/// Keeps fields not declared here, created only when createIfMissing is true.
		/// </summary>
		private ProtoBuf.IExtension extensionObject;
		ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}
		private LogonResult logonResult;
		[global::ProtoBuf.ProtoMember(1, Name = @"logon_result")]
		public LogonResult LogonResult
		{
			get
			{
				return this.logonResult;
			}
			set
			{
				this.logonResult = value;
			}
		}
		/// <summary>
		/// No setter, so deserialization appends field 2 entries to this list.
		/// </summary>
		private readonly System.Collections.Generic.List<PasswordRequest> passwordRequests = new System.Collections.Generic.List<PasswordRequest>();
		[ProtoMember(2, Name = @"password_requests")]
		public System.Collections.Generic.List<PasswordRequest> PasswordRequests
		{
			get
			{
				return this.passwordRequests;
			}
		}
		private string traderAgreementUrl;
		[global::ProtoBuf.ProtoMember(3, Name = @"trader_agreement_url"), DefaultValue("")]
		public string TraderAgreementUrl
		{
			get
			{
				// Unset reads as empty while the backing field stays null.
				return traderAgreementUrl ?? string.Empty;
			}
			set
			{
				traderAgreementUrl = value;
			}
		}
		public bool ShouldSerializeTraderAgreementUrl()
		{
			// Only null skips serialization, so an explicitly set empty string is still written.
			return this.traderAgreementUrl != null;
		}

		public void ResetTraderAgreementUrl()
		{
			traderAgreementUrl = null;
		}
	}
}
