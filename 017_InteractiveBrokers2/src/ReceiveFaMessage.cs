using System.Collections.Generic;
using BRARIVIA.InteractiveBrokers2;

/// <summary>
/// The advisor's data of one type; its allocation profiles are read from the data's XML.
/// </summary>
internal sealed class ReceiveFaMessage : IbMessage
{
	private readonly string _xml;

	public ReceiveFaMessage(string xml)
	{
		_xml = xml;
		MessageType = MessageTypes.ReceiveFa;
	}

	/// <summary>A document that is no list of allocations holds no profiles.</summary>
	public IEnumerable<AllocationProfile> GetProfiles()
		=> XmlHelper.ParseFAInformation<AllocationProfile>(_xml) ?? new List<AllocationProfile>();
}
