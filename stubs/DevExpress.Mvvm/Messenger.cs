// Stand-in for DevExpress.Mvvm.Messenger and IMessenger (DevExpress MVVM framework):
// delivers each message sent to the recipients registered for its type (and token).
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Mvvm
{
    public interface IMessenger
    {
        void Register<TMessage>(object recipient, object token, bool receiveInheritedMessages, Action<TMessage> action);
        void Send<TMessage>(TMessage message, Type messageTargetType, object token);
        void Unregister(object recipient);
        void Unregister<TMessage>(object recipient, object token, Action<TMessage> action);
    }

    public static class MessengerExtensions
    {
        public static void Register<TMessage>(this IMessenger messenger, object recipient, Action<TMessage> action)
        {
            messenger.Register(recipient, null, false, action);
        }

        public static void Register<TMessage>(this IMessenger messenger, object recipient, bool receiveInheritedMessages, Action<TMessage> action)
        {
            messenger.Register(recipient, null, receiveInheritedMessages, action);
        }

        public static void Register<TMessage>(this IMessenger messenger, object recipient, object token, Action<TMessage> action)
        {
            messenger.Register(recipient, token, false, action);
        }

        public static void Send<TMessage>(this IMessenger messenger, TMessage message)
        {
            messenger.Send(message, null, null);
        }

        public static void Send<TMessage>(this IMessenger messenger, TMessage message, object token)
        {
            messenger.Send(message, null, token);
        }

        public static void Unregister<TMessage>(this IMessenger messenger, object recipient)
        {
            messenger.Unregister<TMessage>(recipient, null, null);
        }

        public static void Unregister<TMessage>(this IMessenger messenger, object recipient, Action<TMessage> action)
        {
            messenger.Unregister(recipient, null, action);
        }
    }

    public class Messenger : IMessenger
    {
        private sealed class Registration
        {
            public object Recipient;
            public object Token;
            public bool ReceiveInherited;
            public Type MessageType;
            public Delegate Action;
        }

        private static IMessenger defaultMessenger;
        /// <summary>
        /// Registrations hold the recipient and its action by strong reference, so a registered
        /// recipient stays reachable until an Unregister call removes it. DevExpress's Messenger
        /// keeps weak references by default, so there a recipient that nothing else references can
        /// be collected without unregistering.
        /// </summary>
        private readonly List<Registration> registrations = new List<Registration>();
        private readonly object sync = new object();

        public static IMessenger Default
        {
            get => defaultMessenger ??= new Messenger();
            set => defaultMessenger = value;
        }

        public virtual void Register<TMessage>(object recipient, object token, bool receiveInheritedMessages, Action<TMessage> action)
        {
            if (recipient == null)
                throw new ArgumentNullException(nameof(recipient));
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            lock (sync)
                registrations.Add(new Registration
                {
                    Recipient = recipient,
                    Token = token,
                    ReceiveInherited = receiveInheritedMessages,
                    MessageType = typeof(TMessage),
                    Action = action,
                });
        }

        public virtual void Send<TMessage>(TMessage message, Type messageTargetType, object token)
        {
            Type messageType = message?.GetType() ?? typeof(TMessage);
            Registration[] targets;
            lock (sync)
                targets = registrations.Where(r =>
                    (r.MessageType == messageType || (r.ReceiveInherited && r.MessageType.IsAssignableFrom(messageType)))
                    && Equals(r.Token, token)
                    && (messageTargetType == null || messageTargetType.IsInstanceOfType(r.Recipient))).ToArray();
            foreach (Registration r in targets)
                r.Action.DynamicInvoke(message);
        }

        public virtual void Unregister(object recipient)
        {
            lock (sync)
                registrations.RemoveAll(r => ReferenceEquals(r.Recipient, recipient));
        }

        public virtual void Unregister<TMessage>(object recipient, object token, Action<TMessage> action)
        {
            lock (sync)
                registrations.RemoveAll(r => ReferenceEquals(r.Recipient, recipient)
                    && typeof(TMessage).IsAssignableFrom(r.MessageType)
                    && (token == null || Equals(r.Token, token))
                    && (action == null || Equals(r.Action, action)));
        }
    }
}
