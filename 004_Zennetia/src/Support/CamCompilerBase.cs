/*
 * Builds Cam bytecode from compiled statements, keeps variable types and line numbers, lays out
 * and resolves jump targets, and writes the binary cam file. Instructions added before
 * BeginInstructionBlock stay in ProgramInstructions, and later ones go to a fresh
 * CurrentInstructions list. ResolveInstructions joins the two lists around an initDone marker and
 * assigns byte positions until they stop moving. WriteCamFile runs that resolution, then writes a
 * header, the encoded values and the string table. SymbolNames is only set by
 * BeginInstructionBlock, so type checks on positive symbols and WriteCamFile rely on that call
 * having happened.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Compiler.Assembler;

namespace Support
{
	/// <summary>
	/// Common class for a Cam language compiler.
	/// 
	/// This class contains everything that's needed to compile instructions
	/// into bytecode and to allocate symbols for string constants and initialized
	/// memorystructures like lists of colors.
	/// </summary>
	abstract class CamCompilerBase
	{
		public bool IsStrict;
		/// <summary>
		/// When true, RecordLineNumber emits lineNo instructions and raises the line count written
		/// to the file header.
		/// </summary>
		public bool RecordLines;
		public float Scale;
		public CamElement Root = new CamElement();
		
		public ArrayList ProgramInstructions = new ArrayList();
		/// <summary>
		/// Target list for every Add call; it is ProgramInstructions until BeginInstructionBlock
		/// replaces it, and ResolveInstructions points it back at ProgramInstructions.
		/// </summary>
		public ArrayList CurrentInstructions;
		/// <summary>
		/// Maps a symbol string to its index in the symbol table, filled by IndexString.
		/// </summary>
		public Hashtable stringIndexes = new Hashtable();
		public Hashtable objectIndexes = new Hashtable();
		public StringTable Strings = new StringTable();
		public SymbolTable ConstantSymbols = new SymbolTable(1);
		/// <summary>
		/// Highest line ever assigned through LineNumber, kept apart from maxRecordedLine, which
		/// only counts lines emitted as instructions.
		/// </summary>
		internal int MaxLineNumber;
		internal List<RenderCommand> RenderCommands = new List<RenderCommand>();
		public ParseErrorLog State;
		private SymbolTable symbolStrings;
		private int lineNumber;
		private SymbolRegistry symbolNames;
		/// <summary>
		/// Maps a variable (or a negative value symbol) to its type name; the first assignment
		/// fixes the type that later assignments must match.
		/// </summary>
		private Hashtable variableTypes = new Hashtable();
		private int maxRecordedLine;
		private ArrayList lineInstructions = new ArrayList();
		private int labelCounter;

		public abstract void ReportError( string message, params object[] args );
		public abstract void ReportWarning( string message, params object[] args );

		protected CamCompilerBase()
		{
			CurrentInstructions = ProgramInstructions;
			State = new ParseErrorLog();
		}

		/// <summary>
		/// Reads the symbolStrings field directly, so the SymbolStrings property must have created
		/// the table first.
		/// </summary>
		protected void IndexString(int symbolIndex)
		{
			string name = (string)symbolStrings.Strings[symbolIndex];
			stringIndexes[name] = symbolIndex;
		}

		protected void UpdateMaxLineNumber( int line )
		{
			MaxLineNumber = Math.Max( line, MaxLineNumber );
		}

		internal int LineNumber
		{
			set {
				UpdateMaxLineNumber(value);
				lineNumber = value;
			}
			get {
				return lineNumber;
			}
		}		

		protected void AddRenderCommand( int first, int second, float value, RenderMode mode)
		{
			// The cast truncates the float toward zero, so 2.7 is stored as 2 and -2.7 as -2.
			RenderCommands.Add(new RenderCommand(first, second, (int)value, mode));
		}

		public SymbolTable SymbolStrings
		{
			get
			{
				// Created on first access and seeded, in list order, with every known map style
				// parameter name before anything else is added.
				if ( symbolStrings == null ) {
					symbolStrings = new SymbolTable(0);
					MapStyle.KnownParameterNames.ForEach(delegate( string name ) { symbolStrings.AddString(name); } );
				}
				return symbolStrings;
			}
		}

		protected SymbolRegistry SymbolNames
		{
			get
			{
				return symbolNames;
			}
		}	

		/// <summary>
		/// Everything emitted so far stays in ProgramInstructions as initialisation code, and the
		/// registry is built over that list.
		/// </summary>
		protected void BeginInstructionBlock()
		{
			CurrentInstructions = new ArrayList();
			symbolNames = new SymbolRegistry(ProgramInstructions);
		}

		protected void AddInstruction( CamStatement statement )
		{
			CurrentInstructions.Add(statement);
		}

		/// <summary>
		/// A zero value symbol always passes. A negative one takes its type from variableTypes, and
		/// a positive one takes the name part before ':', so "circle:3" gives "circle". An untyped
		/// variable adopts that type; a typed one must match or an error is reported.
		/// </summary>
		protected bool CheckVariableType( int variable, int valueSymbol )
		{
			if ( valueSymbol == 0 )  {
				return true;
			}

			string sourceType;
			if ( valueSymbol < 0 ) {
				sourceType = variableTypes[valueSymbol] as string;
			} else {
				sourceType = SymbolNames.GetName(valueSymbol).Split(':')[0];
			}

			if ( variableTypes[variable] != null ) {
				string targetType = variableTypes[variable] as string;
				if ( targetType != sourceType ) {
					ReportError("Can not set from object type '{0}' to '{1}'", new Object[] {targetType, sourceType});
					return false;
				}
			} else {
				variableTypes[variable] = sourceType;
			}

			return true;
		}

		/// <summary>
		/// A variable with no recorded type passes for any expected type.
		/// </summary>
		protected bool CheckVariableType( int variable, string expectedType )
		{
			string actualType = variableTypes[variable] as string;
			if ( expectedType != actualType && actualType != null ) {
				ReportError("Variable is a '{0}': Expected a '{1}'", new Object[] {actualType, expectedType});
				return false;
			}
			return true;
		}	

		/// <summary>
		/// The instruction goes into both the current block and lineInstructions, and the largest
		/// line goes into the file header.
		/// </summary>
		protected void RecordLineNumber( int line )
		{
			if ( RecordLines ) {
				ArgumentInstruction instruction = new ArgumentInstruction(OpCodes.lineNo, line);
				lineInstructions.Add(instruction);
				CurrentInstructions.Add(instruction);
				maxRecordedLine = Math.Max( line, maxRecordedLine );
			}				
		}

		protected void AddInstructionObjects( OpCodes opCode, params object[] arguments )
		{
			CurrentInstructions.Add(new ArgumentInstruction(opCode, arguments));
		}

		protected void AddInstruction( OpCodes opCode, params int[] arguments )
		{
			CurrentInstructions.Add(new ArgumentInstruction(opCode, arguments));
		}

		/// <summary>
		/// Spaces are removed before the case-insensitive enum match, so "a b" is parsed as "ab";
		/// any failure reports an error and yields 0.
		/// </summary>
		protected int ParseCountry( string countryName )
		{
			try {
				string[] words = countryName.Split(' ');
				string joined = "";
				foreach ( string word in words ) {
					joined += word.Trim();
				}
				return (int)Enum.Parse(typeof(Country), joined, true);
			} catch {
				ReportError("Country '{0}' Unknown", new object[] {countryName});
				return 0;
			}
		}

		/// <summary>
		/// Expects "TypeName:Member"; the first loaded assembly with a case-insensitive match for
		/// the type decides. A missing colon or an unknown member throws, and the exception is
		/// swallowed so the error path returns 0.
		/// </summary>
		protected int ParseConstant( string text )
		{
			try {
				string[] parts = text.Split(':');
				foreach ( System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies() ) {
					Type enumType = assembly.GetType(parts[0], false, true);
					if ( enumType != null ) {
						return (int)Enum.Parse(enumType, parts[1], true);
					}	
				}
			} catch {
			}

			ReportError("Constant Value '{0}' not found", new object[] {text});
			return 0;
		}

		/// <summary>
		/// Returns -1 for any character that is not a hex digit.
		/// </summary>
		protected int HexDigitValue( char digit )
		{
			if ( digit >= '0' && digit <= '9' ) return ( digit - '0' );
			if ( digit >= 'a' && digit <= 'f' ) return ( digit - 'a' + 10);
			if ( digit >= 'A' && digit <= 'F' ) return ( digit - 'A' + 10);
			return -1;
		}

		/// <summary>
		/// Non-hex characters are skipped and each pair of digits becomes one byte, so "1F 2a"
		/// yields 0x1F, 0x2A; a trailing lone digit is dropped.
		/// </summary>
		protected void ParseHexBytes( ArrayList bytes, string text )
		{
			int index = 0;
			int current = 0;
			int digitCount = 0;
			while ( index < text.Length ) {
				char digit = text[index++];
				int value = HexDigitValue( digit );
				if ( value >= 0 ) {
					current <<= 4;
					current |= value;
					if ( digitCount == 1 ) {
						bytes.Add((byte)current);
						current = 0;
						digitCount = 0;
					} else {
						digitCount++;
					}	
				}
			}
		}

		/// <summary>
		/// High nibble first: "3c" gives 0x3C.
		/// </summary>
		protected byte ParseHexByte(string text)
		{
			int value = HexDigitValue( text[0] ) << 4 | HexDigitValue( text[1] );
			return (byte)value;
		}

		protected string NextLabelName()
		{
			// Each call yields a new name, parser_lab_0, parser_lab_1 and so on.
			return string.Format("parser_lab_{0}", labelCounter++);
		}

		public void ResolveInstructions( ArrayList output )
		{
			int position = 0;

			// The end opcode closes the main block before the lists are merged.
			AddInstruction(OpCodes.end);

			// Final order is initialisation code, initDone, then the main block ending in end.
			ProgramInstructions.Add(new ArgumentInstruction(OpCodes.initDone, new int[0]));
			ProgramInstructions.AddRange(CurrentInstructions);
			CurrentInstructions = ProgramInstructions;

			bool changed;
			// Positions are recomputed after addresses are set, and the loop repeats until no
			// statement's position differs, because an encoded length can change once a jump
			// address is filled in.
			do {
				position = 0;
				for ( int i = 0 ; i < CurrentInstructions.Count ; i++ ) {
					CamStatement statement = CurrentInstructions[i] as CamStatement;
					statement.Position = position;
					position += statement.EncodedLength;
				}

				for ( int j = 0 ; j < CurrentInstructions.Count ; j++ ) {
					CamStatement current = CurrentInstructions[j] as CamStatement;
					if ( current is JumpInstruction ) {
						bool found = false;
						JumpInstruction jump = current as JumpInstruction;
						// If the distance is positive it counts comment markers,
						// otherwise the target is found by its label name
						if ( jump.Target.Distance > 0 ) {
							// A positive distance counts CommentInstructions after the jump; a
							// distance of 2 targets the second comment that follows it.
							int remaining = jump.Target.Distance;
							for ( int k = j + 1 ; k < CurrentInstructions.Count ; k++ ) {
								CamStatement next = CurrentInstructions[k] as CamStatement;
								if ( next is CommentInstruction ) {	
									remaining--;
									if ( remaining == 0 ) {
										jump.Target.Address = next.Position;
										found = true;
										break;
									}
								}
							}
						} else {
							// Labels are searched only after the jump, so a backward label is
							// reported as not found.
							for ( int k = j + 1 ; k < CurrentInstructions.Count ; k++ ) {
								CamStatement candidate = CurrentInstructions[k] as CamStatement;
								if ( candidate is CommentInstruction && jump.Target.LabelName == ((CommentInstruction)candidate).comment ) {
									jump.Target.Address = candidate.Position;
									found = true;
									break;
								}
							}				
						}
							
						if ( found == false ) {
							ReportError("Jumptarget {0} was not found", new object[] {jump.Target.LabelName});
						}
					}
				}

				changed = false;
				position = 0;
				for ( int n = 0 ; n < CurrentInstructions.Count ; n++ ) {
					CamStatement statement = CurrentInstructions[n] as CamStatement;
					// Any statement whose position would move forces another pass.
					changed |= statement.Position != position;
					position += statement.EncodedLength;
				}
			} while ( changed );

			// The sequencer fills output with the values that WriteCamFile writes.
			StatementSequencer sequencer = new StatementSequencer( output );
			foreach ( CamStatement instruction in CurrentInstructions ) {
				sequencer.Append(instruction);
			}
		}

		public static int FloatToIntBits( float value )
		{
			// Reinterprets the float's bits without conversion, so 1.0f becomes 0x3F800000.
			return BitConverter.ToInt32(BitConverter.GetBytes(value), 0);
		}

		public void WriteCamFile( Stream stream )
		{
			ArrayList values = new ArrayList();
			ResolveInstructions(values);

			// Header counts are four-byte integers in the machine's byte order.
			stream.Write( BitConverter.GetBytes( SymbolStrings.Count ), 0, 4);
			stream.Write( BitConverter.GetBytes( ConstantSymbols.Count ), 0, 4);
			stream.Write( BitConverter.GetBytes( SymbolNames.Count ), 0, 4);

			stream.Flush();
			long sizePosition = stream.Position;
			// Placeholder size, later overwritten with the measured byte length, because doubles
			// take eight bytes, not four.
			stream.Write( BitConverter.GetBytes(values.Count * 4), 0, 4);
			stream.Write( BitConverter.GetBytes(Strings.AlignedSize), 0, 4);
			stream.Write( BitConverter.GetBytes(maxRecordedLine), 0, 4);

			stream.Flush();
			long dataStart = stream.Position;

			// Ints and floats take four bytes and doubles eight; any other value type throws.
			for ( int i = 0 ; i < values.Count ; i++ ) {
				if ( values[i] is double ) {
					double doubleValue = (double)values[i];
					stream.Write( BitConverter.GetBytes(doubleValue), 0, 8);
				} else if ( values[i] is int ) {
					int intValue = (int)values[i];
					stream.Write( BitConverter.GetBytes(intValue), 0, 4);
				} else if ( values[i] is float ) {
					float floatValue = (float)values[i];
					stream.Write( BitConverter.GetBytes(floatValue), 0, 4);
				} else {
					throw new Exception( "Cam file parser broken" );
				}
			}

			stream.Flush();
			// BitConverter gives eight bytes for a long and only the first four are written, which
			// on a little-endian machine are the low 32 bits.
			long dataLength = stream.Position - dataStart;
			stream.Seek(sizePosition, SeekOrigin.Begin);
			stream.Write(BitConverter.GetBytes(dataLength), 0, 4);
			// Returns to the end so that the string table follows the data.
			stream.Seek(0, SeekOrigin.End);
			Strings.WriteStrings( stream );
		}
	}
}
