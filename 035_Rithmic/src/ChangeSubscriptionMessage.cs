/*
 * Carries a request to move one security from one subscription type to another through the Rithmic
 * message flow. The constructor rejects a null security and stores both types, and the getters and
 * ToString expose them, with the type being removed reported as the secondary one.
 */
#nullable enable

using System;
using OBVENO.DataFeedsCore;
using BRARIVIA.Rithmic;
using RSubscriptionType = OBVENO.DataFeedsCore.SubscriptionType;

internal sealed class ChangeSubscriptionMessage : RithmicMessage
{
	#region Public properties

	public Security GetSecurity()
	{
		return security;
	}
	
	public RSubscriptionType GetSubscriptionType()
	{
		return addSubscription;
	}
	
	/// <summary>
	/// Returns the type being dropped, which ToString prints before the arrow.
	/// </summary>
	public RSubscriptionType GetSecondarySubscriptionType()
	{
		return removeSubscription;
	}

	#endregion

	#region Constructors

	public ChangeSubscriptionMessage(Security security, RSubscriptionType addSubscription, RSubscriptionType removeSubscription) : base(MessageTypes.ChangeSubscription)
	{
		if (security is null)
		{
			// A null security is rejected here, before any field is assigned.
			throw new ArgumentException(nameof(security));
		}
		
		this.security = security;
		this.removeSubscription = removeSubscription;
		this.addSubscription = addSubscription;
	}

	#endregion

	#region Private members

	private readonly Security security;
	private readonly RSubscriptionType addSubscription;
	private readonly RSubscriptionType removeSubscription;

	#endregion

	#region Overrides

	public override string ToString()
	{
		// Reads as security, old type, arrow, then new type.
		return $"{GetSecurity()} {GetSecondarySubscriptionType()} => {GetSubscriptionType()}";
	}

	#endregion

}
