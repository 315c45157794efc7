/*
 * Declares server administration: reading version and counts, getting and setting server
 * variables, registering databases and projects, managing users and connections, and refreshing,
 * restarting or shutting down. Users and database info are reached by index, bounded by UserCount
 * and DatabaseCount.
 */
using System;
using System.Runtime.InteropServices;
using FBL;

namespace V4NET
{
	/// <summary>
	/// Summary description for Server.
	/// </summary>
	public unsafe interface IVServer : IDisposable
	{
		string Version {get;}

		ushort DatabaseCount {get;}
		uint ConnectionCount {get;}
		uint UserCount {get;}

		[return:MarshalAs(UnmanagedType.U1)] 
		bool GetUserIsAdmin(uint inIndex);

		string GetVariable(string inPropName);
		void SetVariable(string inPropName, string inValue);

		IVDatabaseInfo DatabaseInfo(uint inIndex);

		void RegisterDatabase(string inDbName);
		void RegisterDatabase(string inDbName, string inServerPath);
		[return:MarshalAs(UnmanagedType.U1)] 
		bool UnregisterDatabase(string inDbName);

		void RegisterProject(string inDbName);
		void RegisterProject(string inDbName, string inServerPath);
		[return:MarshalAs(UnmanagedType.U1)]
		bool UnregisterProject(string inDbName);

		void AddUser(string inUserName, string inPassword);
		void AddUser(string inUserName, string inPassword, [MarshalAs(UnmanagedType.U1)] bool  inIsAdmin);
		void RemoveUser(string inUserName);
		void ChangeUserPassword(string inUserName, string inNewPassword);
		/// <summary>
		/// GetUserNameA uses the same user index as GetUserIsAdmin.
		/// </summary>
		string GetUserNameA(uint inIndex);

		void CancelConnection(uint inConnectionID);

		void Refresh();
		void Restart();
		void Shutdown();

		/// <summary>
		/// Only a getter for the native server pointer is declared, and it sits outside any hidden
		/// region.
		/// </summary>
		unsafe fbl.vsql.I_Server * __getInternalPointer_Server();
	}
}
