using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

using Zennetia.SyraLor;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Addresses;

namespace Support {

  /// <summary>
  /// handles some of the management of the formatting of addresses for example caching.
  /// </summary>
  internal abstract class AddressFormatterBase : IAddressFormatter {

    protected Dictionary<String, Dictionary<String, XmlElement> > formatGroupElements = new Dictionary<String, Dictionary<String, XmlElement> >();
    protected Dictionary<string, Dictionary<AddressField, string>> localizedFieldNames = new Dictionary<string, Dictionary<AddressField, string>>();

    protected Dictionary<AddressField, AddressFieldInfo> fieldDefinitions = new Dictionary<AddressField, AddressFieldInfo>();

    const string defaultCultureName = "en-US";
    protected Dictionary<string, Dictionary<AddressFormatType, FormatDefinition> > formatsByCode = new Dictionary<string, Dictionary<AddressFormatType, FormatDefinition> >();
    protected Dictionary<string, Dictionary<AddressFormatType, FormatDefinition> > formatsByName = new Dictionary<string, Dictionary<AddressFormatType, FormatDefinition> >();


    /// <summary>
    /// Initializes the formatter.
    /// </summary>
    protected AddressFormatterBase() {
    }

    private bool TryGetFormat(IAddressData address, string cultureName, AddressFormatType formatType, out FormatDefinition formats) {
      bool rv;
      if (!String.IsNullOrEmpty(cultureName)) {
        rv = TryGetFormat(cultureName, formatType, out formats);
      } else {
        rv = TryGetFormat(address.Country, formatType, out formats);
      }

      // If not found and also not by default US, use US.
      if (rv == false) {
        rv = TryGetFormat(defaultCultureName, formatType, out formats);
      }

      IStructuredAddressData structAddr = address as IStructuredAddressData;

      // If no street info on the address, Statstdw can cause the number to be placed
      // after the city when this occurs.  This forces the number to the front.
      if (rv && structAddr != null && ArrayUtils.IsNullOrEmpty(structAddr.StreetNames) && string.IsNullOrEmpty(structAddr.Building)) {
        formats = MakeSureNumberStreetIsFirst(address, formats);
      }

      return rv;
    }

    protected bool TryGetFormat(String cultureName, AddressFormatType formatType, out FormatDefinition formats) {
      Dictionary<AddressFormatType, FormatDefinition> formats2;
      if (formatsByCode.TryGetValue(cultureName, out formats2) && formats2.TryGetValue(formatType, out formats)) {
        return true;
      } else {
        formats = null;
        return false;
      }
    }

    protected bool TryGetFormat(Country country, AddressFormatType formatType, out FormatDefinition formats) {
      Dictionary<AddressFormatType, FormatDefinition> formats2;
      if (formatsByName.TryGetValue(country.ToString(), out formats2) && formats2.TryGetValue(formatType, out formats)) {
        return true;
      } else {
        formats = null;
        return false;
      }
    }

    private FormatDefinition MakeSureNumberStreetIsFirst(IAddressData address, FormatDefinition formats) {
      AddressField[] fields = {
                                      AddressField.Suburb,
                                      AddressField.City,
                                      AddressField.County,
                                      AddressField.State,
                                      // Not Postal Code, since in these situations adding the AddressNumber
                                      // Between State and and Postal Code could have negitive effects.
                                      AddressField.NotSet
                              };

      int presentFieldIndex = FindPresentField(address, fields);

      // Only the first present field in the list is considered, and nothing changes when the
      // long-line format already contains it.
      if (presentFieldIndex >= 0 && !formatContainsField(formats, fields[presentFieldIndex])) {
        return InsertBefore(fields, presentFieldIndex, formats);
      }

      return formats;
    }

    private int FindPresentField(IAddressData address, AddressField[] fields) {
      // The loop stops one short of the end so that the trailing NotSet entry, which only acts as
      // an end marker, is never looked up on the address.
      for (int presentFieldIndex = 0; presentFieldIndex < fields.Length - 1; presentFieldIndex++) {
        AddressField presentField = fields[presentFieldIndex];
        try {
          String fieldName = address.Get<String>(presentField.ToString());
          if (!String.IsNullOrEmpty(fieldName)) {
            return presentFieldIndex;
          }
        } catch (System.Collections.Generic.KeyNotFoundException ) {}
      }
      return -1;
    }

    private FormatDefinition InsertBefore(AddressField[] fieldOrder, int presentFieldIndex, FormatDefinition formats) {
      AddressField presentField;
      presentField = fieldOrder[presentFieldIndex];
      // Fields after the present one are tried in order, and the field goes before the first of
      // them that the format contains; when none is contained it is added at the end.
      while (++presentFieldIndex < fieldOrder.Length) {
        if (formatContainsField(formats, fieldOrder[presentFieldIndex])) {
          return AddFieldBefore(formats, presentField, fieldOrder[presentFieldIndex]);
        }
      }
      return AddFieldBefore(formats, presentField, AddressField.NotSet);
    }

    private FormatDefinition AddFieldBefore(FormatDefinition formats, AddressField field, AddressField existingField) {
      // New lists are built so the cached definition is never edited, and other addresses of the
      // same country keep the unmodified layout.
      FormatDefinition output = new FormatDefinition();
      // The inner multi-line lists are copied too, since the insertion below changes them in place.
      output.LongLineFormat = new System.Collections.Generic.List<string>(formats.LongLineFormat);
      output.MultiLineFormat = formats.MultiLineFormat.ConvertAll(line => new System.Collections.Generic.List<string>(line));

      string addString = GetFieldFormatString(field);
      string location  = existingField == AddressField.NotSet ? null : GetFieldFormatString(existingField);

      // The long line is wrapped as a one-entry list so the same insertion code can serve both
      // layouts.
      AddFieldBefore(new List<List<String>> { output.LongLineFormat }, true, addString, location);
      AddFieldBefore(output.MultiLineFormat, false, addString, location); // Will have multiple lists

      return output;
    }

        private void AddFieldBefore(List<List<String>> order, bool isLong, string addString, string existingField)
        {
            if (string.IsNullOrEmpty(existingField))
            {
                AddToEnd(order, isLong, addString);
            }
            else
            {
                InsertBefore(order, isLong, addString, existingField);
            }
        }

        private void AddToEnd(List<List<string>> order, bool isLong, string addString)
        {
            // The leading space matches the other segments, which applyTheFormat trims after
            // formatting.
            string addWithComma = " " + addString;
            if (isLong)
            {
                order[0].Add(addWithComma);
            }
            else
            {
                // In the multi-line layout a field added at the end gets its own final line
                // instead of joining the last line.
                List<String> newLine = new List<String>() { " " + addString };
                order.Add(newLine);
            }
        }

        private void InsertBefore(List<List<string>> order, bool isLong, string addString, string existingField)
        {
            for (int i = 0; i < order.Count; i++)
            {
                List<String> lines = order[i];
                for (int line = 0; line < lines.Count; line++)
                {
                    string text = lines[line];

                    // A plain substring search, so a placeholder such as "{1}" is also found
                    // inside "{12}"; placeholders of different lengths can match in the wrong
                    // place.
                    int index = text.IndexOf(existingField);

                    if (index >= 0)
                    {
                        // When only whitespace comes before the placeholder, the new field becomes
                        // its own segment; otherwise it is spliced into the text just before the
                        // placeholder.
                        if (text.Substring(0, index).Trim().Length == 0)
                        {
                            string thisadd = " " + addString;
                            // Before the first segment of a multi-line line, a whole new line is
                            // inserted above it, so the field appears on a line of its own.
                            if (line == 0 && !isLong)
                            {
                                List<String> newLine = new List<String>() { thisadd };
                                order.Insert(i, newLine);
                            }
                            else
                            {
                                lines.Insert(line, thisadd);
                            }
                        }
                        else
                        {
                            lines[line] = String.Format("{0}{1} {2}", text.Substring(0, index), addString, text.Substring(index));
                        }

                        // Only the first occurrence is handled; later occurrences of the same
                        // placeholder are left alone.
                        return;
                    }
                }
            }
        }
        // Determines if a field being formatted already has a entry for a different address field.
        private bool formatContainsField(FormatDefinition formats, AddressField field) {
        string match = GetFieldFormatString(field);

        // Only the long-line format is checked, so a field that appears only in the multi-line
        // layout counts as absent.
        return formats.LongLineFormat.Exists(delegate(String o) { return o.IndexOf(match) >= 0; });
      }


      // returns an ordered list of filled address Fields
      protected string[] GetFieldTexts(IAddressData address) {
        // The array follows the order of the dictionary keys, and this order must match each
        // field's FormatIndex, because the texts are passed by position to string.Format.
        return ArrayUtils.ConvertAll<AddressField, string>(fieldDefinitions.Keys, field => GetFieldText(address, field));
      }

      // Applies line formatting to produce a string.
      private string applyTheFormat(IAddressData address, List<string> lines) {
        object[] objects = GetFieldTexts(address);
        List<string> strings = new List<string>();

        foreach (string s in lines) {
          if (!string.IsNullOrEmpty(s)) {
            // Empty segments are skipped, and each formatted segment is trimmed so the leading
            // spaces and the spaces of empty fields disappear.
            strings.Add(string.Format(s, objects).Trim());
          }
        }
        // Adjacent identical parts are merged and empty ones dropped after that, so for a city
        // equal to its suburb, "Leeds, Leeds, LS1" becomes "Leeds, LS1".
        IEnumerable<string> distinct = StringUtil.ConsecutiveDistinct(strings, false);
        return string.Join(", ", new List<string>(ArrayUtils.FindAll<string>(distinct, o => !string.IsNullOrEmpty(o))).ToArray());
      }

      private string getFormatFor(IAddressData address, string cultureName, AddressFormatType formatType) {
        FormatDefinition format;
        if (TryGetFormat(address, cultureName, formatType, out format)) {
          List<string> lines = format.LongLineFormat;
          return applyTheFormat(address, lines);

        }
        // Returns an empty string, not null, when no format exists even for the default culture.
        return string.Empty;
      }

      protected List<string> FormatMultiLine(IAddressData address, string cultureName, AddressFormatType formatType) {
        List<string> result = new List<string>();
        FormatDefinition format;

        if (TryGetFormat(address, cultureName, formatType, out format)) {
          List<List<string>> formats = format.MultiLineFormat;
          foreach (List<string> l in formats) {
            string newS = applyTheFormat(address, l);
            // Lines whose fields are all empty are left out, so the result can have fewer lines
            // than the format.
            if (!string.IsNullOrEmpty(newS))
              result.Add(newS);
          }
        }

        return result;
      }

      /// <summary>
      /// Gets the long line address used in line 2 of the address location window putting all the text for the
      /// address on one line.
      /// </summary>
      /// <param name="address">The address to format.</param>
      /// <param name="cultureName">The culture name to use when resolving other localized values. If null then the params of the address are used.
      /// To force a specific format set this value to the culture to use. It can never be an abbreviated lang string.</param>
      public string GetLongLineForm(IAddressData address, string cultureName) {
        return getFormatFor(address, cultureName, AddressFormatType.LongLine);
      }


      /// <summary>
      /// Returns the string for the country specified.
      /// </summary>
      public string GetCountryString(Country country, string cultureName) {
        return CountryToString.ToString(country);
      }

      /// <summary>
      /// Gets the long line address with country used in line 2 of the address location
      /// window putting all the text for the
      /// address on one line.
      /// </summary>
      /// <param name="address">The address to format.</param>
      /// <param name="cultureName">The culture name to use when resolving other localized values.  If null then the params of the address are used.
      /// To force a specific format set this value to the culture to use.  It can never be an abbreviated lang string.</param>
      public string GetLongLineFormWithCountry(IAddressData address, string cultureName) {
        return getFormatFor(address, cultureName, AddressFormatType.LongLineWithCountry);
      }

      /// <summary>
      /// Gets the short line address used in line 2 of the address location window but with
      /// only the building number and street address and post code. Useful if the address
      /// and post code are long on their own.
      /// </summary>
      /// <param name="address">The address to format.</param>
      /// <param name="cultureName">The culture name to use when resolving other localized values.  If null then the params of the address are used.
      /// To force a specific format set this value to the culture to use.  It can never be an abbreviated lang string.</param>
      public string GetShortLineForm(IAddressData address, string cultureName) {
        return getFormatFor(address, cultureName, AddressFormatType.ShortLine);
      }

      /// <summary>
      /// Gets the short line address used in line 2 of the address location window but with
      /// only the building number and street address and post code. Useful if the address
      /// and post code are long on their own; this also has the city included.
      /// </summary>
      /// <param name="address">The address to format.</param>
      /// <param name="cultureName">The culture name to use when resolving other localized values.  If null then the params of the address are used.
      /// To force a specific format set this value to the culture to use.  It can never be an abbreviated lang string.</param>
      public string GetShortLineFormWithCity(IAddressData address, string cultureName) {
        return getFormatFor(address, cultureName, AddressFormatType.ShortLineWithCity);
      }

      /// <summary>
      /// Returns an ordered list of all the components for the long line with country.
      /// </summary>
      /// <returns>An ordered list of address components.</returns>
      public IEnumerable<String> GetOrderedComponents( string cultureName ) {
        FormatDefinition format;
        // The culture name is used as given, with no fall back to the default culture, so an
        // unknown code gives an empty sequence.
        if ( TryGetFormat(cultureName, AddressFormatType.LongLineWithCountry, out format) ) {
          System.Collections.Generic.List<String> output = new List<string>();

          object[] objects = new object[fieldDefinitions.Count];

          foreach (AddressFieldInfo f in fieldDefinitions.Values) {
            // Each placeholder slot gets the field's name instead of its value, so the components
            // come out as field names.
            objects[f.FormatIndex] = f.FieldName;
          }

          foreach(String r in format.LongLineFormat) {
            // Segments are split on spaces and commas, so text that sits between placeholders in
            // the configuration also comes out as a component.
            String[] split = r.Trim().Split(new char[] { ' ', ',' });
            foreach (String item in split) {
              output.Add(String.Format( item, objects ));
            }
          }

          return output;
        } else {
          return new string[] {};
        }
      }


      #region Configurable Formats *************************************

      protected void LoadAllSections(XmlDocument doc) {
        LoadFormatGroups(doc);
        LoadFieldGroups(doc);
        LoadCountries(doc);
      }


      /// <summary>
      /// load the Formats from XML
      /// any errors the Eception is thrown up the stack
      /// </summary>
      /// <param name="xmlAddressFormats"></param>
      protected void LoadConfiguration(string xmlAddressFormats) {
        try {
          XmlDocument doc = new XmlDocument();
          // With no resolver, external DTDs and entities are not fetched while the configuration
          // is parsed.
          doc.XmlResolver = null;
          doc.LoadXml(xmlAddressFormats);
          // Format groups must be loaded before countries, because LoadCountries looks each
          // country's group up in formatGroupElements.
          LoadAllSections(doc);
        } catch  {
          // just wrap the exception we don't know exacty what is wrong.
          throw new ConfigurationException(@"The Address Formatter configuration is invalid.");
        }
      }

      /// <summary>
      /// parse the FormatGroup element
      /// extracts the relavent element and adds it to the cache
      /// </summary>
      protected void LoadFormatGroups(XmlDocument doc, string permittedFormatType) {
        // extract the Format Groups element.
        foreach (XmlElement element in doc["AddressFormats"]["FormatGroups"].ChildNodes) {
          //extract the name element
          string name = element.Attributes["name"].Value;
          Dictionary<String, XmlElement> groups = new Dictionary<String, XmlElement>();

          // A repeated group name throws from Add, which LoadConfiguration turns into a
          // ConfigurationException.
          formatGroupElements.Add(name, groups);
          foreach (XmlElement formatGroup in element.ChildNodes) {
            // format group are mapped by type (URBAN/FORMAT)
            // extract this
            string type = formatGroup.Attributes["type"].Value;

            // only keep the permitted format type
            if (type != permittedFormatType)
              continue;
            // A repeated type inside one group throws here for the same reason.
            groups.Add(type, formatGroup);
          }
        }
      }

      /// <summary>
      /// parse the FieldGroup
      /// </summary>
      protected void LoadFieldGroups(XmlDocument doc) {
        // parse the FieldGroups element;
        foreach (XmlElement fieldGroup in doc["AddressFormats"]["FieldGroups"].ChildNodes) {
          // extract the name element.
          string name = fieldGroup.Attributes["name"].Value;

          // Creates the label set on first use; labels from the file then overwrite the default
          // field names.
          Dictionary<AddressField, string> fieldData = GetLabels(name);

          // add entries to the dictionary.
          foreach (XmlElement element in fieldGroup.ChildNodes) {
            // extract the type
            AddressField field = (AddressField)System.Enum.Parse(typeof(AddressField), element.Attributes["type"].Value, true);

            // extract the name
            string labelName = element.Attributes["name"].Value;

            // add to cache
            fieldData[field] = labelName;
          }
        }
      }

      /// <summary>
      /// Parses all of the formats into into the different countries and cultures and caches them
      /// so that they can be found later.
      /// </summary>
      /// <param name="doc">The XML document containing the formats</param>
      /// <param name="permittedFormatType">The name of the sub format so the correct format can be looked up.</param>
      protected void LoadCountries(XmlDocument doc, string permittedFormatType) {
        // Loop through the children of the countries element.
        foreach (XmlElement element in doc["AddressFormats"]["Countries"].ChildNodes) {
          // extract the code, name and the format group, if no format group is specified than we assume 
          // that format group simple is used.
          string code = element.Attributes["code"].Value;
          string name = element.Attributes["name"].Value;
          String formatGroup;
          // A country without a format-group attribute uses the group named "simple", which must
          // exist in the configuration.
          if (element.Attributes["format-group"] != null) {
            formatGroup = element.Attributes["format-group"].Value;
          } else {
            formatGroup = "simple";
          }
          String fieldGroup;
          if ( element.Attributes["field-group"] != null ) {
            fieldGroup = element.Attributes["field-group"].Value;
          } else {
            fieldGroup = null;
          }

          // Go through all the possible format types.
          foreach (AddressFormatType type in EnumHelper<Enum>.GetAllValues<AddressFormatType>()) {
            // check we have a text field for the field group
            // just to make sure everyting is there.
            GetLabels(fieldGroup);

            // Look up the format for this type.
            string fmt = formatGroupElements[formatGroup][permittedFormatType][type.ToString()].InnerText.Trim();

            // Create the element and add.
            FormatDefinition format = new FormatDefinition {
              LongLineFormat = ParseLongLineFormat(fmt),
              MultiLineFormat = ParseMultiLineFormat(fmt)
            };
            // add it this culture code
            if (!formatsByCode.ContainsKey(code)) {
              formatsByCode[code] = new Dictionary<AddressFormatType, FormatDefinition>();
            }
            // and this name.
            if (!formatsByName.ContainsKey(name)) {
              formatsByName[name] = new Dictionary<AddressFormatType, FormatDefinition>();
            }
            // A later country with the same code or name replaces the formats stored earlier for
            // it.
            formatsByCode[code][type] = format;
            formatsByName[name][type] = format;
          }
        }
      }

      /// <summary>
      /// returns strings split by |, but no new lines
      /// Basically the old long line format
      /// </summary>
      /// <param name="input"></param>
      /// <returns></returns>
      protected List<String> ParseLongLineFormat(String input) {
        StringBuilder sb2 = new StringBuilder(input);
        // The long line treats line breaks ("|") as ordinary separators, so it is the multi-line
        // layout flattened to one list.
        sb2.Replace('|', ',');
        List<String> output = new List<string>();
        output.AddRange(ReplaceFieldNames(sb2).Split(new char[] { ',' }));
        return output;
      }

      /// <summary>
      /// used for multiline formats
      /// a list of list 
      /// each inner is a line
      /// </summary>
      /// <param name="input"></param>
      /// <returns></returns>
      protected List<List<String>> ParseMultiLineFormat(String input) {
        List<List<string>> output = new List<List<string>>();
        StringBuilder multiLine = new StringBuilder(input);
        string[] items = ReplaceFieldNames(multiLine).Split(new char[] { '|' });
        foreach (string line in items) {
          List<String> lot = new List<string>();
          lot.AddRange(line.Split(new char[] { ',' }));
          output.Add(lot);
        }
        return output;
      }

      /// <summary>
      /// Replaces the field names in the input with their format placeholders.
      /// </summary>
      protected String ReplaceFieldNames(StringBuilder sb) {

        foreach (AddressField field in fieldDefinitions.Keys) {
          // Plain text replacement: when one field name is contained in another, whichever is
          // replaced first can corrupt the other, depending on the key order.
          sb.Replace(field.ToString(), GetFieldFormatString(field));
        }

        return sb.ToString();
      }

      private string GetFieldFormatString(AddressField field) {
        // The index is placed inside braces to form a string.Format placeholder, for example
        // FormatIndex 3 gives "{3}".
        return "{" + fieldDefinitions[field].FormatIndex + "}";
      }

      #endregion

      /// <summary>
      /// Gets the labels for the given format label.
      /// </summary>
      private Dictionary<AddressField, string> GetLabels(String key) {
        // A null key is stored under the empty string, because Dictionary does not accept null
        // keys.
        String internalKey = key ?? String.Empty;

        Dictionary<AddressField, string> values;
        if (localizedFieldNames.TryGetValue( internalKey, out values) == false) {
          Dictionary<AddressField, string> labels = new Dictionary<AddressField, string>();
          foreach (AddressField field in fieldDefinitions.Keys) {
            labels.Add(field, fieldDefinitions[field].FieldName);
          }
          values = new Dictionary<AddressField, string>(labels);

          // Cached per key, so later calls for the same key return the same dictionary, including
          // any labels written into it.
          localizedFieldNames.Add(internalKey, values);
        }

        return values;
      }

      protected String GetFieldText(IAddressData address, AddressField field) {
        String output = GetFieldValue(address, fieldDefinitions[field].AddressField);
        if (field == AddressField.Number) {
          // Numbers of 0 or -1 are treated as missing, so they produce empty text and the segment
          // is dropped.
          if (output == "0" || output == "-1") {
            output = string.Empty;
          }
        } else if (field == AddressField.PostCode) {
          // This Post Code normally comes when invalid values are parsed.
          if (output == "00000") {
            output = string.Empty;
          }
        }
        return output;
      }

      protected abstract void LoadFormatGroups(XmlDocument doc);
      protected abstract void LoadCountries(XmlDocument doc);

      // *** Abstract Methods **********************************************
      /// <summary>
      /// Gets the short line address used in line 2 of the address location window but with
      /// only the building number, street address and post code. Useful if the address
      /// and post code are long on their own; this also has the city included.
      /// </summary>
      /// <param name="address">The address to format.</param>
      /// <param name="cultureName">The culture name to use when resolving other localized values.
      /// Can be an short language name to cover many country related spellings IE. en, fr etc. This
      /// will then use the standard for that language.</param>
      public abstract IEnumerable<String> GetLines(IAddressData address, string cultureName);

      /// <summary>
      /// Gets the short line address used in line 2 of the address location window but with
      /// only the building number, street address and post code. Useful if the address
      /// and post code are long on their own; this also has the city included.
      /// </summary>
      /// <param name="address">The address to format.</param>
      /// <param name="cultureName">The culture name to use when resolving other localized values.
      /// Can be an short language name to cover many country related spellings IE. en, fr etc. This
      /// will then use the standard for that language.</param>
      public abstract IEnumerable<String> GetLinesWithCountry(IAddressData address, string cultureName);

      /// <summary>
      /// Gets the labels for the given format label.
      /// </summary>
      public abstract IDictionary<String, String> GetLabelNames(string cultureName);

      /// <summary>
      /// Gets the specified field value from the address by using the
      /// field type specified.
      /// </summary>
      /// <param name="address">The address to get the value from</param>
      /// <param name="field">The address field to get the value for (e.g. AddressField.City)</param>
      protected abstract String GetFieldValue(IAddressData address, AddressField field);
    }
  }
