using System;
using System.IO;
using System.Text;
using System.Collections;

namespace Zennetia.SyraLor.Compiler.Assembler {

/// <summary>
/// Scanner of the CAM style language. Token kinds follow the table in Errors.SynErr: 0 is EOF,
/// 1 to 10 are the token classes, 11 to 186 the keywords and operators, 187 anything else.
/// Keywords are matched ignoring case; the token value keeps the text as written.
/// Line ends are tokens ("\n"); blanks, tabs, carriage returns and '//' comments up to the line
/// end are skipped.
/// </summary>
public class Scanner {
	const char EOL = '\n';
	const int eofSym = 0;
	const int noSym = 187;

	public const int _hexdigit = 1;   // '#' hex digits: a colour such as #FF8000 or #80FF8000
	public const int _ident = 2;      // letter { letter | digit | '_' }
	public const int _quotestr = 3;   // '"' text '"'
	public const int _vartype = 4;    // '$' ident: a style variable
	public const int _iparam = 5;     // '%' ident: a tunable parameter
	public const int _fparam = 6;     // '%' ident '!': a parameter read as a float
	public const int _constant = 7;   // TypeName ':' Member with no blank, e.g. RouteOption:Ferry
	public const int _digit = 8;      // digit { digit }
	public const int _hexstring = 9;  // '0x' hex digits: raw data bytes
	public const int _filterstreet = 10; // '\'' pattern '\'': a street name filter

	static readonly string[] literals = {
		"begin", "map", "end", "\n", "property", "=", "line", "clear", "max", "antialias", "on", "off",
		"perspective", "aux", "layer", "[", "streets", "]", "overlay", "prelabelling", "source", "target",
		"alpha", "*=", "/=", "exit", "if", "not", "(", ")", "<", ">", ">=", "==", "!=", "<=", "else",
		"zzzzzzzzzzzzzzzz", "a", "aa", "b", "c", "d", "e", "f", "grid", "parameter", "declare", ",",
		"reversed", "linkwise", "render", "country", "drawz", "index", "intersections", "trafficsignal",
		":", ";", "super", "major", "secondary", "arterial", "surface", "pedestrian", "restricted",
		"ferry", "all", "ramp", "^ramp", "tollway", "^tollway", "tunnel", "^tunnel", "polygons", "any",
		"countries", "states", "counties", "oceans", "islands", "airports", "runways", "cities", "parks",
		"native", "military", "cemeteries", "hospitals", "industrial", "shopping", "sports",
		"universities", "bays", "water", "major_parks", "buildings", "land", "state_parks",
		"golf_courses", "lines", "railways", "rivers", "canals", "points", "on_symbol", "beside_symbol",
		"beside_symbol_centered", "small_villages", "villages", "large_villages", "towns",
		"large_towns", "small_cities", "major_cities", "point_addresses", "custom", "&", "+", "null",
		"label", "expandable", "colname", "upcase", "above_line", "on_line", "below_line", "floating",
		"overflow", "always", "street_overflow", "curve_tolerance", "bendy_labels", "true", "false",
		"center_only", "supertile_periodicity", "no_abbrev", "font", "-bold", "-italic", "arrow",
		"shield", "first_num", "whole", "num_word", "num_only", "shieldmap", "starts_with", "contains",
		"ends_in", "matches", "length", "func_class", "default", "colormap", "icon", "us_interstate",
		"us_hwy", "canada_hwy", "dot", "round", "square", "box", "circle", "brush", "pen_mapped", "pen",
		"solid", "dash", "dashdot", "dashdotdot", "railway", "monorail", "data", "."
	};

	static readonly Hashtable keywords = new Hashtable();

	static Scanner() {
		for (int i = 0; i < literals.Length; i++) keywords[literals[i]] = i + 11;
	}

	readonly string text;
	int pos;          // position of the next character
	int line = 1;     // line of the next character
	int col = 1;      // column of the next character
	Token tokens;     // list of tokens already peeked
	Token pt;         // current peek token

	public Scanner(Stream s) {
		using (StreamReader reader = new StreamReader(s, Encoding.UTF8, true)) {
			text = reader.ReadToEnd();
		}
		pt = tokens = new Token();  // first token is a dummy
	}

	public Scanner(string fileName) : this(new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read)) {}

	char Ch(int offset) {
		int p = pos + offset;
		return p < text.Length ? text[p] : '\0';
	}

	void Advance() {
		if (pos < text.Length && text[pos] == EOL) { line++; col = 1; } else { col++; }
		pos++;
	}

	static bool IsLetter(char c) { return char.IsLetter(c) || c == '_'; }
	static bool IsHex(char c) { return Uri.IsHexDigit(c); }

	Token NextToken() {
		// Skip blanks and comments, but not line ends.
		while (pos < text.Length) {
			char c = text[pos];
			if (c == ' ' || c == '\t' || c == '\r' || c == '\f') { Advance(); continue; }
			if (c == '/' && Ch(1) == '/') {
				while (pos < text.Length && text[pos] != EOL) Advance();
				continue;
			}
			break;
		}

		Token t = new Token();
		t.pos = pos; t.charPos = pos; t.line = line; t.col = col;
		if (pos >= text.Length) { t.kind = eofSym; t.val = ""; return t; }

		int start = pos;
		char ch = text[pos];
		if (ch == EOL) {
			Advance();
			t.kind = 14;
		} else if (ch == '"' || ch == '\'') {
			char quote = ch;
			Advance();
			while (pos < text.Length && text[pos] != quote && text[pos] != EOL) Advance();
			if (pos < text.Length && text[pos] == quote) {
				Advance();
				t.kind = quote == '"' ? _quotestr : _filterstreet;
			} else {
				t.kind = noSym;
			}
		} else if (ch == '#') {
			Advance();
			while (IsHex(Ch(0))) Advance();
			t.kind = _hexdigit;
		} else if (ch == '0' && (Ch(1) == 'x' || Ch(1) == 'X') && IsHex(Ch(2))) {
			Advance(); Advance();
			while (IsHex(Ch(0))) Advance();
			t.kind = _hexstring;
		} else if (char.IsDigit(ch)) {
			while (char.IsDigit(Ch(0))) Advance();
			t.kind = _digit;
		} else if ((ch == '$' || ch == '%') && IsLetter(Ch(1))) {
			Advance();
			while (IsLetter(Ch(0)) || char.IsDigit(Ch(0))) Advance();
			if (ch == '$') {
				t.kind = _vartype;
			} else if (Ch(0) == '!') {
				Advance();
				t.kind = _fparam;
			} else {
				t.kind = _iparam;
			}
		} else if (IsLetter(ch) || (ch == '^' && IsLetter(Ch(1)))) {
			Advance();
			while (IsLetter(Ch(0)) || char.IsDigit(Ch(0))) Advance();
			if (ch != '^' && Ch(0) == ':' && IsLetter(Ch(1))) {
				Advance();
				while (IsLetter(Ch(0)) || char.IsDigit(Ch(0)) || Ch(0) == '.') Advance();
				t.kind = _constant;
			} else {
				object kw = keywords[text.Substring(start, pos - start).ToLowerInvariant()];
				t.kind = kw != null ? (int)kw : (ch == '^' ? noSym : _ident);
			}
		} else if (ch == '-' && IsLetter(Ch(1))) {
			Advance();
			while (IsLetter(Ch(0))) Advance();
			object kw = keywords[text.Substring(start, pos - start).ToLowerInvariant()];
			t.kind = kw != null ? (int)kw : noSym;
		} else {
			// Two-character operators first, then single characters.
			string two = pos + 1 < text.Length ? text.Substring(pos, 2) : null;
			object kw = two != null ? keywords[two] : null;
			if (kw != null) {
				Advance(); Advance();
			} else {
				kw = keywords[ch.ToString()];
				Advance();
			}
			t.kind = kw != null ? (int)kw : noSym;
		}
		t.val = text.Substring(start, pos - start);
		return t;
	}

	/// <summary>Gets the next token, taking peeked tokens first.</summary>
	public Token Scan() {
		if (tokens.next == null) {
			return NextToken();
		} else {
			pt = tokens = tokens.next;
			return tokens;
		}
	}

	/// <summary>Peeks for the next token, ignoring pragmas.</summary>
	public Token Peek() {
		do {
			if (pt.next == null) {
				pt.next = NextToken();
			}
			pt = pt.next;
		} while (pt.kind > noSym);
		return pt;
	}

	/// <summary>Makes sure that peeking starts at the current scan position.</summary>
	public void ResetPeek() { pt = tokens; }
}
}
