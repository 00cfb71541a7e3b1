/*
 * Pairs a sender id with a target id, both required non-null and settable only inside the class.
 * Equals and GetHashCode are not overridden, so the Id number in ToString depends on the instance,
 * not on the two strings.
 */
using System;

namespace OBVENO.FixServer
{
    public class ClientId
    {
        #region Public methods

        public ClientId(string senderId, string targetId)
        {
            if (senderId == null) throw new ArgumentNullException(nameof(senderId));
            if (targetId == null) throw new ArgumentNullException(nameof(targetId));

            SenderId = senderId;
            TargetId = targetId;
        }

        #endregion

        #region Public properties

        public string SenderId { get; private set; }

        public string TargetId { get; private set; }

        #endregion

        public override string ToString()
        {
            return $"Id{GetHashCode()}[{SenderId}=>{TargetId}]";
        }
    }
}
