/*
 * Wraps a native package object and forwards each call to a Module1.TVPackage_* function with the
 * held pointer first. The constructor gives the wrapper a 4-byte block from Module1.@new.
 * SetCorePointer and Dispose release pointers through the general Module1.delete. Many operations
 * come in pairs: the overload without a package ID passes -1, and the other passes the caller's
 * iPackageID. String arguments are converted with ConvertStringToChar, used for one native call
 * and then freed; string results come back through ConvertCharToString.
 */
using System;
using System.Runtime.InteropServices;

namespace RALVEVEX
{
	public class TVPackage : System.IDisposable
	{
		/// <summary>
		/// Points either at the 4-byte block from the constructor or at a pointer given later
		/// through SetCorePointer; ReleaseCore resets it to null.
		/// </summary>
		private unsafe CTVPackage* pPackage;

		/// <summary>
		/// Allocates a 4-byte block with Module1.@new, which covers the int at offset 0 that
		/// GetIndex reads and SetIndex writes.
		/// </summary>
		public unsafe TVPackage()
		{
            CTVPackage* ptr = (CTVPackage*)Module1.@new(4u);
			this.pPackage = ptr;
		}

		/// <summary>
		/// The held pointer, including the constructor's block, goes to Module1.delete before pCore
		/// is stored, so pCore must not be the pointer already held.
		/// </summary>
		public unsafe void SetCorePointer(CTVPackage* pCore)
		{
			if (this.pPackage != null)
			{
                Module1.delete(this.pPackage);
			}
			this.pPackage = pCore;
		}

		/// <summary>
		/// The wrapper keeps ownership; the pointer is released by Dispose or by the next
		/// SetCorePointer.
		/// </summary>
		public unsafe CTVPackage* GetCorePointer()
		{
			return this.pPackage;
		}

		public unsafe int GetIndex()
		{
			return *(int*)this.pPackage;
		}

		public unsafe void SetIndex(int iIndex)
		{
			*(int*)this.pPackage = iIndex;
		}

		/// <summary>
		/// Converts the name, forwards it, and returns the native int result unchanged; OpenPackage
		/// follows the same steps.
		/// </summary>
		public unsafe int CreatePackage(string sPackageName)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sPackageName);
			int result = Module1.TVPackage_CreatePackage(this.pPackage, ptr);
			if (ptr != null)
			{
				Module1.delete(ptr);
			}
			return result;
		}

		public unsafe int OpenPackage(string sPackageName)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sPackageName);
			int result = Module1.TVPackage_OpenPackage(this.pPackage, ptr);
			if (ptr != null)
			{
				Module1.delete(ptr);
			}
			return result;
		}

		/// <summary>
		/// ClosePackage targets one iPackageID, while CloseAllPackages takes no ID.
		/// </summary>
		public unsafe void ClosePackage(int iPackageID)
		{
			Module1.TVPackage_ClosePackage(this.pPackage, iPackageID);
		}

		public unsafe void CloseAllPackages()
		{
			Module1.TVPackage_CloseAllPackages(this.pPackage);
		}

		/// <summary>
		/// Overloads without iPackageID pass -1 for it, so GetFile(name) makes the same native call
		/// as GetFile(name, -1).
		/// </summary>
		public unsafe string GetFile(string sSourceFilename)
		{
			// result starts as null and is replaced by whatever ConvertCharToString produces from
			// the native pointer.
			string result = null;
			sbyte* ptr = Module1.ConvertStringToChar(sSourceFilename);
			 result = Module1.ConvertCharToString(Module1.TVPackage_GetFile(this.pPackage, ptr, -1));
			if (ptr != null)
			{
				Module1.delete(ptr);
			}
			return result;
		}

		public unsafe string GetFile(string sSourceFilename, int iPackageID)
		{
			string result = null;
			sbyte* ptr = Module1.ConvertStringToChar(sSourceFilename);
            result = Module1.ConvertCharToString(Module1.TVPackage_GetFile(this.pPackage, ptr, iPackageID));
			if (ptr != null)
			{
				Module1.delete(ptr);
			}
			return result;
		}

		/// <summary>
		/// Same steps as GetFile, but the native pointer comes from TVPackage_GetFileBuffer and is
		/// also turned into a string by ConvertCharToString.
		/// </summary>
		public unsafe string GetFileBuffer(string sSourceFilename)
		{
			string result = null;
			sbyte* ptr = Module1.ConvertStringToChar(sSourceFilename);
			result = Module1.ConvertCharToString(Module1.TVPackage_GetFileBuffer(this.pPackage, ptr, -1));
			if (ptr != null)
			{
				Module1.delete(ptr);
			}
			return result;
		}

		public unsafe string GetFileBuffer(string sSourceFilename, int iPackageID)
		{
			string result = null;
			sbyte* ptr = Module1.ConvertStringToChar(sSourceFilename);
			result = Module1.ConvertCharToString(Module1.TVPackage_GetFileBuffer(this.pPackage, ptr, iPackageID));
			if (ptr != null)
			{
				Module1.delete(ptr);
			}
			return result;
		}

		/// <summary>
		/// The int from TVPackage_GetFileIndex is returned unchanged; with no iPackageID, -1 is
		/// sent.
		/// </summary>
		public unsafe int GetFileIndex(string sSourceFilename)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sSourceFilename);
			int result = Module1.TVPackage_GetFileIndex(this.pPackage, ptr, -1);
			if (ptr != null)
			{
				Module1.delete(ptr);
			}
			return result;
		}

		public unsafe int GetFileIndex(string sSourceFilename, int iPackageID)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sSourceFilename);
			int result = Module1.TVPackage_GetFileIndex(this.pPackage, ptr, iPackageID);
			if (ptr != null)
			{
				Module1.delete(ptr);
			}
			return result;
		}

		/// <summary>
		/// Two buffers are made, source then destination, and both stay alive until the native
		/// extract returns.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool ExtractFile(string sSourceFilename, string sDestinationFile)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sSourceFilename);
			sbyte* ptr2 = Module1.ConvertStringToChar(sDestinationFile);
			bool result = Module1.TVPackage_ExtractFile(this.pPackage, ptr, ptr2, -1);
			// Buffers are freed in reverse order of creation, each only if ConvertStringToChar
			// returned one.
			if (ptr2 != null)
			{
				Module1.delete(ptr2);
			}
			if (ptr != null)
			{
				Module1.delete(ptr);
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool ExtractFile(string sSourceFilename, string sDestinationFile, int iPackageID)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sSourceFilename);
			sbyte* ptr2 = Module1.ConvertStringToChar(sDestinationFile);
			bool result = Module1.TVPackage_ExtractFile(this.pPackage, ptr, ptr2, iPackageID);
			if (ptr2 != null)
			{
				Module1.delete(ptr2);
			}
			if (ptr != null)
			{
				Module1.delete(ptr);
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool FileExists(string sFilename)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sFilename);
			bool result = Module1.TVPackage_FileExists(this.pPackage, ptr, -1);
			if (ptr != null)
			{
				Module1.delete(ptr);
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool FileExists(string sFilename, int iPackageID)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sFilename);
			bool result = Module1.TVPackage_FileExists(this.pPackage, ptr, iPackageID);
			if (ptr != null)
			{
				Module1.delete(ptr);
			}
			return result;
		}

		public unsafe void SetCheckCRC32([MarshalAs(UnmanagedType.U1)] bool bCheckCRC32)
		{
			Module1.TVPackage_SetCheckCRC32(this.pPackage, bCheckCRC32);
		}

		/// <summary>
		/// AddFile has no overload without iPackageID, so callers always name the target package.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool AddFile(string sSourceFilename, string sPackFilename, int iPackageID)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sSourceFilename);
			sbyte* ptr2 = Module1.ConvertStringToChar(sPackFilename);
			bool result = Module1.TVPackage_AddFile(this.pPackage, ptr, ptr2, iPackageID);
			if (ptr2 != null)
			{
				Module1.delete(ptr2);
			}
			if (ptr != null)
			{
				Module1.delete(ptr);
			}
			return result;
		}

		/// <summary>
		/// The password string is converted to a native buffer and freed right after
		/// TVPackage_SetArchivePassword returns.
		/// </summary>
		public unsafe void SetArchivePassword(string cPassword)
		{
			sbyte* ptr = Module1.ConvertStringToChar(cPassword);
			Module1.TVPackage_SetArchivePassword(this.pPackage, ptr, -1);
			if (ptr != null)
			{
				Module1.delete(ptr);
			}
		}

		public unsafe void SetArchivePassword(string cPassword, int iPackageID)
		{
			sbyte* ptr = Module1.ConvertStringToChar(cPassword);
			Module1.TVPackage_SetArchivePassword(this.pPackage, ptr, iPackageID);
			if (ptr != null)
			{
				Module1.delete(ptr);
			}
		}

		/// <summary>
		/// CleanUp() sends -1 as the package ID, matching the other ID-less overloads.
		/// </summary>
		public unsafe void CleanUp()
		{
			Module1.TVPackage_CleanUp(this.pPackage, -1);
		}

		public unsafe void CleanUp(int iPackageID)
		{
			Module1.TVPackage_CleanUp(this.pPackage, iPackageID);
		}

		public unsafe int GetFileCount()
		{
			return Module1.TVPackage_GetFileCount(this.pPackage, -1);
		}

		public unsafe int GetFileCount(int iPackageID)
		{
			return Module1.TVPackage_GetFileCount(this.pPackage, iPackageID);
		}

		/// <summary>
		/// GetFileName, GetFileSize and GetFileProtected take the package ID first and the file
		/// index second, the reverse of the order used by the methods that take a file name and an
		/// ID.
		/// </summary>
		public unsafe string GetFileName(int iPackageID, int iFileIndex)
		{
			return Module1.ConvertCharToString(Module1.TVPackage_GetFileName(this.pPackage, iPackageID, iFileIndex));
		}

		public unsafe int GetFileSize(int iPackageID, int iFileIndex)
		{
			return Module1.TVPackage_GetFileSize(this.pPackage, iPackageID, iFileIndex);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool GetFileProtected(int iPackageID, int iFileIndex)
		{
			return Module1.TVPackage_GetFileProtected(this.pPackage, iPackageID, iFileIndex);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool RemoveFile(string sFilename)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sFilename);
			bool result = Module1.TVPackage_RemoveFile(this.pPackage, ptr, -1);
			if (ptr != null)
			{
				Module1.delete(ptr);
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool RemoveFile(string sFilename, int iPackageID)
		{
			sbyte* ptr = Module1.ConvertStringToChar(sFilename);
			bool result = Module1.TVPackage_RemoveFile(this.pPackage, ptr, iPackageID);
			if (ptr != null)
			{
				Module1.delete(ptr);
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool CompactPackage()
		{
			return Module1.TVPackage_CompactPackage(this.pPackage, -1);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool CompactPackage(int iPackageID)
		{
			return Module1.TVPackage_CompactPackage(this.pPackage, iPackageID);
		}

		/// <summary>
		/// Like AddFile, this needs an explicit iPackageID; the compression flag is marshalled as a
		/// one-byte bool.
		/// </summary>
		public unsafe void SetArchiveCompressed([MarshalAs(UnmanagedType.U1)] bool EnableCompression, int iPackageID)
		{
			Module1.TVPackage_SetArchiveCompressed(this.pPackage, EnableCompression, iPackageID);
		}

        /// <summary>
        /// Releases through the general Module1.delete, as SetCorePointer does, then nulls the
        /// field so a repeat call does nothing.
        /// </summary>
        private unsafe void ReleaseCore()
        {
            if (this.pPackage != null)
            {
                Module1.delete(this.pPackage);
            }
            this.pPackage = default(RALVEVEX.CTVPackage*);
        }

		/// <summary>
		/// Dispose() passes true and reaches ReleaseCore; false releases nothing.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.ReleaseCore();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
