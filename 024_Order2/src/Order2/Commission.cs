/*
 * Carries a protobuf pair of a currency code and a commission amount. Both tags are required, so
 * each is written even when the amount is 0.
 */
using ProtoBuf;
using System.Runtime.CompilerServices;

namespace Order2
{
	[ProtoContract]
	public class Commission : IExtensible
	{
		private IExtension extensionObject;

		private string _commission_currency;

		private double _commission;

		IExtension IExtensible.GetExtensionObject(bool includePending)
		{
			return Extensible.GetExtensionObject(ref extensionObject, includePending);
		}

		[ProtoMember(1, IsRequired = true, Name = "commission_currency", DataFormat = DataFormat.Default)]
		public string CommissionCurrency
		{
			get
			{
				return _commission_currency;
			}
			set
			{
				_commission_currency = value;
			}
		}

		/// <summary>
		/// A double under the default data format goes on the wire as a fixed 64-bit value.
		/// </summary>
		[ProtoMember(2, IsRequired = true)]
		public double commission
		{
			get
			{
				return _commission;
			}
			set
			{
				_commission = value;
			}
		}
	}
}
