using System;

namespace Support
{
    /// <summary>
    /// A value made by its producer on the first Eval and kept for later calls. A producer that
    /// throws leaves nothing cached, so the next Eval tries again.
    /// </summary>
    internal class CachedValue<T>
    {
        private readonly Func<T> _producer;
        private readonly object _lock = new object();
        private T _value;
        private bool _made;

        public CachedValue(Func<T> producer)
        {
            _producer = producer;
        }

        public T Eval()
        {
            lock (_lock)
            {
                if (!_made)
                {
                    _value = _producer();
                    _made = true;
                }
                return _value;
            }
        }
    }
}
