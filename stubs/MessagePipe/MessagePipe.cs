// Stand-in for MessagePipe: one in-process broker per message type behind IPublisher<T> and ISubscriber<T>,
// bound in the container with BindMessageBroker, and DisposableBag to end subscriptions together.
using System;
using System.Collections.Generic;
using System.Linq;
using Zenject;

namespace MessagePipe
{
    public interface IPublisher<in T>
    {
        void Publish(T message);
    }

    public interface ISubscriber<out T>
    {
        IDisposable Subscribe(Action<T> handler);
    }

    public sealed class MessageBroker<T> : IPublisher<T>, ISubscriber<T>
    {
        private readonly List<Action<T>> _handlers = new List<Action<T>>();

        public void Publish(T message)
        {
            foreach (var handler in _handlers.ToList()) handler(message);
        }

        public IDisposable Subscribe(Action<T> handler)
        {
            _handlers.Add(handler);
            return new Subscription(() => _handlers.Remove(handler));
        }
    }

    internal sealed class Subscription : IDisposable
    {
        private Action _dispose;

        public Subscription(Action dispose) => _dispose = dispose;

        public void Dispose()
        {
            _dispose?.Invoke();
            _dispose = null;
        }
    }

    public static class DisposableBag
    {
        public static DisposableBagBuilder CreateBuilder() => new DisposableBagBuilder();
    }

    public sealed class DisposableBagBuilder
    {
        private readonly List<IDisposable> _items = new List<IDisposable>();

        public void Add(IDisposable disposable) => _items.Add(disposable);

        public IDisposable Build()
        {
            var items = _items.ToList();
            return new Subscription(() => items.ForEach(d => d.Dispose()));
        }
    }

    public static class DisposableBagExtensions
    {
        public static void AddTo(this IDisposable disposable, DisposableBagBuilder builder) => builder.Add(disposable);
    }

    /// <summary>
    /// Binding takes no MessagePipe options here, while MessagePipe's Zenject binding needs the
    /// options object returned by BindMessagePipe.
    /// </summary>
    public static class ContainerExtensions
    {
        /// <summary>Binds one broker for T under IPublisher&lt;T&gt; and ISubscriber&lt;T&gt;.</summary>
        public static DiContainer BindMessageBroker<T>(this DiContainer container) => container.BindInstance(new MessageBroker<T>());
    }
}
