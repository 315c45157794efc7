/*
 * Event arguments carrying a single value of type T in a public field.
 */
namespace Support {
    using System;
    internal class ValueEventArgs<T> : EventArgs {
        public T Value;
    }
}
