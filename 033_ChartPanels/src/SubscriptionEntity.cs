/*
 * Immutable record of a subscription of a given type on a contract, and whether that subscription
 * is active. All values are fixed at construction, and a null contract is rejected.
 */
using System;
using OBVENO.DataFeedsCore;
using BRARIVIA.Core.Models;

internal sealed class SubscriptionEntity : IEntity
{
  private readonly Contract contract;
  private readonly SubscriptionType subscriptionType;
  private readonly bool isActive;

  public SubscriptionEntity(Contract contract, SubscriptionType subscriptionType, bool isActive)
  {
    if ((object) contract == null)
      throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805327447));
    this.contract = contract;
    this.subscriptionType = subscriptionType;
    this.isActive = isActive;
  }

  public EntityTypes EntityType
  {
    get
    {
      // Same fixed EntityTypes value for every instance, independent of contract, type or active
      // flag.
      return (EntityTypes) (-14);
    }
  }

  public Contract Contract
  {
    get
    {
      return this.contract;
    }
  }

  public SubscriptionType GetSubscriptionType()
  {
    return this.subscriptionType;
  }

  public bool IsActive()
  {
    return this.isActive;
  }
}
