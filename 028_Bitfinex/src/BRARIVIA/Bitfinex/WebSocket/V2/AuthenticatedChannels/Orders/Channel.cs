/*
 * Builds outgoing order commands for the authenticated orders channel. A caller-supplied action
 * fills a new-order or cancel request, and a shared helper wraps that request in a four-slot
 * command array.
 */
using BRARIVIA.Bitfinex.SystemMessages;
using System;

namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Orders
{
    class Channel : PrivateDataChannel<Update, Snapshot, ConverterUpdate, ConverterSnapshot>
    {
        public Channel() : base(MessageChannelTypes.OrdersSnapshot, MessageChannelTypes.OrderUpdate, "os", "on", "ou", "oc")
        {
        }

        public object[] CreateNewRequestArray(Action<NewOrderRequestRaw> filler)
        {
            if (filler == null) throw new ArgumentNullException(nameof(filler));
            var request = new NewOrderRequestRaw();
            // The filler runs before wrapping, so any field it leaves unset keeps its default. For
            // a cancel, a null Id or ClientId is left out of the JSON.
            filler(request);
            return InternalCreateCommandArray(request);
        }

        public object[] CreateCancelRequestArray(Action<CancelOrderRequest> filler)
        {
            if (filler == null) throw new ArgumentNullException(nameof(filler));
            var request = new CancelOrderRequest();
            filler(request);
            return InternalCreateCommandArray(request);
        }

        static object[] InternalCreateCommandArray(OrderRequestBase request)
        {
            // Slot 2 is never set and stays null. Slot 1 takes "on" or "oc" from the request's
            // constructor, and slot 3 holds the request object itself.
            object[] package = new object[4];
            package[0] = 0; //always 0
            package[1] = request.CommandName;
            package[3] = request;
            return package;
        }
    }
}
