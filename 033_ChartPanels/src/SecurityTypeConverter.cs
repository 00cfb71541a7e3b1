/*
 * Keeps Security items keyed by string and converts each item's SecType to and from its integer
 * text form. Values above the enum's defined range, and text that fails to parse, are logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using OBVENO.DataFeedsCore;
using Utils.Common.Logging;

[Guid("DBBF4835-315D-41A1-A678-93DEC388720F")]
internal sealed class SecurityTypeConverter : RunningMaxTracker<string, Security>, ISecurityRepository, IKeyedLookup<string, Security>, IItemCollection<Security>, IDataFeedBase, ILoggerSource
{
	/// <summary>
	/// Highest numeric value among the defined SecType members, computed once, so a cast from an
	/// undefined number can be spotted.
	/// </summary>
	private static readonly int MaxSecurityType = Enum.GetValues(typeof(SecType)).Cast<int>().Max();

	private readonly IDataStorage _storage;

	public SecurityTypeConverter(IEntityResolver resolver, IDataStorage storage) : base(resolver, 1)
	{
		_storage = storage;
		GetPropertyMapping<SecType>(s => s.Type).ConvertTo(delegate(Security s, SecType v)
		{
			int typeNumber = (int)v;
			if (typeNumber > MaxSecurityType)
			{
				this.LogInfo($"DataType name={s.SecurityId}, unhandled DataType=({v})");
			}

			// Writes the enum's integer, for example 3 becomes "3". An out-of-range value is
			// logged but still written.
			return typeNumber.ToString();
		}).ConvertFrom(delegate(Security s, string v)
		{
			int result;
			if (int.TryParse(v, out result))
			{
				return (SecType)result;
			}

			this.LogWarn("Not recognized " + s.SecurityId + " security type filter value," + " consider using Any security type always compatible");
			// Unparsable text gives the zero SecType value instead of throwing.
			return default(SecType);
		});
		LoggerName = "DataTypes";
	}

	public ICollection<Security> GetSecurities() => Items;
}
