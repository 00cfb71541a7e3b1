/*
 * Wraps either a SecurityFilter or a bare security ID as an entity of type SecurityFilter. Each
 * constructor sets only one field, so GetFilter returns null for ID-built instances and SecurityId
 * is 0 for filter-built ones.
 */
using OBVENO.DataFeedsCore;
using BRARIVIA.Core;
using BRARIVIA.Core.Models;
using Utils.Common;

sealed class SecurityFilterEntity : IEntity
{
   private readonly SecurityFilter filter;

   private readonly long securityId;

   public SecurityFilterEntity([NotNull] SecurityFilter filter) : base()
   {
      this.filter = filter;
   }

   public SecurityFilterEntity(long securityId) : base()
   {
      this.securityId = securityId;
   }

   public EntityTypes EntityType
   {
      get
      {
         return EntityTypes.SecurityFilter;
      }
   }

   [NotNull]
   public SecurityFilter GetFilter()
   {
      return this.filter;
   }

   public long SecurityId
   {
      get
      {
         return this.securityId;
      }
   }
}
