/*
 * Type codes run from 0 through 32 with no gaps, so every int in that span maps to a member.
 * kTypeEmpty is 0 and is therefore the default value, and kTypeTimeStamp, 32, is the highest code.
 */
using fbl;
using System.Runtime.CompilerServices;
using V4NET;

namespace V4NET
{
	public enum EVFieldType
	{
		kTypeTimeStamp = 32,
		kTypeObjectsPtr = 31,
		kTypeObjectPtr = 30,
		kTypeOID = 29,
		kTypeRecID = 28,
		kTypeMovie = 27,
		kTypeSound = 26,
		kTypePicture = 25,
		kTypeText = 24,
		kTypeBLOB = 23,
		kTypeVarBinary = 22,
		kTypeFixedBinary = 21,
		kTypeVarChar = 20,
		kTypeString = 19,
		kTypeDateTime = 18,
		kTypeTime = 17,
		kTypeDate = 16,
		kTypeDecimal = 15,
		kTypeLDouble = 14,
		kTypeDouble = 13,
		kTypeFloat = 12,
		kTypeULLong = 11,
		kTypeLLong = 10,
		kTypeULong = 9,
		kTypeLong = 8,
		kTypeUMedium = 7,
		kTypeMedium = 6,
		kTypeUShort = 5,
		kTypeShort = 4,
		kTypeByte = 3,
		kTypeBoolean = 2,
		kTypeEnum = 1,
		kTypeEmpty = 0
	}
}
