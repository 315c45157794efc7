using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Support
{
	/// <summary>
	/// Expands a style source before it is compiled. A block
	///     #define $(name)
	///     value lines
	///     #end
	/// gives the template variable name its text (a value the caller passed in wins), and every
	/// $(name) in the other lines is replaced by the variable's value. Lines of a define block are
	/// kept as empty lines so that line numbers in compiler messages still match the source.
	/// </summary>
	internal static class TemplateProcessor
	{
		static readonly Regex Reference = new Regex(@"\$\((\w+)\)");

		public static void Process(Stream source, Dictionary<string, object> parameters, StringBuilder output)
		{
			string text;
			using (StreamReader reader = new StreamReader(source, Encoding.UTF8, true))
			{
				text = reader.ReadToEnd();
			}

			string[] lines = text.Replace("\r\n", "\n").Split('\n');
			string defining = null;
			StringBuilder value = null;
			for (int i = 0; i < lines.Length; i++)
			{
				string line = lines[i];
				string trimmed = line.Trim();
				if (defining == null && trimmed.StartsWith("#define", StringComparison.OrdinalIgnoreCase))
				{
					Match name = Reference.Match(trimmed);
					if (!name.Success)
					{
						throw new FormatException(string.Format("line {0}: #define needs a $(name)", i + 1));
					}
					defining = name.Groups[1].Value;
					value = new StringBuilder();
					line = "";
				}
				else if (defining != null)
				{
					if (trimmed.Equals("#end", StringComparison.OrdinalIgnoreCase))
					{
						if (!parameters.ContainsKey(defining))
						{
							parameters[defining] = value.ToString().TrimEnd('\n');
						}
						defining = null;
					}
					else
					{
						value.Append(line).Append('\n');
					}
					line = "";
				}
				else
				{
					line = Reference.Replace(line, delegate(Match m)
					{
						object v;
						if (!parameters.TryGetValue(m.Groups[1].Value, out v))
						{
							throw new FormatException(string.Format("line {0}: template variable {1} is not defined", i + 1, m.Value));
						}
						return Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
					});
				}

				output.Append(line);
				if (i < lines.Length - 1)
				{
					output.Append('\n');
				}
			}

			if (defining != null)
			{
				throw new FormatException(string.Format("#define $({0}) has no #end", defining));
			}
		}
	}
}
