/*
 * Describes a file, with its size, modification time, path and info text, so that lists of files
 * can be sorted.
 */
using System;


namespace TorneLio.Db {
	public class FileObject : IComparable {
		public long Size;
		public DateTime Modified;
		string _info;
		public string Path { get; set; }
		public string Name { get; set; }
		public string FolderId { get; set; }
		public eQvmType Type { get { return eQvmType.Unknown; } }
		public string Info {
			get { return _info; }
			set { _info = value;}
		}

		public override string ToString() { return Name + " - " + Info; }
		/// <summary>
		/// Compares the "Name - Info" strings, so files with the same name are ordered by their
		/// Info; obj must not be null.
		/// </summary>
		public int CompareTo( object obj ) { return ToString().CompareTo( obj.ToString() ); }

		public enum eQvmType { Unknown, DB, MAP, GPX }
	}
}
