using System.Collections;

namespace Support
{
	/// <summary>
	/// Collects error messages with their line and column.
	/// </summary>
	internal class ParseErrorLog{
		/// <summary>
		/// The number of errors added.
		/// </summary>
		public int ErrorCount;
		/// <summary>
		/// The format of an error message.
		/// </summary>
		public string MessageFormat = "-- line {0} col {1}: {2}";
		/// <summary>
		/// The formatted error messages.
		/// </summary>
		public ArrayList Messages = new ArrayList();
	
		/// <summary>
		/// Adds an error message.
		/// </summary>
		/// <param name="ReferenceLine">The line of the error.</param>
		/// <param name="ReferenceColumn">The column of the error.</param>
		/// <param name="ErrorMessage">The error text.</param>
		public void AddError(int ReferenceLine,int ReferenceColumn,string ErrorMessage){
			// The line is remapped through RangeMap before formatting. The column is used as
			// given.
			ReferenceLine = RangeMap.Translate(ReferenceLine);
			this.Messages.Add(string.Format(this.MessageFormat,ReferenceLine,ReferenceColumn,ErrorMessage));
			// Goes up once per added message, so it matches Messages.Count unless the list is
			// changed directly.
			this.ErrorCount++;
		}
	}
}
