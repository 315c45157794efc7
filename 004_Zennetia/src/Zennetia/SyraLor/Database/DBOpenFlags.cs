/*
 * Bit flags for opening a database; each member holds its own bit, so callers combine them with
 * bitwise OR.
 */
using System;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Database
{
    [Flags]
	[Unobfuscated]
	enum DBOpenFlags
	{
		OPEN_READONLY = 0x00000001,
		OPEN_READWRITE = 0x00000002,
		OPEN_CREATE = 0x00000004,
		OPEN_DELETEONCLOSE = 0x00000008,
		OPEN_EXCLUSIVE = 0x00000010,
        /// <summary>
        /// Values jump from 0x10 to 0x100, leaving bits 0x20 through 0x80 unassigned.
        /// </summary>
        OPEN_MAIN_DB = 0x00000100,
        OPEN_TEMP_DB = 0x00000200,
        OPEN_TRANSIENT_DB = 0x00000400,
        OPEN_MAIN_JOURNAL = 0x00000800,
        OPEN_TEMP_JOURNAL = 0x00001000,
        OPEN_SUBJOURNAL = 0x00002000,
        OPEN_MASTER_JOURNAL = 0x00004000
    }
}
