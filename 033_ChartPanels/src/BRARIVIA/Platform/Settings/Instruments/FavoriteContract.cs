/*
 * One favorite contract entry, which holds the contract as an optional numeric id or as an
 * optional ContractIdentifier, plus an integer Order.
 */
using BRARIVIA.Core.Models;

namespace BRARIVIA.Platform.Settings.Instruments;

public class FavoriteContract
{
	private long? contractId;

	private ContractIdentifier? contractIdentifier;

	private int order;

	public long? ContractId
	{
		get => contractId;
		set => contractId = value;
	}

	public ContractIdentifier? ContractIdentifier
	{
		get => contractIdentifier;
		set => contractIdentifier = value;
	}

	public int Order
	{
		get => order;
		set => order = value;
	}
}
