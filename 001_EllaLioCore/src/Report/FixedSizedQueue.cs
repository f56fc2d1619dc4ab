using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace EllaLio.Core.Report
{
    /// <summary>
    /// A thread-safe queue that keeps only the newest Limit items: enqueuing beyond the limit drops
    /// the oldest ones.
    /// </summary>
    public class FixedSizedQueue<T> : IEnumerable<T>
    {
        private readonly ConcurrentQueue<T> _Queue = new ConcurrentQueue<T>();
        private readonly object _Lock = new object();
        private T _Last;

        public int Limit { get; set; }

        public FixedSizedQueue(int limit)
        {
            Limit = limit;
        }

        public void Enqueue(T item)
        {
            lock (_Lock)
            {
                _Queue.Enqueue(item);
                _Last = item;
                while (_Queue.Count > Limit && _Queue.TryDequeue(out _)) { }
            }
        }

        /// <summary>
        /// The newest item, or default when the queue is empty.
        /// </summary>
        public T Last()
        {
            lock (_Lock)
            {
                return _Queue.IsEmpty ? default : _Last;
            }
        }

        public void Clear()
        {
            lock (_Lock)
            {
                _Queue.Clear();
                _Last = default;
            }
        }

        public int Count => _Queue.Count;

        public IEnumerator<T> GetEnumerator() => _Queue.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
