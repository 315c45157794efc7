/*
 * Runs a caller-supplied callback only when the condition is false, so the callback alone decides
 * what a failed check does. Every overload tests the condition the same way.
 */
namespace Support {
    internal class ConditionGuard {
        public static void Require(bool condition, Callback callback) {
            if (!condition) {
                callback();
            }
        }

        public static void Require(bool condition, string message, Callback callback) {
            if (!condition) {
                callback();
            }
        }

        public static void Require(bool condition, string message, string details, Callback callback) {
            if (!condition) {
                callback();
            }
        }

        public delegate void Callback();
    }
}
