/*
 * Numbers collation attributes 0 through 7; kAttributeCount, 8, equals how many there are.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVColAttribute
	{
		kAttributeCount = 8,
		kNumericCollation = 7,
		kHiraganaQuaternaryMode = 6,
		kStrength = 5,
		kNormalizationMode = 4,
		kCaseLevel = 3,
		kCaseFirst = 2,
		kAlternateHandling = 1,
		kFrenchCollation = 0
	}
}
