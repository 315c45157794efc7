using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Support;
using Zennetia.SyraLor.Exceptions;

namespace Zennetia.SyraLor.Compiler.Assembler {

/// <summary>
/// Collects the compiler's warnings apart from its errors, so that warnings alone never fail a
/// compile.
/// </summary>
internal class WarningLog {
	public int warning;
	public ArrayList WarningList = new ArrayList();
	public string warnMsgFormat = "-- line {0} col {1}: {2}";

	public void Warning(int line, int col, string s) {
		WarningList.Add(string.Format(warnMsgFormat, RangeMap.Translate(line), col, s));
		warning++;
	}
}

/// <summary>
/// Recursive-descent parser of the CAM map style language (Coco/R style: la is the lookahead
/// token, t the last one read, SynErr codes follow the table in Errors). Statements are turned
/// into CamStatements through CamCompilerBase; Build writes the bytecode.
///
/// A style reads, for example:
/// <code>
/// property name = "city"
/// parameter %night_mode = 0
/// begin map
///   clear #F0F0E8
///   $road = pen solid 2.5 #808080
///   polygons water, oceans : brush #A0C8F0
///   streets super, major : $road ; label font "Arial" 9 -bold #000000 on_line
///   if (%night_mode == 1)
///     points any : dot round 3 #FFFFFF
///   end if
/// end map
/// </code>
/// </summary>
internal class StyleCompiler : CamCompilerBase {
	public const int _EOF = 0;
	public const int _hexdigit = 1;
	public const int _ident = 2;
	public const int _quotestr = 3;
	public const int _vartype = 4;
	public const int _iparam = 5;
	public const int _fparam = 6;
	public const int _constant = 7;
	public const int _digit = 8;
	public const int _hexstring = 9;
	public const int _filterstreet = 10;
	const int maxT = 187;

	const int minErrDist = 2;

	// keyword and operator tokens used by name below (see Errors.SynErr for the full table)
	const int _begin = 11, _map = 12, _end = 13, _nl = 14, _property = 15, _assign = 16, _line = 17,
		_clear = 18, _max = 19, _antialias = 20, _on = 21, _off = 22, _perspective = 23, _aux = 24,
		_layer = 25, _lbrack = 26, _streets = 27, _rbrack = 28, _overlay = 29, _prelabelling = 30,
		_source = 31, _target = 32, _alpha = 33, _mulAssign = 34, _divAssign = 35, _exit = 36, _if = 37,
		_not = 38, _lpar = 39, _rpar = 40, _lt = 41, _gt = 42, _ge = 43, _eq = 44, _ne = 45, _le = 46,
		_else = 47, _zzz = 48, _grid = 56, _parameter = 57, _declare = 58, _comma = 59,
		_reversed = 60, _linkwise = 61, _render = 62, _country = 63, _drawz = 64, _index = 65,
		_intersections = 66, _trafficsignal = 67, _colon = 68, _semicolon = 69, _super = 70,
		_all = 78, _ramp = 79, _notTunnel = 84, _polygons = 85, _any = 86, _countries = 87,
		_golf_courses = 110, _lines = 111, _railways = 112, _canals = 114, _points = 115,
		_on_symbol = 116, _beside_symbol_centered = 118, _small_villages = 119, _major_cities = 125,
		_point_addresses = 126, _custom = 127, _amp = 128, _plus = 129, _null = 130, _label = 131,
		_expandable = 132, _colname = 133, _upcase = 134, _above_line = 135, _on_line = 136,
		_below_line = 137, _floating = 138, _overflow = 139, _always = 140, _street_overflow = 141,
		_curve_tolerance = 142, _bendy_labels = 143, _true = 144, _false = 145, _center_only = 146,
		_supertile_periodicity = 147, _no_abbrev = 148, _font = 149, _bold = 150, _italic = 151,
		_arrow = 152, _shield = 153, _first_num = 154, _num_only = 157, _shieldmap = 158,
		_starts_with = 159, _matches = 162, _length = 163, _func_class = 164, _default = 165,
		_colormap = 166, _icon = 167, _us_interstate = 168, _canada_hwy = 170, _dot = 171,
		_round = 172, _square = 173, _box = 174, _circle = 175, _brush = 176, _pen_mapped = 177,
		_pen = 178, _solid = 179, _monorail = 184, _data = 185, _dot_sep = 186;

	public Scanner scanner;
	/// <summary>The errors; count.count is the number of errors.</summary>
	public Errors count;
	/// <summary>The warnings; stack.warning is their number.</summary>
	public WarningLog stack = new WarningLog();
	/// <summary>Writes a banner line to the error stream when compiling starts.</summary>
	public bool Banner;

	/// <summary>Parameter names (upper case, with '%') mapped to their slot in symtab.</summary>
	public Hashtable symbolMap = new Hashtable();
	/// <summary>Style properties by lower-case name.</summary>
	public Hashtable properties = new Hashtable();
	/// <summary>Number of style variable slots ($name).</summary>
	public int paramsSlot;

	public Token t;    // last recognized token
	public Token la;   // lookahead token
	int errDist = minErrDist;

	private readonly Hashtable variables = new Hashtable();

	public StyleCompiler(Scanner scanner) {
		this.scanner = scanner;
		count = new Errors();
	}

	/// <summary>The string table of parameter names; its slots are the style's parameter values.</summary>
	public SymbolTable symtab {
		get { return SymbolStrings; }
	}

	public override void ReportError(string message, params object[] args) {
		Token at = t ?? la;
		count.SemErr(at == null ? 0 : RangeMap.Translate(at.line), at == null ? 0 : at.col, string.Format(message, args));
	}

	public override void ReportWarning(string message, params object[] args) {
		Token at = t ?? la;
		stack.Warning(at == null ? 0 : at.line, at == null ? 0 : at.col, string.Format(message, args));
	}

	void SynErr(int n) {
		if (errDist >= minErrDist) count.SynErr(RangeMap.Translate(la.line), la.col, n);
		errDist = 0;
	}

	void Get() {
		for (;;) {
			t = la;
			la = scanner.Scan();
			if (la.kind <= maxT) { ++errDist; break; }
			la = t;
		}
	}

	void Expect(int n) {
		if (la.kind == n) Get(); else SynErr(n);
	}

	bool Is(int n) { return la.kind == n; }
	bool Between(int first, int last) { return la.kind >= first && la.kind <= last; }

	bool Accept(int n) {
		if (la.kind != n) return false;
		Get();
		return true;
	}

	/// <summary>Skips to the end of the line after an error, so the next statement parses afresh.</summary>
	void SkipLine() {
		while (la.kind != _nl && la.kind != _EOF) Get();
	}

	/// <summary>
	/// Parses the whole source and collects the program. Errors go to count, warnings to stack.
	/// </summary>
	public void Compile() {
		if (Banner) count.errorStream.WriteLine("Zennetia map style compiler");
		BeginInstructionBlock();
		la = new Token();
		la.val = "";
		Get();
		Cam();
		Expect(_EOF);
	}

	/// <summary>Writes the compiled program (see CamCompilerBase.WriteCamFile) to the stream.</summary>
	public void Build(Stream output) {
		try {
			WriteCamFile(output);
		} catch (InvalidCamFileException e) {
			count.SemErr(0, 0, e.Message);
		}
	}

	// Cam = { NL | HeaderCommand } "begin" "map" NL { MapCommand } "end" "map" { NL }.
	void Cam() {
		while (!Is(_begin) && !Is(_EOF)) {
			if (Accept(_nl)) continue;
			HeaderCommand();
		}
		Expect(_begin);
		Expect(_map);
		Expect(_nl);
		Block();
		Expect(_end);
		Expect(_map);
		while (Accept(_nl)) {}
	}

	// { MapCommand } up to "end" or "else"
	void Block() {
		while (!Is(_end) && !Is(_else) && !Is(_EOF)) {
			int errors = count.count;
			MapCommand();
			if (count.count > errors) SkipLine();
			Accept(_nl);
		}
	}

	static bool StartsHeader(int kind) {
		return kind == _property || kind == _line || kind == _clear || kind == _antialias
			|| kind == _perspective || kind == _aux || kind == _overlay || kind == _parameter
			|| kind == _declare || kind == _data;
	}

	// HeaderCommand = "property" ident "=" (quotestr|digit|ident) | "line" digit | "clear" ["max"] Color
	//   | "antialias" ("on"|"off") | "perspective" Float | "aux" "layer" "[" "streets" "]"
	//   | "overlay" "layer" ["prelabelling"] "source" digit "target" digit "alpha" digit
	//   | ParameterStmt | "data" ident "=" hexstring.
	void HeaderCommand() {
		RecordLineNumber(la.line);
		LineNumber = la.line;
		switch (la.kind) {
		case _property: {
			Get();
			Expect(_ident);
			string name = t.val.ToLowerInvariant();
			Expect(_assign);
			if (Is(_quotestr) || Is(_digit) || Is(_ident)) {
				Get();
				properties[name] = Unquote(t.val);
			} else SynErr(_quotestr);
			break;
		}
		case _line: {
			Get();
			Expect(_digit);
			// The next source line is line n of the original text.
			RangeMap.Add(ParseInt(t.val), t.line + 1);
			break;
		}
		case _clear: {
			Get();
			bool max = Accept(_max);
			int color = Color();
			AddInstruction(OpCodes.clear, color, max ? 1 : 0);
			break;
		}
		case _antialias:
			Get();
			if (Accept(_on)) AddInstruction(OpCodes.antiAliasOn);
			else if (Accept(_off)) AddInstruction(OpCodes.antiAliasOff);
			else SynErr(188);
			break;
		case _perspective:
			Get();
			AddInstruction(OpCodes.setPerspective, FloatToIntBits(Float()));
			break;
		case _aux:
			Get();
			Expect(_layer); Expect(_lbrack); Expect(_streets); Expect(_rbrack);
			AddInstruction(OpCodes.setAuxLayer, 1);
			break;
		case _overlay: {
			Get();
			Expect(_layer);
			OverlayLayerStatement overlay = new OverlayLayerStatement();
			overlay.Mode = Accept(_prelabelling) ? RenderMode.PreLabelling : RenderMode.PostLabelling;
			Expect(_source); Expect(_digit); overlay.Source = ParseInt(t.val);
			Expect(_target); Expect(_digit); overlay.Target = ParseInt(t.val);
			Expect(_alpha); Expect(_digit); overlay.Flags = ParseInt(t.val);
			AddInstruction(overlay);
			break;
		}
		case _parameter: case _declare:
			ParameterStmt();
			break;
		case _data: {
			Get();
			Expect(_ident);
			string name = t.val;
			Expect(_assign);
			Expect(_hexstring);
			ArrayList bytes = new ArrayList();
			ParseHexBytes(bytes, t.val.Substring(2));
			List<int> values = new List<int>();
			values.Add(Strings.GetOrAddString(name));
			values.Add(bytes.Count);
			foreach (byte b in bytes) values.Add(b);
			values.Reverse();
			ProgramInstructions.Add(new ArgumentInstruction(OpCodes.createData, values.ToArray()));
			break;
		}
		default:
			SynErr(188);
			break;
		}
	}

	// MathOp = (iparam | fparam) ("*=" | "/=") Float.
	void MathOp() {
		Get();
		int slot = ParameterSlot(t.val);
		bool divide;
		if (Accept(_mulAssign)) divide = false;
		else if (Accept(_divAssign)) divide = true;
		else { SynErr(189); return; }
		float factor = Float();
		if (divide) {
			if (factor == 0) { ReportError("Division by zero"); return; }
			factor = 1f / factor;
		}
		AddInstruction(OpCodes.mulF, slot, FloatToIntBits(factor));
	}

	// ParameterStmt = "parameter" iparam "=" Float | "declare" vartype { "," vartype }
	//   | "exit" | If.
	void ParameterStmt() {
		switch (la.kind) {
		case _parameter: {
			Get();
			if (!Is(_iparam) && !Is(_fparam)) { SynErr(_iparam); return; }
			Get();
			string name = ParameterName(t.val);
			Expect(_assign);
			float value = Float();
			int slot = SymbolStrings.AddString(name);
			if (symbolMap.ContainsKey(name)) ReportWarning("Parameter {0} is declared twice", name);
			symbolMap[name] = slot;
			ProgramInstructions.Add(new ArgumentInstruction(OpCodes.initP, slot, FloatToIntBits(value)));
			break;
		}
		case _declare:
			Get();
			do {
				Expect(_vartype);
				string name = t.val.ToUpperInvariant();
				if (variables.ContainsKey(name)) ReportWarning("Variable {0} is declared twice", t.val);
				else variables[name] = -(++paramsSlot);
			} while (Accept(_comma));
			break;
		case _exit:
			Get();
			AddInstruction(OpCodes.end);
			break;
		case _if:
			If();
			break;
		default:
			SynErr(190);
			break;
		}
	}

	// If = "if" ["not"] "(" Condition ")" NL Block ["else" NL Block] "end" "if".
	void If() {
		Expect(_if);
		bool negated = Accept(_not);
		Expect(_lpar);
		ConditionEmitter condition = Condition();
		Expect(_rpar);
		Expect(_nl);
		string elseLabel = NextLabelName();
		string endLabel = NextLabelName();
		if (condition != null) {
			// The jump skips the block when the condition does not hold.
			condition.IsForward = negated;
			condition.IsNegated = negated;
			condition.Target.LabelName = elseLabel;
			condition.EmitJump();
			AddInstruction(condition);
		}
		Block();
		if (Accept(_else)) {
			AddInstruction(new JumpInstruction(endLabel));
			AddInstruction(new CommentInstruction(elseLabel));
			Expect(_nl);
			Block();
			AddInstruction(new CommentInstruction(endLabel));
		} else {
			AddInstruction(new CommentInstruction(elseLabel));
		}
		Expect(_end);
		Expect(_if);
	}

	// Condition = (iparam | fparam) [ Relop Float ].
	ConditionEmitter Condition() {
		if (!Is(_iparam) && !Is(_fparam)) { SynErr(_iparam); return null; }
		Get();
		string name = ParameterName(t.val);
		int slot = ParameterSlot(t.val);
		string op = "!=";
		string valueText = "0";
		float value = 0;
		if (Between(_lt, _le)) {
			Get();
			op = t.val;
			value = Float();
			valueText = t.val;
		}
		ConditionEmitter condition = new ConditionEmitter(name, valueText);
		condition.Operator = op;
		condition.FieldContext.Values = new int[] { slot, FloatToIntBits(value) };
		return condition;
	}

	// Unreachable = "zzzzzzzzzzzzzzzz" ( "a" | "aa" | "b" | "c" | "d" | "e" | "f" ): keeps the hex
	// letters keywords; it has no meaning of its own.
	void Unreachable() {
		Expect(_zzz);
		if (Between(49, 55)) Get(); else SynErr(191);
		ReportError("Unexpected statement");
	}

	// MapCommand = HeaderCommand | ParameterStmt | MathOp | Set | Query | "grid" Pen Float
	//   | "render" digit "," digit ":" digit ["prelabelling"] | "drawz" digit
	//   | "index" digit ["," digit "," digit] | Unreachable | NL.
	void MapCommand() {
		RecordLineNumber(la.line);
		LineNumber = la.line;
		if (StartsHeader(la.kind)) { HeaderCommand(); return; }
		switch (la.kind) {
		case _nl:
			break;
		case _exit: case _if:
			ParameterStmt();
			break;
		case _iparam: case _fparam:
			MathOp();
			break;
		case _vartype:
			Set();
			break;
		case _streets: case _polygons: case _lines: case _points: case _point_addresses: case _custom:
			Query();
			break;
		case _grid: {
			Get();
			int pen = Pen();
			float spacing = Float();
			AddInstruction(OpCodes.grid, pen, FloatToIntBits(spacing));
			break;
		}
		case _render: {
			Get();
			Expect(_digit); int x = ParseInt(t.val);
			Expect(_comma);
			Expect(_digit); int y = ParseInt(t.val);
			Expect(_colon);
			Expect(_digit); int zoom = ParseInt(t.val);
			AddRenderCommand(x, y, zoom, Accept(_prelabelling) ? RenderMode.PreLabelling : RenderMode.Labelling);
			break;
		}
		case _drawz:
			Get();
			Expect(_digit);
			AddInstruction(OpCodes.drawZ, ParseInt(t.val));
			break;
		case _index: {
			Get();
			Expect(_digit); int first = ParseInt(t.val);
			if (Accept(_comma)) {
				Expect(_digit); int second = ParseInt(t.val);
				Expect(_comma);
				Expect(_digit); int third = ParseInt(t.val);
				AddInstruction(OpCodes.setIndex3, first, second, third);
			} else {
				AddInstruction(OpCodes.setIndex1, first);
			}
			break;
		}
		case _zzz:
			Unreachable();
			break;
		default:
			SynErr(192);
			break;
		}
	}

	// Query = "streets" StreetCommand | "polygons" PolyCommand | "lines" LineCommand
	//   | "points" PointCommand | "point_addresses" PointAddressCommand | "custom" CustomCommand.
	// Each query is followed by its render instructions and executeQry.
	void Query() {
		switch (la.kind) {
		case _streets: Get(); StreetCommand(); break;
		case _polygons: Get(); PolyCommand(); break;
		case _lines: Get(); LineCommand(); break;
		case _points: Get(); PointCommand(); break;
		case _point_addresses: Get(); PointAddressCommand(); break;
		case _custom: Get(); CustomCommand(); break;
		default: SynErr(193); return;
		}
		AddInstruction(OpCodes.executeQry);
	}

	// Set = vartype "=" ( Pen | "pen_mapped" ... | Brush | Color | Font | Label | Arrow | Shield
	//   | ColorMap | Symbol | vartype ).
	void Set() {
		Expect(_vartype);
		int variable = Variable(t.val);
		Expect(_assign);
		int value;
		switch (la.kind) {
		case _pen: case _pen_mapped: value = PenOrPen_Mapped(); break;
		case _brush: value = Brush(); break;
		case _hexdigit: case _lpar: value = Color(); break;
		case _font: value = Font(); break;
		case _label: value = Label(); break;
		case _arrow: value = Arrow(); break;
		case _shield: case _shieldmap: value = Shield(); break;
		case _colormap: value = ColorMap(); break;
		case _icon: case _dot: case _square: case _box: case _circle: value = Symbol(); break;
		case _vartype: Get(); value = Variable(t.val); break;
		default: SynErr(194); return;
		}
		if (variable != 0 && CheckVariableType(variable, value)) {
			AddInstruction(OpCodes.set, variable, value);
		}
	}

	// Brush = "brush" Brush2 | vartype.
	int Brush() {
		if (Accept(_vartype)) return TypedVariable(t.val, "BRUSH");
		if (!Accept(_brush)) { SynErr(195); return 0; }
		return Brush2();
	}

	// Brush2 = digit | Color | hexstring | "index" quotestr.
	int Brush2() {
		BrushElement brush = new BrushElement();
		if (Accept(_digit)) {
			brush.brushId = ParseInt(t.val);
		} else if (Is(_hexdigit) || Is(_lpar) || Is(_iparam)) {
			brush.brushId = Color();
		} else if (Accept(_hexstring)) {
			ArrayList bytes = new ArrayList();
			ParseHexBytes(bytes, t.val.Substring(2));
			brush.brushData = (byte[])bytes.ToArray(typeof(byte));
		} else if (Accept(_index)) {
			Expect(_quotestr);
			brush.brushIndex = Strings.GetOrAddString(Unquote(t.val));
		} else {
			SynErr(253);
			return 0;
		}
		return SymbolNames.Intern(brush);
	}

	// Float = digit [ "." digit ] | iparam | fparam.
	float Float() {
		if (Is(_digit)) {
			Get();
			string text = t.val;
			if (Is(_dot_sep)) {
				Get();
				Expect(_digit);
				text += "." + t.val;
			}
			return float.Parse(text, CultureInfo.InvariantCulture);
		}
		if (Is(_iparam) || Is(_fparam)) {
			Get();
			// A parameter used as a number stands for its value at compile time: the default.
			return 0;
		}
		SynErr(196);
		return 0;
	}

	// CustomRenderLines = PenOrPen_Mapped | Label | Arrow | vartype.
	void CustomRenderLines() {
		int symbol;
		switch (la.kind) {
		case _pen: case _pen_mapped: symbol = PenOrPen_Mapped(); break;
		case _label: symbol = Label(); break;
		case _arrow: symbol = Arrow(); break;
		case _vartype: Get(); symbol = Variable(t.val); break;
		default: SynErr(197); return;
		}
		AddInstruction(OpCodes.rndCustomLine, symbol);
	}

	// CustomRenderPoints = Symbol | Label.
	void CustomRenderPoints() {
		int symbol;
		switch (la.kind) {
		case _label: symbol = Label(); break;
		case _icon: case _dot: case _square: case _box: case _circle: case _vartype: symbol = Symbol(); break;
		default: SynErr(198); return;
		}
		AddInstruction(OpCodes.rndCustomPoint, symbol);
	}

	// QueryCustom = ( "lines" | "points" | "polygons" ) [ FilterCustom ] ":" renders.
	void QueryCustom(int table) {
		int kind = la.kind;
		if (kind != _lines && kind != _points && kind != _polygons) { SynErr(199); return; }
		Get();
		int filter = 0;
		if (!Is(_colon)) {
			StringBuilder text = new StringBuilder();
			FilterCustom(text);
			filter = Strings.GetOrAddString(text.ToString());
		}
		AddInstruction(kind == _lines ? OpCodes.qryLinesCustom : kind == _points ? OpCodes.qryPointsCustom : OpCodes.qryPolysCustom, table, filter);
		Expect(_colon);
		do {
			if (kind == _lines) CustomRenderLines();
			else if (kind == _points) CustomRenderPoints();
			else AddInstruction(OpCodes.rndCustomPoly, PolyRender());
		} while (Accept(_semicolon));
	}

	// StreetCommand = [ "country" CountryBlock ] StreetCommandCountry.
	void StreetCommand() {
		int country = 0;
		if (Accept(_country)) {
			country = CountryBlock();
		} else if (!IsStreetFilter(la.kind)) {
			SynErr(200);
			return;
		}
		if (!IsStreetFilter(la.kind)) { SynErr(201); return; }
		StreetCommandCountry(country);
	}

	static bool IsStreetFilter(int kind) {
		return (kind >= _super && kind <= _notTunnel) || kind == _filterstreet || kind == _func_class;
	}

	// StreetCommandCountry = FilterStreetsSpec { "," FilterStreetsSpec } [ "reversed" ] [ "linkwise" ]
	//   ":" StreetRender { ";" StreetRender }.
	void StreetCommandCountry(int country) {
		int classes = 0, include = 0, exclude = 0, pattern = 0, funcClass = -1;
		do {
			FilterStreetsSpec(ref classes, ref include, ref exclude, ref pattern, ref funcClass);
		} while (Accept(_comma));
		AddInstruction(OpCodes.qryStreet, classes, include, exclude, pattern, funcClass, country);
		if (Accept(_reversed)) AddInstruction(OpCodes.qryBackwards);
		if (Accept(_linkwise)) AddInstruction(OpCodes.qryLinkWise);
		if (!Is(_colon)) { SynErr(205); return; }
		Get();
		do {
			StreetRender();
		} while (Accept(_semicolon));
	}

	// StreetRender = PenOrPen_Mapped | Label | Arrow | Shield | Symbol | vartype | "drawz" digit
	//   | "intersections" Symbol | "trafficsignal" Symbol.
	void StreetRender() {
		switch (la.kind) {
		case _pen: case _pen_mapped: AddInstruction(OpCodes.rndStreet, PenOrPen_Mapped()); break;
		case _label: AddInstruction(OpCodes.rndStreet, Label()); break;
		case _arrow: AddInstruction(OpCodes.rndStreet, Arrow()); break;
		case _shield: case _shieldmap: AddInstruction(OpCodes.rndStreet, Shield()); break;
		case _icon: case _dot: case _square: case _box: case _circle:
			AddInstruction(OpCodes.rndStreet, Symbol()); break;
		case _vartype: Get(); AddInstruction(OpCodes.rndStreet, Variable(t.val)); break;
		case _drawz: Get(); Expect(_digit); AddInstruction(OpCodes.drawZ, ParseInt(t.val)); break;
		case _intersections: Get(); AddInstruction(OpCodes.rndInter, Symbol(), 0); break;
		case _trafficsignal: Get(); AddInstruction(OpCodes.rndInter, Symbol(), 1); break;
		default: SynErr(202); break;
		}
	}

	// CountryBlock = (quotestr | ident) : the country whose streets are queried.
	int CountryBlock() {
		if (Is(_quotestr) || Is(_ident)) {
			Get();
			return ParseCountry(Unquote(t.val));
		}
		SynErr(203);
		return 0;
	}

	// Symbol = Icon | Dot | ("square" | "circle") Symbol2 | "box" digit digit Float Float | vartype.
	int Symbol() {
		switch (la.kind) {
		case _icon: return Icon();
		case _dot: return Dot();
		case _square: case _circle: {
			bool square = Is(_square);
			Get();
			List<Pair<float, int>> points = Symbol2();
			if (square) {
				SymbolSquareCommand symbol = new SymbolSquareCommand();
				points.ForEach(delegate(Pair<float, int> p) { symbol.AddPoint(p.first, p.second); });
				return SymbolNames.Intern(symbol);
			} else {
				CircleSymbol symbol = new CircleSymbol();
				points.ForEach(delegate(Pair<float, int> p) { symbol.AddPoint(p.first, p.second); });
				return SymbolNames.Intern(symbol);
			}
		}
		case _box: {
			Get();
			BoxSymbol box = new BoxSymbol();
			Expect(_digit); box.Left = ParseInt(t.val);
			Expect(_digit); box.Top = ParseInt(t.val);
			box.Width = Float();
			box.Height = Float();
			return SymbolNames.Intern(box);
		}
		case _vartype:
			Get();
			return TypedVariable(t.val, "SYMBOL");
		default:
			SynErr(206);
			return 0;
		}
	}

	// Symbol2 = Float Color { "," Float Color }: sizes with their colours, inside out.
	List<Pair<float, int>> Symbol2() {
		List<Pair<float, int>> points = new List<Pair<float, int>>();
		do {
			if (!Is(_digit) && !Is(_iparam) && !Is(_fparam)) { SynErr(249); break; }
			float size = Float();
			points.Add(new Pair<float, int>(size, Color()));
		} while (Accept(_comma));
		return points;
	}

	// PenOrPen_Mapped = Pen | "pen_mapped" digit Float digit.
	int PenOrPen_Mapped() {
		if (Is(_pen) || Is(_vartype)) return Pen();
		if (Accept(_pen_mapped)) {
			PenMappedOperand pen = new PenMappedOperand();
			Expect(_digit); pen.PenId = ParseInt(t.val);
			pen.Scale = Float();
			Expect(_digit); pen.Flags = ParseInt(t.val);
			return SymbolNames.Intern(pen);
		}
		SynErr(207);
		return 0;
	}

	// Label = "label" [ "expandable" ] [ "colname" quotestr ] [ "upcase" ] [ Font ] [ Color [ Color ] ]
	//   { LabelOption }.
	int Label() {
		if (Accept(_vartype)) return TypedVariable(t.val, "LABEL");
		if (!Accept(_label)) { SynErr(208); return 0; }
		LabelCommand label = new LabelCommand();
		StringBuilder spec = new StringBuilder();
		if (Accept(_expandable)) label.IsWrapped = true;
		if (Accept(_colname)) {
			Expect(_quotestr);
			spec.Append(Unquote(t.val));
		}
		if (Accept(_upcase)) spec.Append(";UPCASE");
		int font = 0;
		if (Is(_font)) font = Font();
		if (Is(_hexdigit) || Is(_lpar)) {
			label.TextColor = Color();
			if (Is(_hexdigit) || Is(_lpar)) label.BackgroundColor = Color();
		}
		while (Between(_above_line, _no_abbrev) || Between(_on_symbol, _beside_symbol_centered)) {
			LabelOption(label, spec);
		}
		label.Id = spec.Length > 0 ? Strings.GetOrAddString(spec.ToString()) : 0;
		int symbol = SymbolNames.Intern(label);
		if (font != 0) {
			// The font goes with the label through a set of the label's own slot.
			AddInstruction(OpCodes.setP, symbol, font);
		}
		return symbol;
	}

	// Arrow = "arrow" digit Float Float | vartype.
	int Arrow() {
		if (Accept(_vartype)) return TypedVariable(t.val, "ARROW");
		if (!Accept(_arrow)) { SynErr(209); return 0; }
		ArrowInstruction arrow = new ArrowInstruction();
		Expect(_digit); arrow.Style = ParseInt(t.val);
		arrow.Length = Float();
		arrow.Width = Float();
		return SymbolNames.Intern(arrow);
	}

	// Shield = "shield" Shield2 Shield3 [ digit ] | "shieldmap" "[" ShieldMapper3 { "," ShieldMapper3 } "]" | vartype.
	int Shield() {
		if (Accept(_vartype)) return TypedVariable(t.val, "SHIELD");
		if (Accept(_shield)) {
			ShieldInstruction shield = new ShieldInstruction();
			shield.Kind = Shield2();
			shield.Address = Shield3();
			if (Accept(_digit)) shield.Length = ParseInt(t.val);
			return SymbolNames.Intern(shield);
		}
		if (Accept(_shieldmap)) {
			ShieldMapInstruction map = new ShieldMapInstruction();
			Expect(_lbrack);
			do {
				ShieldMapper3(map);
			} while (Accept(_comma));
			Expect(_rbrack);
			return SymbolNames.Intern(map);
		}
		SynErr(210);
		return 0;
	}

	// FilterStreetsSpec = "super" | "major" | "secondary" | "arterial" | "surface" | "pedestrian"
	//   | "restricted" | "ferry" | "all" | FilterStreetsSpec2.
	void FilterStreetsSpec(ref int classes, ref int include, ref int exclude, ref int pattern, ref int funcClass) {
		if (la.kind >= _super && la.kind < _all) {
			Get();
			classes |= 1 << (t.kind - _super);
		} else if (Accept(_all)) {
			classes |= (1 << (_all - _super)) - 1;
		} else if (IsStreetFilter(la.kind)) {
			FilterStreetsSpec2(ref include, ref exclude, ref pattern, ref funcClass);
		} else {
			SynErr(211);
		}
	}

	// FilterStreetsSpec2 = "ramp" | "^ramp" | "tollway" | "^tollway" | "tunnel" | "^tunnel"
	//   | filterstreet | "func_class" digit.
	void FilterStreetsSpec2(ref int include, ref int exclude, ref int pattern, ref int funcClass) {
		if (Between(_ramp, _notTunnel)) {
			Get();
			int bit = 1 << ((t.kind - _ramp) / 2);
			if ((t.kind - _ramp) % 2 == 0) include |= bit; else exclude |= bit;
		} else if (Accept(_filterstreet)) {
			pattern = Strings.GetOrAddString(t.val.Substring(1, t.val.Length - 2));
		} else if (Accept(_func_class)) {
			Expect(_digit);
			funcClass = ParseInt(t.val);
		} else {
			SynErr(212);
		}
	}

	// PolyCommand = FilterPolys { "," FilterPolys } ":" PolyRender { ";" PolyRender }.
	void PolyCommand() {
		List<int> types = new List<int>();
		if (!Between(_any, _golf_courses) && !Is(_digit) && !Is(_constant)) { SynErr(213); return; }
		do {
			FilterPolys(types);
		} while (Accept(_comma));
		AddTypeQuery(OpCodes.qryPoly, types);
		Expect(_colon);
		do {
			AddInstruction(OpCodes.rndPoly, PolyRender());
		} while (Accept(_semicolon));
	}

	// PolyRender = Brush | Pen | Label | vartype.
	int PolyRender() {
		switch (la.kind) {
		case _brush: return Brush();
		case _pen: return Pen();
		case _label: return Label();
		case _vartype: Get(); return Variable(t.val);
		default: SynErr(214); return 0;
		}
	}

	// FilterPolys = "any" | "countries" | ... | "golf_courses" | FilterPolys2.
	void FilterPolys(List<int> types) {
		if (Accept(_any)) types.Add(0);
		else if (Between(_countries, _golf_courses)) { Get(); types.Add(t.kind - _countries + 1); }
		else if (Is(_digit) || Is(_constant)) FilterPolys2(types);
		else SynErr(215);
	}

	// Pen = "pen" PenDashStyle Float Color | vartype.
	int Pen() {
		if (Accept(_vartype)) return TypedVariable(t.val, "PEN");
		if (!Accept(_pen)) { SynErr(216); return 0; }
		PenCommand pen = new PenCommand();
		pen.PenStyle = PenDashStyle();
		pen.Width = Float();
		pen.Color = Color();
		return SymbolNames.Intern(pen);
	}

	// FilterPolys2 = digit | constant: a polygon type by number or by enum constant.
	void FilterPolys2(List<int> types) {
		if (Accept(_digit)) types.Add(ParseInt(t.val));
		else if (Accept(_constant)) types.Add(ParseConstant(t.val));
		else SynErr(217);
	}

	// LineCommand = FilterLines { "," FilterLines } ":" LineRender { ";" LineRender }.
	void LineCommand() {
		List<int> types = new List<int>();
		if (!Is(_any) && !Between(_railways, _canals) && !Is(_digit) && !Is(_constant)) { SynErr(218); return; }
		do {
			FilterLines(types);
		} while (Accept(_comma));
		AddTypeQuery(OpCodes.qryLine, types);
		Expect(_colon);
		do {
			LineRender();
		} while (Accept(_semicolon));
	}

	// LineRender = PenOrPen_Mapped | Label | Arrow | Symbol | vartype.
	void LineRender() {
		int symbol;
		switch (la.kind) {
		case _pen: case _pen_mapped: symbol = PenOrPen_Mapped(); break;
		case _label: symbol = Label(); break;
		case _arrow: symbol = Arrow(); break;
		case _icon: case _dot: case _square: case _box: case _circle: symbol = Symbol(); break;
		case _vartype: Get(); symbol = Variable(t.val); break;
		default: SynErr(219); return;
		}
		AddInstruction(OpCodes.rndLine, symbol);
	}

	// FilterLines = "any" | "railways" | "rivers" | "canals" | FilterLines2.
	void FilterLines(List<int> types) {
		if (Accept(_any)) types.Add(0);
		else if (Between(_railways, _canals)) { Get(); types.Add(t.kind - _railways + 1); }
		else if (Is(_digit) || Is(_constant)) FilterLines2(types);
		else SynErr(220);
	}

	// FilterLines2 = digit | constant.
	void FilterLines2(List<int> types) {
		if (Accept(_digit)) types.Add(ParseInt(t.val));
		else if (Accept(_constant)) types.Add(ParseConstant(t.val));
		else SynErr(221);
	}

	// PointCommand = FilterPoints { "," FilterPoints } ":" PointRender { ";" PointRender }.
	void PointCommand() {
		List<int> types = new List<int>();
		if (!Is(_any) && !Between(_small_villages, _major_cities) && !Is(_digit) && !Is(_constant) && !Is(_quotestr)) { SynErr(222); return; }
		do {
			FilterPoints(types);
		} while (Accept(_comma));
		AddTypeQuery(OpCodes.qryPoint, types);
		Expect(_colon);
		do {
			PointRender();
		} while (Accept(_semicolon));
	}

	// PointRender = Symbol | Label.
	void PointRender() {
		int symbol;
		switch (la.kind) {
		case _label: symbol = Label(); break;
		case _icon: case _dot: case _square: case _box: case _circle: case _vartype: symbol = Symbol(); break;
		default: SynErr(223); return;
		}
		AddInstruction(OpCodes.rndPoint, symbol);
	}

	// FilterPoints = "any" | "small_villages" | ... | "major_cities" | FilterPoints2.
	void FilterPoints(List<int> types) {
		if (Accept(_any)) types.Add(0);
		else if (Between(_small_villages, _major_cities)) { Get(); types.Add(-(t.kind - _small_villages + 1)); }
		else if (Is(_digit) || Is(_constant) || Is(_quotestr)) FilterPoints2(types);
		else SynErr(224);
	}

	// FilterPoints2 = digit | constant | quotestr (a point type name in the string table).
	void FilterPoints2(List<int> types) {
		if (Accept(_digit)) types.Add(ParseInt(t.val));
		else if (Accept(_constant)) types.Add(ParseConstant(t.val));
		else if (Accept(_quotestr)) types.Add(1000000 + Strings.GetOrAddString(Unquote(t.val)));
		else SynErr(225);
	}

	// PointAddressCommand = FilterPointAddresses ":" PointAddressRender { ";" PointAddressRender }.
	void PointAddressCommand() {
		if (!Is(_any) && !Is(_digit) && !Is(_colon)) { SynErr(226); return; }
		int minimumZoom = FilterPointAddresses();
		AddInstruction(OpCodes.qryPointAddresses, minimumZoom);
		Expect(_colon);
		do {
			PointAddressRender();
		} while (Accept(_semicolon));
	}

	// PointAddressRender = Label | Symbol.
	void PointAddressRender() {
		if (Is(_label)) AddInstruction(OpCodes.rndPointAddresses, Label());
		else if (Is(_icon) || Is(_dot) || Is(_square) || Is(_box) || Is(_circle)) AddInstruction(OpCodes.rndPointAddresses, Symbol());
		else if (Accept(_vartype)) AddInstruction(OpCodes.rndPointAddresses, Variable(t.val));
		else SynErr(la.kind == _nl ? 228 : 227);
	}

	// FilterPointAddresses = [ "any" | digit ].
	int FilterPointAddresses() {
		if (Accept(_any) || Is(_colon)) return 0;
		if (Accept(_digit)) return ParseInt(t.val);
		SynErr(229);
		return 0;
	}

	// CustomCommand = quotestr QueryCustom: a query on a custom table.
	void CustomCommand() {
		if (!Accept(_quotestr)) { SynErr(230); return; }
		int table = Strings.GetOrAddString(Unquote(t.val));
		QueryCustom(table);
	}

	// FilterCustom = term { ("&" | "+") term };
	// term = "colname" quotestr ( ("starts_with" | "contains" | "ends_in" | "matches") quotestr | Relop Defined )
	//   | "length" Relop Float | "func_class" Relop digit.
	// The filter is kept as text in the string table, e.g. "NAME STARTS_WITH 'A' & LENGTH > 100".
	void FilterCustom(StringBuilder text) {
		for (;;) {
			if (Accept(_colname)) {
				Expect(_quotestr);
				text.Append(Unquote(t.val));
				if (Between(_starts_with, _matches)) {
					Get();
					text.Append(' ').Append(t.val.ToUpperInvariant());
					Expect(_quotestr);
					text.Append(" '").Append(Unquote(t.val)).Append('\'');
				} else if (Between(_lt, _le)) {
					Get();
					text.Append(' ').Append(t.val).Append(' ');
					Defined(text);
				} else {
					SynErr(232);
				}
			} else if (Accept(_length) || Accept(_func_class)) {
				text.Append(t.val.ToUpperInvariant());
				if (!Between(_lt, _le)) { SynErr(233); return; }
				Get();
				text.Append(' ').Append(t.val).Append(' ');
				text.Append(Float().ToString(CultureInfo.InvariantCulture));
			} else {
				SynErr(231);
				return;
			}
			if (Accept(_amp)) text.Append(" & ");
			else if (Accept(_plus)) text.Append(" + ");
			else if (Is(_colon)) return;
			else { SynErr(234); return; }
		}
	}

	// Defined = quotestr | Float | "null" | "true" | "false".
	void Defined(StringBuilder text) {
		if (Accept(_quotestr)) text.Append('\'').Append(Unquote(t.val)).Append('\'');
		else if (Is(_digit) || Is(_iparam) || Is(_fparam)) text.Append(Float().ToString(CultureInfo.InvariantCulture));
		else if (Accept(_null) || Accept(_true) || Accept(_false)) text.Append(t.val.ToUpperInvariant());
		else SynErr(235);
	}

	// Font = "font" (quotestr | digit) Float [ "," digit "," digit ] { Font2 } | vartype.
	int Font() {
		if (Accept(_vartype)) return TypedVariable(t.val, "FONT");
		if (!Accept(_font)) { SynErr(236); return 0; }
		FontInstruction font = new FontInstruction();
		if (Accept(_quotestr)) font.FontId = Strings.GetOrAddString(Unquote(t.val));
		else if (Accept(_digit)) font.FontId = ParseInt(t.val);
		else { SynErr(236); return 0; }
		font.Size = Float();
		if (Accept(_comma)) {
			Expect(_digit); font.OffsetX = ParseInt(t.val);
			Expect(_comma);
			Expect(_digit); font.OffsetY = ParseInt(t.val);
		}
		while (Is(_bold) || Is(_italic)) Font2(font);
		return SymbolNames.Intern(font);
	}

	// LabelOption = "above_line" | "on_line" | "below_line" | "on_symbol" | "beside_symbol"
	//   | "beside_symbol_centered" | "floating" | "overflow" | "always" | "street_overflow"
	//   | "curve_tolerance" Float | "bendy_labels" ("true" | "false") | "center_only"
	//   | "supertile_periodicity" digit | "no_abbrev".
	void LabelOption(LabelCommand label, StringBuilder spec) {
		Get();
		switch (t.kind) {
		case _above_line: case 118: label.Anchor = Category2.Start; break;
		case _on_line: case _on_symbol: label.Anchor = Category2.Middle; break;
		case _below_line: case 117: label.Anchor = Category2.End; break;
		case _floating: label.IsRotated = false; break;
		case _overflow: label.Priority = 2; break;
		case _always: label.Priority = 0; break;
		case _street_overflow: label.Priority = 3; break;
		case _curve_tolerance: label.Rotation = Float(); break;
		case _bendy_labels:
			if (Accept(_true)) label.IsRotated = true;
			else if (Accept(_false)) label.IsRotated = false;
			else SynErr(238);
			break;
		case _center_only: spec.Append(";CENTER"); break;
		case _supertile_periodicity: Expect(_digit); label.Layer = ParseInt(t.val); break;
		case _no_abbrev: spec.Append(";NOABBREV"); break;
		default: SynErr(237); break;
		}
	}

	// Font2 = "-bold" | "-italic".
	void Font2(FontInstruction font) {
		if (Accept(_bold)) font.IsBold = true;
		else if (Accept(_italic)) font.IsItalic = true;
		else SynErr(239);
	}

	// Color = hexdigit | "(" Color2 "," Color2 "," Color2 [ "," Color2 ] ")" | iparam | vartype.
	// A colour is a symbol; #RRGGBB or #AARRGGBB.
	int Color() {
		ColorCommand color = new ColorCommand();
		if (Accept(_hexdigit)) {
			string hex = t.val.Substring(1);
			if (hex.Length != 6 && hex.Length != 8) {
				ReportError("Colour '{0}' needs 6 or 8 hex digits", t.val);
				return 0;
			}
			int at = 0;
			if (hex.Length == 8) { color.Alpha = ParseHexByte(hex.Substring(0, 2)); at = 2; }
			color.Red = ParseHexByte(hex.Substring(at, 2));
			color.Green = ParseHexByte(hex.Substring(at + 2, 2));
			color.Blue = ParseHexByte(hex.Substring(at + 4, 2));
		} else if (Accept(_lpar)) {
			color.Red = Color2();
			Expect(_comma);
			color.Green = Color2();
			Expect(_comma);
			color.Blue = Color2();
			if (Accept(_comma)) color.Alpha = Color2();
			Expect(_rpar);
		} else if (Accept(_iparam) || Accept(_fparam)) {
			color.ColorIndex = ParameterSlot(t.val);
		} else if (Accept(_vartype)) {
			return TypedVariable(t.val, "COLOR");
		} else {
			SynErr(240);
			return 0;
		}
		return SymbolNames.Intern(color);
	}

	// Shield2 = "first_num" | "whole" | "num_word" | "num_only": which part of the road number is shown.
	ShieldInstruction.ShieldKind Shield2() {
		if (Between(_first_num, _num_only)) {
			Get();
			return (ShieldInstruction.ShieldKind)(t.kind - _first_num);
		}
		SynErr(241);
		return ShieldInstruction.ShieldKind.Standard;
	}

	// Shield3 = "us_interstate" | "us_hwy" | "canada_hwy" | "default" | Symbol: the shield's picture.
	int Shield3() {
		if (Between(_us_interstate, _canada_hwy)) { Get(); return -(t.kind - _us_interstate + 1); }
		if (Accept(_default)) return 0;
		if (Is(_icon) || Is(_dot) || Is(_square) || Is(_box) || Is(_circle) || Is(_vartype)) return Symbol();
		SynErr(242);
		return 0;
	}

	// ShieldMapper3 = (constant | digit) ":" (digit | "default") digit.
	void ShieldMapper3(ShieldMapInstruction map) {
		int option;
		if (Accept(_constant)) option = ParseConstant(t.val);
		else if (Accept(_digit)) option = ParseInt(t.val);
		else { SynErr(243); return; }
		Expect(_colon);
		int first;
		if (Accept(_digit)) first = ParseInt(t.val);
		else if (Accept(_default)) first = 0;
		else { SynErr(244); return; }
		Expect(_digit);
		map.AddEntry((RouteOption)option, first, ParseInt(t.val));
	}

	// ColorMap = "colormap" "[" ColorMapInner { "," ColorMapInner } "]" | vartype.
	int ColorMap() {
		if (Accept(_vartype)) return TypedVariable(t.val, "COLORMAP");
		if (!Accept(_colormap)) { SynErr(245); return 0; }
		ColorMapElement map = new ColorMapElement();
		Expect(_lbrack);
		do {
			ColorMapInner(map);
		} while (Accept(_comma));
		Expect(_rbrack);
		return SymbolNames.Intern(map);
	}

	// ColorMapInner = [ "+" ] (constant | digit) ":" digit ":" (Color | "default");
	// "+" marks a versioned entry.
	void ColorMapInner(ColorMapElement map) {
		bool versioned = Accept(_plus);
		int option;
		if (Accept(_constant)) option = ParseConstant(t.val);
		else if (Accept(_digit)) option = ParseInt(t.val);
		else { SynErr(246); return; }
		Expect(_colon);
		if (!Accept(_digit)) { SynErr(247); return; }
		int index = ParseInt(t.val);
		Expect(_colon);
		int color;
		if (Accept(_default)) color = 0;
		else if (Is(_hexdigit) || Is(_lpar) || Is(_iparam) || Is(_vartype)) color = Color();
		else { SynErr(248); return; }
		if (versioned) map.AddVersionedEntry((RouteOption)option, index, color);
		else map.AddEntry((RouteOption)option, index, color);
	}

	// Icon = "icon" (quotestr | digit | hexstring) Float Float [ Float ] [ "layer" digit ].
	int Icon() {
		if (!Accept(_icon)) { SynErr(250); return 0; }
		IconSymbol icon = new IconSymbol();
		if (Accept(_quotestr)) icon.SymbolId = Strings.GetOrAddString(Unquote(t.val));
		else if (Accept(_digit)) icon.ResourceId = ParseInt(t.val);
		else if (Accept(_hexstring)) {
			ArrayList bytes = new ArrayList();
			ParseHexBytes(bytes, t.val.Substring(2));
			icon.ImageData = (byte[])bytes.ToArray(typeof(byte));
		} else { SynErr(251); return 0; }
		icon.Width = Float();
		icon.Height = Float();
		if (Is(_digit)) icon.Scale = Float();
		if (Accept(_layer)) {
			Expect(_digit);
			icon.Layer = ParseInt(t.val);
		}
		return SymbolNames.Intern(icon);
	}

	// Dot = "dot" ("round" | "square") Float Color.
	int Dot() {
		Expect(_dot);
		SymbolDotItem dot = new SymbolDotItem();
		if (Accept(_round)) dot.Flagged = false;
		else if (Accept(_square)) dot.Flagged = true;
		else { SynErr(252); return 0; }
		dot.Value = Float();
		dot.Row = Color();
		return SymbolNames.Intern(dot);
	}

	// PenDashStyle = "solid" | "dash" | "dashdot" | "dashdotdot" | "railway" | "monorail".
	int PenDashStyle() {
		if (la.kind >= _solid && la.kind <= _monorail) {
			Get();
			return t.kind - _solid;
		}
		SynErr(254);
		return 0;
	}

	// Color2 = digit (0 to 255).
	int Color2() {
		if (!Accept(_digit)) { SynErr(255); return 0; }
		int value = ParseInt(t.val);
		if (value > 255) ReportError("Colour value {0} is above 255", value);
		return value;
	}

	// --- helpers -------------------------------------------------------------------------------

	void AddTypeQuery(OpCodes opCode, List<int> types) {
		List<int> arguments = new List<int>();
		arguments.Add(types.Count);
		arguments.AddRange(types);
		AddInstruction(opCode, arguments.ToArray());
	}

	int ParseInt(string text) {
		int value;
		if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) {
			ReportError("Number '{0}' is out of range", text);
		}
		return value;
	}

	static string Unquote(string text) {
		if (text.Length >= 2 && (text[0] == '"' || text[0] == '\'') && text[text.Length - 1] == text[0]) {
			return text.Substring(1, text.Length - 2);
		}
		return text;
	}

	static string ParameterName(string text) {
		return text.TrimEnd('!').ToUpperInvariant();
	}

	/// <summary>The slot of a parameter; known parameters need no declaration, others do.</summary>
	int ParameterSlot(string text) {
		string name = ParameterName(text);
		object slot = symbolMap[name];
		if (slot != null) return (int)slot;
		int known = SymbolStrings.AddString(name, false);
		if (known >= 0 && MapStyle.KnownParameterNames.Contains(name)) return known;
		ReportError("Parameter {0} is not declared", text);
		return 0;
	}

	/// <summary>The id of a declared variable (a negative number).</summary>
	int Variable(string text) {
		object id = variables[text.ToUpperInvariant()];
		if (id == null) {
			ReportError("Variable {0} is not declared", text);
			return 0;
		}
		return (int)id;
	}

	int TypedVariable(string text, string type) {
		int id = Variable(text);
		if (id != 0) CheckVariableType(id, type);
		return id;
	}
}
}
