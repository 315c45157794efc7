using System;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// A value made on first use by its factory (thread-safe, made once), or given ready.
    /// With neither, Value is the type's default.
    /// </summary>
    internal class DeferredValue<T>
    {
        private readonly object _lock = new object();
        private Func<T> _factory;
        private T _value;
        private bool _made;

        public DeferredValue()
        {
        }

        public DeferredValue(Func<T> factory)
        {
            _factory = factory;
        }

        /// <summary>A value made by a Util.Function&lt;T&gt; (or any delegate of no arguments returning T).</summary>
        public DeferredValue(Delegate factory)
        {
            _factory = () => (T)factory.DynamicInvoke();
        }

        public DeferredValue(T value)
        {
            _value = value;
            _made = true;
        }

        public bool IsValueCreated
        {
            get { return _made; }
        }

        public T Value
        {
            get
            {
                if (!_made)
                {
                    lock (_lock)
                    {
                        if (!_made)
                        {
                            if (_factory != null)
                                _value = _factory();
                            _factory = null;
                            _made = true;
                        }
                    }
                }
                return _value;
            }
        }
    }
}
