/*
 * kTertiary and kDefaultStrength share the value 2, so they compare equal at runtime.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVColAttributeValue
	{
		kUpperFirst = 25,
		kLowerFirst = 24,
		kNonIgnorable = 21,
		kShifted = 20,
		kON = 17,
		kOFF = 16,
		kIdentical = 15,
		kQuaternary = 3,
		kDefaultStrength = 2,
		kTertiary = 2,
		kSecondary = 1,
		kPrimary = 0,
		kDefault = -1
	}
}
