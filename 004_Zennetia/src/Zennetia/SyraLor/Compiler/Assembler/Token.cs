namespace Zennetia.SyraLor.Compiler.Assembler {
	/// <summary>
	/// Position fields count from 0; line and column count from 1.
	/// </summary>
	public class Token {
		public int kind;    // token kind
		public int pos;     // token position in bytes in the source text (starting at 0)
		public int charPos; // token position in characters in the source text (starting at 0)
		public int col;     // token column (starting at 1)
		public int line;    // token line (starting at 1)
		public string val;  // token value
		public Token next;  // Tokens are kept in linked list
	}
}
