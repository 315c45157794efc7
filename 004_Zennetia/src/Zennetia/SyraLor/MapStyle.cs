#pragma warning disable 1591
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Reflection;
using System.Globalization;

using Zennetia.SyraLor.Compiler.Assembler;

using Zennetia.SyraLor.Exceptions;
using Support;

namespace Zennetia.SyraLor
{
    public class MapStyle
    {
        internal static readonly List<string> KnownParameterNames = new List<string>()
            {
                "****UNUSEDSLOT*****",
                "%SCALE",
                "%QUALITY",
                "%CENTER_LAT",
                "%CENTER_LON",
                "%HAVE_GLOBAL",
                "%PLATFORM",
                "%ZOOM",
                "%PSMEQ"
            };

        private static object syncRoot = new object();

        private static MapStyle builtinDefault;
        private static MapStyle builtinBlank;
        private static MapStyle builtinMobile;
        private static MapStyle builtinLegacy;

        internal readonly byte[] SourceBytes;
        internal readonly bool isEncrypted;
        internal readonly string ContentHash;
        internal int[] ParameterValues;
        internal readonly byte[] Bytecode;
        internal readonly SymbolTable Symbols;
        internal readonly Hashtable ParameterIndices;
        internal readonly Hashtable Properties;
        internal StyleCompiler Assembler;
        internal Dictionary<string, object> TemplateVariables;
        private readonly int paramsSlot;
        private readonly bool is3d;

        private MapStyle(byte[] instr, SymbolTable symbols, Hashtable symbolLookup, Hashtable properties)
        {
            Bytecode = instr;
            Symbols = symbols;
            ParameterIndices = symbolLookup;
            Properties = properties;
            TemplateVariables = new Dictionary<string, object>();
            ParameterValues = new int[symbols.Count];

            for (int i = 0; i < ParameterValues.Length; ++i)
            {
                // Every slot starts as the packed form of -1, the marker for a parameter that has
                // no value yet; SetParameter refuses negative values, so a caller can never store
                // this marker by accident.
                ParameterValues[i] = ParameterEncoder.f2i(-1.0f);
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "API Method")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1061:DoNotHideBaseClassMethods", Justification = "API Method")]
        public MapStyle Clone()
        {
            // The clone is rebuilt from the same source, compiler and bytecode, so its parameter
            // values start unset and its template variables start empty instead of being copied
            // from this instance. A style read with CreateFromBinary has no compiler; its clone
            // shares its tables and bytecode and keeps the parameter values it was read with.
            if (Assembler == null)
                return new MapStyle(Bytecode, Symbols, ParameterIndices, Properties) { ParameterValues = (int[])ParameterValues.Clone() };
            return new MapStyle(SourceBytes, isEncrypted, Assembler, Bytecode, is3d);
        }

        internal MapStyle(byte[] source, bool encrypted, StyleCompiler assembler, byte[] bytecode, bool is3d)
            : this(bytecode, assembler.symtab, assembler.symbolMap, assembler.properties)
        {
            isEncrypted = encrypted;
            // The hash is taken from the source bytes as given, before any decryption, so an
            // encrypted style is hashed on its encrypted form.
            ContentHash = GenerateHash(source);

            Assembler = assembler;
            SourceBytes = source;
            paramsSlot = assembler.paramsSlot;
            this.is3d = is3d;
        }

        internal bool IsProtected
        {
            // This returns the flag set by the decryptor while reading encrypted source; a style
            // from plain source is always false.
            get { return is3d; }
        }

        /// <summary>
        /// Creates a parameter evaluator for this Style.
        /// </summary>
        /// <returns>The parameter evaluator.</returns>
        internal ParameterEncoder CreateEvaluator()
        {
            return new ParameterEncoder(this);
        }

        internal int VariableCount
        {
            // The count comes from the compiler's slot value; a style read with CreateFromBinary
            // does not set it, so it reads 0 there.
            get { return paramsSlot; }
        }

        /// <summary>
        /// Gets a list of all of the tunable parameter names in this Style.
        /// Each parameter must have a default value associated with it so that
        /// the there is an initial value for the parameter.
        /// </summary>
        /// <value>The parameter names.</value>
#pragma warning disable 1591
        public string[] ParameterNames
        {
            get
            {
                ArrayList nameList = new ArrayList();

                foreach (DictionaryEntry k in ParameterIndices)
                {
                    // Keys are stored with a leading '%', which is stripped here, so a key "%ZOOM"
                    // is returned as "ZOOM". The order follows the Hashtable and is not fixed.
                    nameList.Add(k.Key.ToString().TrimStart('%'));
                }

                return (string[])nameList.ToArray(typeof(string));
            }
        }
#pragma warning restore 1591

        /// <summary>
        /// Checks to see if this Style includes a parameter with the specified
        /// name.
        /// </summary>
        /// <param name="name">
        /// The name of the parameter to check for.
        /// </param>
        /// <returns>
        /// A value indicating if this Style has a parameter with the specified name.
        /// </returns>
        public bool HasParameter(string name)
        {
            return ParameterIndices[NormalizeParameterName(name)] != null;
        }

        /// <summary>
        /// Sets a template variable in this Style.  This template variable can
        /// be used in the Display command to retrieve the specified value.  The
        /// name of the parameter cannot start with the % character. Template
        /// variables can only hold values derived from strings, Booleans and
        /// numbers.
        /// </summary>
        /// <param name="name">
        /// The (non-%) name of the parameter.
        /// </param>
        /// <param name="value">
        /// The value to set the template variable to.
        /// </param>
        public void SetTemplateVariable(string name, object value)
        {
            // An existing value with the same name is replaced.
            TemplateVariables[name] = value;
        }

        /// <summary>
        /// Gets the value of the specified template variable.
        /// </summary>
        /// <param name="name">
        /// The (non-%) name of the parameter.
        /// </param>
        /// <returns>
        /// The current value of the specified parameter.
        /// </returns>
        public object GetTemplateVariable(string name)
        {
            object val;
            // A name that was never set gives null.
            TemplateVariables.TryGetValue(name, out val);
            return val;
        }

        /// <summary>
        /// Gets the value of the specified parameter in this Style.
        /// </summary>
        /// <param name="name">
        /// The name of the parameter.
        /// </param>
        /// <returns>
        /// The value of the specified parameter.
        /// </returns>
        public float GetParameterValue(string name)
        {
            object o = ParameterIndices[NormalizeParameterName(name)];
            if (o != null)
            {
                // Values are stored packed as int and unpacked to float here; a name that is not a
                // parameter gives 0.
                return ParameterEncoder.i2f(ParameterValues[(int)o]);
            }
            return 0;
        }

        /// <summary>
        /// Clears the value of the specified parameter to its default state as
        /// per the values in the Style DEF section.
        /// </summary>
        /// <param name="name"> The parameter to be set to *unset*.</param>
        public void ClearParameter(string name)
        {
            object o = ParameterIndices[NormalizeParameterName(name)];
            if (o != null)
            {
                // Writing the -1 marker back returns the parameter to the unset state rather than
                // storing a value; unknown names are ignored.
                ParameterValues[(int)o] = ParameterEncoder.f2i(-1.0f);
            }
        }

        /// <summary>
        /// Gets the name of this Style (NAME property).
        /// </summary>
        /// <value>The style name.</value>
        public string Name
        {
            get
            {
                return GetProperty("name");
            }
        }

        /// <summary>
        /// Gets the version of this Style (VERSION property).
        /// </summary>
        /// <value>The style version.</value>
        public string Version
        {
            get
            {
                return GetProperty("version");
            }
        }

        /// <summary>
        /// Gets the identifier for this Style.  If this style has a Name and
        /// Version property, the Id is the Name and Version joined with an
        /// underscore.  If no Name and Version properties are provided, the
        /// Id is an MD5 hash of the Style.
        /// </summary>
        /// <value>The style id.</value>
        public string Id
        {
            [System.Diagnostics.CodeAnalysis.SuppressMessage(
                "Microsoft.Globalization", "CA1309:UseOrdinalStringComparison",
                Justification = "invariant for is only useful if in string.Compare")]
            get
            {
                // The Id is "Name_Version" only when both are non-empty, for example "city_2" for
                // name "city" and version "2"; otherwise it falls back to the hash of the source
                // bytes.
                if (!string.IsNullOrEmpty(Name) &&
                    !string.IsNullOrEmpty(Version))
                {
                    return string.Format("{0}_{1}", Name, Version);
                }
                else
                {
                    return ContentHash;
                }
            }
        }

        /// <summary>
        /// Gets a list of the property names in this Style.
        /// </summary>
        /// <returns>
        /// A list of the property names in this Style.
        /// </returns>
        public string[] GetPropertyNames()
        {
            string[] retVal = new string[Properties.Count];
            Properties.Keys.CopyTo(retVal, 0);
            return retVal;
        }

        /// <summary>
        /// Gets the description of this Style (Description property).
        /// </summary>
        /// <value>The style description.</value>
        public string Description
        {
            get
            {
                return GetProperty("description");
            }
        }

        /// <summary>
        /// Retrieves the value for the specified property in this Style.
        /// </summary>
        /// <param name="name">
        /// The name of the property.
        /// </param>
        /// <returns>
        /// The value of the specified property.
        /// </returns>
        public string GetProperty(string name)
        {
            // Property keys are looked up in lower case, and a missing property gives an empty
            // string rather than null, so Name and Version can be tested with IsNullOrEmpty.
            string val = (string)Properties[name.ToLower()];
            if (val == null)
            {
                return "";
            }
            else
            {
                return val;
            }
        }

        private static string GenerateHash(byte[] basestyle)
        {
            //  step 1, calculate MD5 hash from input
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] hash = md5.ComputeHash(basestyle);

            // step 2, convert byte array to hex string
            var sb = new StringBuilder(hash.Length * 2);
            for (int i = 0; i < hash.Length; i++)
            {
                // Each byte becomes upper-case hex with the "X" format and no padding, so the byte
                // 0x0A is written as "A" and 0xFF as "FF".
                sb.Append(hash[i].ToString("X", CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Saves this Style as a serialized MapStyle to the specified stream.
        /// </summary>
        /// <param name="s">
        /// The stream to save the MapStyle to.
        /// </param>
        public void SaveToBinary(Stream s)
        {
            // Disposing the writer also closes the caller's stream, so nothing more can be written
            // to it after this call.
            using (var writer = new BinaryWriter(s))
            {
                uint a = GbInit.GetManagedVersion();
                writer.Write(a);
                // Each string table entry is written with its current packed value and a flag
                // saying whether it is a tunable parameter; CreateFromBinary reads these three
                // fields back in this exact order.
                writer.Write(Symbols.Strings.Count);
                for (int i = 0; i < Symbols.Strings.Count; ++i)
                {
                    var sym = (string)Symbols.Strings[i];
                    writer.Write(sym);
                    writer.Write(ParameterValues[i]);
                    writer.Write(ParameterIndices.ContainsKey(sym));
                }
                writer.Write(Properties.Count);
                {
                    foreach (DictionaryEntry e in Properties)
                    {
                        writer.Write((string)e.Key);
                        writer.Write(e.Value.ToString());
                    }
                }

                // Each variable slot from 0 to VariableCount - 1 is written as its number in text
                // followed by the same number, for example slot 3 as "3" then 3.
                writer.Write(VariableCount);
                for (int i = 0; i < VariableCount; i++)
                {
                    writer.Write(i.ToString(CultureInfo.InvariantCulture));
                    writer.Write(i);
                }

                // The length goes before the bytecode so the reader knows how many bytes to take
                // with ReadBytes.
                writer.Write(Bytecode.Length);
                writer.Write(Bytecode);
            }
        }

        /// <summary>
        /// Creates a new MapStyle from the serialized MapStyle in the passed stream.
        /// </summary>
        /// <param name="s">
        /// The stream containing the serialized MapStyle.
        /// </param>
        /// <returns>
        /// A new MapStyle instance.
        /// </returns>
        public static MapStyle CreateFromBinary(Stream s)
        {
            // Disposing the reader closes the caller's stream once the style has been read.
            using (var reader = new BinaryReader(s))
            {
                uint version = reader.ReadUInt32();
                // The saved version must match the running library exactly; any other value is
                // rejected before the rest of the stream is read, because the layout and bytecode
                // are tied to that version.
                if (version != GbInit.GetManagedVersion())
                {
                    string message = string.Format(
                        "Style created with version {0} but current " +
                            "version of SyraLor is {1}",
                        Settings.FromIntVersion(version), Settings.Version);
                    throw new MapStyleVersionMismatchException(message);
                }

                var st = new SymbolTable(0);
                var symbolLookup = new Hashtable();

                List<int> paramValues = new List<int>();
                // The count comes first and each entry is a string, a packed value and a flag, in
                // the same order SaveToBinary writes them, so positions in the string table line
                // up with ParameterValues.
                for (int i = reader.ReadInt32(); i > 0; i--)
                {
                    string str = reader.ReadString();
                    int val = reader.ReadInt32();
                    bool sym = reader.ReadBoolean();

                    // The key is the entry's position in read order, which rebuilds the same
                    // indices the saved style used, so the bytecode's references still resolve.
                    int key = st.Strings.Count;
                    st.StringLookup[str] = key;
                    st.Strings.Add(str);

                    // Only strings flagged as parameters go back into the name lookup; the others
                    // stay in the string table alone, so HasParameter and the parameter setters
                    // see the same set as before saving.
                    if (sym)
                    {
                        symbolLookup[str] = key;
                    }

                    paramValues.Add(val);
                }

                var properties = new Hashtable();
                for (int i = reader.ReadInt32(); i > 0; i--)
                {
                    string t = reader.ReadString();
                    string v = reader.ReadString();

                    properties[t] = v;
                }

                // The variable slots SaveToBinary writes before the bytecode are passed over.
                for (int i = reader.ReadInt32(); i > 0; i--)
                {
                    reader.ReadString();
                    reader.ReadInt32();
                }

                int insLength = reader.ReadInt32();
                byte[] instr = reader.ReadBytes(insLength);
                // The constructor fills every slot with the unset marker; the initializer then
                // replaces that array with the saved values, so parameters set before saving come
                // back as set.
                return new MapStyle(instr, st, symbolLookup, properties)
                {
                    ParameterValues = paramValues.ToArray()
                };
            }
        }

        /// <summary>
        /// Set the value of the specified parameter in this Style.  This value
        /// can be later retrieved if the Style is serialized.  If the value of
        /// the parameter set is NaN (Float.NaN), the parameter is reset to
        /// the default value.
        /// </summary>
        /// <param name="name">
        /// The name of the parameter.
        /// </param>
        /// <param name="val">
        /// The value for the parameter.
        /// </param>
        public void SetParameter(string name, bool val)
        {
            SetParameter(name, val ? 1.0f : 0.0f);
        }

        /// <summary>
        /// Set the value of the specified parameter in this Style.  This value
        /// can be later retrieved if the Style is serialized.  If the value of
        /// the parameter set is NaN (Float.NaN), the parameter is reset to
        /// the default value.
        /// </summary>
        /// <param name="name">
        /// The name of the parameter.
        /// </param>
        /// <param name="val">
        /// The value for the parameter.
        /// </param>
        public void SetParameter(string name, float val)
        {
            // Negative values are rejected because -1 is the unset marker. NaN fails the
            // comparison, so it is not rejected here and is passed on to the encoder.
            if (val < 0)
            {
                throw new ArgumentOutOfRangeException("val", string.Format("Parameter values must be non-negative ({0})", val));
            }

            SetParameterIndex(name, ParameterEncoder.f2i(val));
        }

        internal string NormalizeParameterName(string symbol)
        {
            // An empty name throws because there is no first character to test for the '%' prefix.
            if (symbol.Length == 0)
            {
                throw new UnexpectedArgumentException("Parameter name is an empty string");
            }
            // Names are stored with a leading '%' and in upper case, so "zoom", "%zoom" and "ZOOM"
            // all become "%ZOOM".
            if (symbol[0] != '%')
            {
                symbol = '%' + symbol;
            }
            return symbol.ToUpper();
        }

        internal void SetParameterIndex(string name, int val)
        {
            var sym = ParameterIndices[NormalizeParameterName(name)];
            // Unknown names are ignored, and a value equal to the current one leaves the array
            // untouched.
            if (sym != null && ParameterValues[(int)sym] != val)
            {
                ParameterValues[(int)sym] = val;
            }
        }

        private static MapStyle CreateFromManifestResource(string name)
        {
            var resource = "Zennetia.SyraLor.MapStyle.MDL." + name;
            // Resource names ending in ".ecm" are treated as encrypted; any other name is compiled
            // as plain source.
            if (name.EndsWith(".ecm", StringComparison.OrdinalIgnoreCase))
            {
                ArrayList errs;
                var assembly = Assembly.GetExecutingAssembly();
                return CreateFromEncrypted(assembly.GetManifestResourceStream(resource), out errs, false);
            }
            else
            {
                var assembly = Assembly.GetExecutingAssembly();
                return Create(assembly.GetManifestResourceStream(resource));
            }
        }

        private static MapStyle CreateFromManifestResource(string name, bool encrypted)
        {
            var resource = "Zennetia.SyraLor.MapStyle.MDL." + name;
            if (!encrypted)
            {
                var assembly = Assembly.GetExecutingAssembly();
                return Create(assembly.GetManifestResourceStream(resource));
            }

            ArrayList errs;
            var assembly2 = Assembly.GetExecutingAssembly();
            return CreateFromEncrypted(assembly2.GetManifestResourceStream(resource), out errs, false);
        }

        private static MapStyle CreateFromManifestResource(string name, out ArrayList warnings, bool DebugInfo)
        {
            var resource = "Zennetia.SyraLor.MapStyle.MDL." + name;

            if (name.EndsWith(".ecm", StringComparison.OrdinalIgnoreCase))
            {
                var assembly = Assembly.GetExecutingAssembly();
                return CreateFromEncrypted(assembly.GetManifestResourceStream(resource), out warnings, DebugInfo);
            }
            else
            {
                ArrayList errs;
                var assembly2 = Assembly.GetExecutingAssembly();
                // The plain path goes through BuildStyleFromStream directly so the compiler
                // warnings reach the caller.
                return BuildStyleFromStream(ConvertToMemoryStream(assembly2.GetManifestResourceStream(resource)), false, out warnings, out errs, DebugInfo);
            }
        }

        private static MapStyle LoadBuiltInStyle(string styleName, string resourceName)
        {
            MapStyle style = CreateFromManifestResource(resourceName);
            // A failed compile returns null instead of throwing, so a built-in style that will not
            // compile is reported here as an exception.
            if (style == null)
            {
                throw new InvalidProgramException(string.Format("Could not compile the {0} style", styleName));
            }
            return style;
        }

        /// <summary>Gets the default style.</summary>
        /// <value>The default style. </value>
        public static MapStyle DefaultStyle
        {
            get
            {
                // The lock makes the first caller load and compile the style once; later callers
                // get the same cached instance.
                lock (syncRoot)
                {
                    if (builtinDefault == null)
                    {
                        // The setting is read only on first use; changing it after the default
                        // style has been loaded has no effect until the cache is cleared.
                        var file = (Settings.UseLegacyStyle ? "legacy" : "navteq") + ".ecm";
                        builtinDefault = LoadBuiltInStyle("default", file);
                    }
                    return builtinDefault;
                }
            }
        }

        /// <summary>Gets the mobile style designed for use with mobile devices.</summary>
        /// <value>The mobile style.</value>
        public static MapStyle MobileStyle
        {
            get
            {
                lock (syncRoot)
                {
                    if (builtinMobile == null)
                    {
                        builtinMobile = LoadBuiltInStyle("mobile", "mobile.ecm");
                    }
                    return builtinMobile;
                }
            }
        }

        /// <summary>Gets the legacy style, clone of the default legacy style produced by SyraLor prior to release 3.3.</summary>
        /// <value>The legacy style.</value>
        public static MapStyle LegacyStyle
        {
            get
            {
                lock (syncRoot)
                {
                    if (builtinLegacy == null)
                    {
                        builtinLegacy = LoadBuiltInStyle("legacy", "legacy.ecm");
                    }
                    return builtinLegacy;
                }
            }
        }

        /// <summary>Gets the transparent map style. This map style will not produce any drawing, and can
        /// be used in situations where a map style must be specified but no actual drawing is required.</summary>
        /// <value>The transparent style.</value>
        public static MapStyle TransparentStyle
        {
            get
            {
                lock (syncRoot)
                {
                    // The transparent style is compiled from a two-line source that declares an
                    // empty map, so it draws nothing.
                    if (builtinBlank != null)
                    {
                        return builtinBlank;
                    }

                    using (var ms = new MemoryStream())
                    {
                        byte[] src = Encoding.ASCII.GetBytes(string.Format("BEGIN MAP\nEND MAP"));
                        ms.Write(src, 0, src.Length);
                        ms.Seek(0, SeekOrigin.Begin);
                        builtinBlank = Create(ms);
                    }

                    return builtinBlank;
                }
            }
        }

        /// <summary>
        /// Creates a MapStyle instance from the passed Chameleon stream.
        /// </summary>
        /// <param name="Chameleon">
        /// The Chameleon source.
        /// </param>
        /// <returns>
        /// A MapStyle instance.
        /// </returns>
        public static MapStyle Create(Stream Chameleon)
        {
            ArrayList errs;
            return Create(Chameleon, out errs, false);
        }

        /// <summary> Create a mapstyle from the source files at the specified
        /// filename. The array of Exceptions will be filled with any parse
        /// exceptions encountered
        /// </summary>
        /// <param name="Filename">MapStyle or Chameleon source</param>
        /// <param name="Errors">MapStyle source will be filled with any exceptions that occured while compiling the map style</param>
        /// <param name="DebugInfo">A value indicating whether or not the include debugging information.</param>
        /// <returns>A MapStyle instance.</returns>
        public static MapStyle Create(string filename, out ArrayList Errors, bool DebugInfo)
        {
            using (var fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                ArrayList messages;
                // convert the stream to memory stream
                // allows testing if the stream is seekable
                return BuildStyleFromStream(ConvertToMemoryStream(fs), System.IO.Path.GetExtension(filename).ToLower() == ".ecm", out Errors, out messages, DebugInfo);
            }
        }

        ///<summary>Create a mapstyle from the source files at the specified filename. The array of Exceptions will be filled with any parse exceptions encountered</summary>
        ///<param name="Filename">MapStyle or Chameleon source</param>
        ///<param name="Errors">MapStyle source will be filled with any exceptions that occured while compiling the map style</param>
        ///<param name="warnings">MapStirle soruce will be filled with any compiler warnings generated while compiling the map style</param>
        ///<param name="DebugInfo">A value indicating whether or not the include debugging information.</param>
        public static MapStyle Create(string filename, out ArrayList Errors, out ArrayList warnings, bool DebugInfo)
        {
            using (var fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // convert the stream to memory stream
                // allows testing if the stream is seekable
                return BuildStyleFromStream(ConvertToMemoryStream(fs), System.IO.Path.GetExtension(filename).ToLower() == ".ecm", out Errors, out warnings, DebugInfo);
            }
        }

        /// <summary> Decrypts a Chameleon source stream and creates a MapStyle
        /// from the decrypted source
        /// </summary>
        /// <param name="Chameleon">Src</param>
        /// <param name="Errors">MapStyle source will be filled with any exceptions that occured while compiling the map style</param>
        /// <param name="DebugInfo">A value indicating whether or not the include debugging information.</param>
        /// <returns>A MapStyle instance.</returns>
        public static MapStyle CreateFromEncrypted(Stream Chameleon, out ArrayList Errors, bool DebugInfo)
        {
            ArrayList messages;
            using (var ms = ConvertToMemoryStream(Chameleon))
            {
                return BuildStyleFromStream(ms, true, out Errors, out messages, DebugInfo);
            }
        }

        /// <summary>Create a mapstyle from the source files at the specified filename.</summary>
        /// <param name="Filename">MapStyle or Chameleon source</param>
        /// <returns>A MapStyle instance.</returns>
        public static MapStyle Create(string filename)
        {
            ArrayList errs;
            return Create(filename, out errs, false);
        }

        /// <summary> Create a mapstyle from the source files at the specified
        /// filename. The array of Exceptions will be filled with any parse
        /// exceptions encountered, and the
        /// </summary>
        /// <param name="Chameleon">MapStyle or Chameleon source stream</param>
        /// <param name="Errors">MapStyle source will be filled with any exceptions that occured while compiling the map style</param>
        /// <param name="DebugInfo">A value indicating whether or not the include debugging information.</param>
        /// <returns>A MapStyle instance.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "long", Justification = "The variable in this case refers to the location not the C# type")]
        public static MapStyle Create(Stream Chameleon, out ArrayList Errors, bool DebugInfo)
        {
            ArrayList warnings;
            return Create(Chameleon, out Errors, out warnings, DebugInfo);
        }

        ///<summary> Create a mapstyle from the source files at the specified
        ///filename. The array of Exceptions will be filled with any parse
        ///exceptions encountered
        ///</summary>
        ///<param name="Chameleon">MapStyle or Chameleon source stream</param>
        ///<param name="Errors">MapStyle source will be filled with any exceptions that occured while compiling the map style</param>
        ///<param name="Warnings">MapStyle Compiler warnings</param>
        /// <param name="DebugInfo">A value indicating whether or not the include debugging information.</param>
        ///<returns>A MapStyle instance.</returns>
        public static MapStyle Create(Stream Chameleon, out ArrayList Errors, out ArrayList Warnings, bool DebugInfo)
        {
            using (var ms = ConvertToMemoryStream(Chameleon))
            {
                return BuildStyleFromStream(ms, false, out Errors, out Warnings, DebugInfo);
            }
        }

        private static MemoryStream ConvertToMemoryStream(Stream str)
        {
            // convert any stream to memory stream
            // allows testing if the stream is seekable and seek to begin
            MemoryStream returnStr = new MemoryStream();
            int read = 0;
            byte[] data = new byte[0x400];
            // The whole stream is copied in 1024-byte blocks and the copy is rewound to the start,
            // so a later reader gets all the bytes even when the source stream cannot seek.
            while ((read = str.Read(data, 0, data.Length)) > 0)
            {
                returnStr.Write(data, 0, read);
            }
            returnStr.Seek(0, SeekOrigin.Begin);
            return returnStr;
        }

        internal static MapStyle BuildStyleFromStream(MemoryStream src, bool encrypted,
            out ArrayList Errors, out ArrayList Warnings, bool DebugInfo)
        {
            string text;
            return Compile(src, null, encrypted, out Errors, out Warnings, out text, DebugInfo);
        }

        private static string CreateText(Stream src, Dictionary<string, object> Parameters,
            out ArrayList Errors, bool DebugInfo)
        {
            // Create from raw source
            Errors = null;
            StringBuilder sBtr = new StringBuilder();
            try
            {
                // Any exception from template expansion is caught and turned into a single-message
                // error list, with null returned in place of text.
                TemplateProcessor.Process(ConvertToMemoryStream(src), Parameters, sBtr);
            }
            catch (Exception e)
            {
                Errors = new ArrayList();
                Errors.Add(e.Message);
                return null;
            }
            return sBtr.ToString();
        }

        private static MapStyle Compile(MemoryStream src, Dictionary<string, object> Parameters, bool encrypted,
            out ArrayList Errors, out ArrayList Warnings, out string text, bool DebugInfo)
        {
            Warnings = null;
            Errors = null;
            bool is3d = false;

            Stream memStream = src;
            // The check comes before decryption and template expansion so a null source fails at
            // once with a clear argument error.
            if (src == null)
            {
                throw new ArgumentNullException("source");
            }
            if (encrypted)
            {
                // Decryption also reports whether the style is protected; only the decrypted bytes
                // are passed to template expansion.
                memStream = ConvertToMemoryStream(MapStyleDecryptor.DecryptStream(src, out is3d));
            }
            if (Parameters == null)
            {
                Parameters = new Dictionary<string, object>();
            }

            text = CreateText(memStream, Parameters, out Errors, DebugInfo);
            // Expansion errors stop the build before the compiler runs.
            if (text == null || Errors != null)
            {
                return null; //errors
            }

            MemoryStream s2 = new MemoryStream(Encoding.UTF8.GetBytes(text));
            Scanner scanner = new Scanner(s2);
            var app = new StyleCompiler(scanner);
            app.Banner = true;
            // Warnings are kept even when compilation succeeds, but only when there are some;
            // otherwise Warnings stays null.
            app.Compile();
            if (app.stack.warning > 0)
            {
                Warnings = app.stack.WarningList;
            }

            // Errors are checked after Compile and again after Build, because Build can add errors
            // of its own; either way the result is null and Errors holds the list.
            if (app.count.count > 0)
            {
                // Compile errors
                Errors = app.count.ErrorList;
                return null;
            }
            MemoryStream b = new MemoryStream();
            app.Build(b);

            if (app.count.count > 0)
            {
                // Compile errors
                Errors = app.count.ErrorList;
                return null;
            }

            // The original source bytes are kept, not the expanded text, so a clone or the hash
            // works from the same input the caller supplied.
            MapStyle ret = new MapStyle(src.ToArray(), encrypted, app, b.ToArray(), is3d);

            if (ret != null)
            {
                // Template values used during expansion are copied onto the style so
                // GetTemplateVariable returns them later.
                foreach (KeyValuePair<string, object> p in Parameters)
                {
                    ret.SetTemplateVariable(p.Key, p.Value);
                }
            }

            return ret;
        }
    }
}
