// Stand-in for MvvmCross (not served here): the messenger plugin: typed publish/subscribe.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MvvmCross.Plugin.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; private set; }
    }

    public sealed class MvxSubscriptionToken
    {
        internal MvxSubscriptionToken(Type messageType, Guid id)
        {
            MessageType = messageType;
            Id = id;
        }

        internal Type MessageType { get; }
        internal Guid Id { get; }
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    public class MvxMessengerHub : IMvxMessenger
    {
        private readonly object _Lock = new object();
        private readonly Dictionary<Type, Dictionary<Guid, Action<object>>> _Subscriptions = new Dictionary<Type, Dictionary<Guid, Action<object>>>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
        {
            var token = new MvxSubscriptionToken(typeof(TMessage), Guid.NewGuid());
            lock (_Lock)
            {
                if (!_Subscriptions.TryGetValue(typeof(TMessage), out var list))
                    _Subscriptions[typeof(TMessage)] = list = new Dictionary<Guid, Action<object>>();
                // Subscriptions are held by strong references and can never be removed in this
                // stub. MvvmCross holds them weakly by default, and its token is disposable and
                // ends the subscription when disposed.
                list[token.Id] = m => deliveryAction((TMessage)m);
            }
            return token;
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            List<Action<object>> actions;
            lock (_Lock)
            {
                actions = _Subscriptions.Where(s => s.Key.IsAssignableFrom(message.GetType()))
                                        .SelectMany(s => s.Value.Values).ToList();
            }
            foreach (var action in actions)
                action(message);
        }
    }
}
