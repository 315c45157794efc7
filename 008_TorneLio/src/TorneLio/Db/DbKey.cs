/*
 * Identifies a database record as a key string of the form "DbName*Datatype*Id". It can also carry
 * the mark and view model the record came from.
 */
using System;

namespace LanraVia.Db {
	public class DbKey {
		const char delimiter = '*';
		public int Id;
		public string DbName;
		public EnumsConsts.eDatatypes Datatype;
		public IMark Mark { get; set; }
		public ViewModel Viewmodel { get; set; }

		/// <summary>
		/// Mark must not be null, because its Id is read here; a null Viewmodel gives an empty
		/// DbName.
		/// </summary>
		public DbKey( IMark Mark, EnumsConsts.eDatatypes Datatype, ViewModel Viewmodel ) {
			this.Mark = Mark;
			this.Id = Mark.Id;
			this.Datatype = Datatype;
			this.DbName = Viewmodel == null ? "" : Viewmodel.Name;
			this.Viewmodel = Viewmodel;
		}

		public DbKey( int Id, EnumsConsts.eDatatypes Datatype, string DbName ) {
			this.Id = Id;
			this.Datatype = Datatype;
			this.DbName = DbName;
		}

		/// <summary>
		/// "notes*Track*5" gives DbName "notes", Track and 5. Any other part count, such as a name
		/// containing '*', leaves every field at its default, and a part that fails to parse leaves
		/// that field at its default.
		/// </summary>
		public DbKey( string key ) {
			var keyparts = key.Split( new char[] { delimiter } );
			if( keyparts.Length == 3 ) {
				DbName = keyparts[ 0 ];
				Enum.TryParse<EnumsConsts.eDatatypes>( keyparts[ 1 ], out Datatype );
				int.TryParse( keyparts[ 2 ], out Id );
			}
		}

		public string Key { get {
			return DbName + delimiter + Datatype.ToString() + delimiter + Id.ToString();
		} }
		/// <summary>
		/// Shows the mark's name when one is attached, otherwise the raw key.
		/// </summary>
		public override string ToString() { return Mark != null ? Mark.Name : Key; }
	}

	public class MarkEx {
		public IMark Mark { get; set; }
		public ViewModel Viewmodel { get; set; }
		public EnumsConsts.eDatatypes Datatype { get; set; }
	}
}
