/*
 * Loads an XML language document whose root Lang has one child element per message type, and
 * renders localized text from it on request. Load indexes each type's Groups children and its
 * Phrases node into MessageGroup objects. GetString asks ResolvePhrase for a Phrases entry by Id,
 * and DisplayPhrase walks that entry's children. Each directive child becomes a LazyString over a
 * delegate that calls back into the lookup methods. Those methods pick a group member by regex,
 * digit pattern, numeric range or element name, then recurse into DisplayPhrase. Values come from
 * the caller's context object through reflection on dotted member paths, and when logging is on,
 * currentMessagePath and messagePaths collect a trace of the entries used.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Data;
using System.Xml;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Collections.Generic;

using System.Runtime.InteropServices;
using Zennetia.SyraLor.Navigation;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Util;
using type_t = System.Type;

namespace Zennetia.SyraLor.Internationalization
{
	/// <summary> 
	/// Supplies localized messages 
	/// </summary>
	public abstract class MessagesBundle
	{
		//matches any number of spaces or tabs, with at least two in the sequence
		static Regex octopusEaterRE=new Regex(@"[ \t][ \t]+",RegexOptions.Compiled);

		/// <summary>
		/// Appended to every exception message built by RaiseError, so a failure can be traced back
		/// to its source.
		/// </summary>
		internal string sourceName;

		/// <summary>
		/// When false, RaiseError does nothing and each caller falls back to empty text or a null
		/// result.
		/// </summary>
		internal bool throwOnError;

		bool readMemebers;

		/// <summary>
		/// Backing field for LogMessagePaths; DisplayPhrase and the lookup methods test it to
		/// decide whether to build trace strings.
		/// </summary>
		bool logMessagePaths;

		/// <summary> When true, this causes a log entry to be written for each message entry
		/// and its depth.
		/// </summary>
		[Unobfuscated]
		internal bool LogMessagePaths
		{
			get{return logMessagePaths;}
			set
			{
				logMessagePaths=value;
				// Setting the property to either true or false replaces messagePaths with a new
				// list, so any trace collected earlier is discarded.
				messagePaths=new List<string>();
			}
		}

		/// <summary>
		/// Receives one entry for each non-comment child that DisplayPhrase processes while logging
		/// is on.
		/// </summary>
		[Unobfuscated]
		internal List<string> messagePaths;

		string cultureDescription;
		string cultureID;

		/// <summary>
		/// Built up by SetDebugPath and reset to empty for each child in DisplayPhrase. It stays
		/// null until the first such reset, and SetDebugPath reads its Length, so trace calls only
		/// work inside a DisplayPhrase pass.
		/// </summary>
		internal string currentMessagePath;

		/// <summary>
		/// Keyed by the element name of each child of Lang, for example "Directions", with the
		/// groups of that type as the value.
		/// </summary>
		Dictionary<string, MessageType> bundles=new Dictionary<string, MessageType>();

		/// <summary>
		/// Starts as the invariant culture and is replaced only when Load finds a Cultures child
		/// naming a known culture. GetInnerString uses it to format values.
		/// </summary>
		protected CultureInfo m_bundleCulture=CultureInfo.InvariantCulture;

		protected MessagesBundle()
		{
		}

		/// <summary>
		/// Errors in the XML data go through here, so with throwOnError false the caller's fallback
		/// value (usually empty) is used silently.
		/// </summary>
		void RaiseError(string error)
		{
			if(throwOnError)
				throw new MessagesBundleException(error + "  Source: " + sourceName);
		}


		/// <summary>
		/// m_nodes holds every element member in document order. m_idNodes and m_patternNodes index
		/// those members by their Id and Pattern attributes. m_type comes from the group's Type
		/// attribute and selects the lookup strategy in LookupMemberString, and m_from is a member
		/// path applied to the looked-up value.
		/// </summary>
		class MessageGroup
		{
			public List<XmlNode> m_nodes;
			public Dictionary<string, XmlNode> m_idNodes;
			public Dictionary<string, XmlNode> m_patternNodes;
			public string m_elementClass;
			public string m_type;
			public string m_from;

			public MessageGroup(String elementClass, string type, string from)
			{
				m_elementClass=elementClass;
				m_type=type;
				m_from=from;
				m_nodes=new List<XmlNode>();
				m_idNodes=new Dictionary<string, XmlNode>();
				m_patternNodes=new Dictionary<string, XmlNode>();
			}
		}

		/// <summary>
		/// Holds every group of one message type, keyed by element name, or by "name&gt;Id" when
		/// the group has an Id.
		/// </summary>
		class MessageType
		{
			public Dictionary<string, MessageGroup> m_groups=new Dictionary<string, MessageGroup>();
		}

		/// <summary>
		/// Each child of Lang, including Desc and Cultures, is registered as a message type, so
		/// SupportsMessageType also returns true for those names. A repeated child name raises an
		/// error and is skipped entirely.
		/// </summary>
		internal void Load(XmlDocument xdoc)
		{
			readMemebers=true;

			XmlNodeList nodes=xdoc.SelectNodes("Lang/*");
			foreach(XmlNode typeNode in nodes)
			{
				if(bundles.ContainsKey(typeNode.Name))
				{
					RaiseError("Duplicate children of Lang with name '" + typeNode.Name + "'");
					continue;
				}

				if(typeNode.Name=="Desc")
					cultureDescription=typeNode.InnerText;

				if(typeNode.Name=="Cultures" && typeNode.ChildNodes.Count>0)
				{
					// Only the first child node of Cultures is read; its text becomes CultureID
					// whether or not a matching CultureInfo exists.
					cultureID=typeNode.ChildNodes[0].InnerText;
					try
					{
						// An unknown culture name makes GetCultureInfo throw; the catch keeps the
						// culture already set, which is the invariant one unless an earlier
						// Cultures child set another.
						m_bundleCulture=CultureInfo.GetCultureInfo(cultureID);
					}
					catch
					{
						//just use default if we couldn't find it
					}
				}

				MessageType bundle=new MessageType();
				bundles.Add(typeNode.Name,bundle);

				//groups and phrases
				LoadGroups(bundle.m_groups,xdoc,"Lang/"+typeNode.Name+"/Groups/*");
				LoadGroups(bundle.m_groups,xdoc,"Lang/"+typeNode.Name+"/Phrases");
			}
		}

		void LoadGroups(Dictionary<string, MessageGroup> groups, XmlDocument xdoc, string xpath)
		{
			XmlNodeList groupNodes=xdoc.SelectNodes(xpath);
			foreach(XmlNode groupNode in groupNodes)
			{
				// Type and From are optional; a missing attribute leaves the field null, and a
				// null Type sends lookups to the element-name branch of LookupMemberString.
				MessageGroup newGroup=new MessageGroup(groupNode.Name,groupNode.Attributes["Type"]!=null?groupNode.Attributes["Type"].Value:null,groupNode.Attributes["From"]!=null?groupNode.Attributes["From"].Value:null);
				// For example, <Direction Id="Short"> gets the key "Direction>Short", the same key
				// FindGroup builds from a type name and a Group attribute.
				string gid=groupNode.Name;
				if(groupNode.Attributes["Id"]!=null)
					gid+=">"+groupNode.Attributes["Id"].Value;

				if(groups.ContainsKey(gid))
				{
					RaiseError("Duplicate group with name '"+groupNode.Name+"' and Id '"+(groupNode.Attributes["Id"]!=null?groupNode.Attributes["Id"].Value:"")+"'.");
					continue;
				}

				groups.Add(gid,newGroup);

				//members
				foreach(XmlNode memberNode in groupNode.ChildNodes)
				{
					// Comment and text children are not members. Other node types are added to
					// m_nodes.
					if(memberNode.NodeType==XmlNodeType.Comment || memberNode.NodeType==XmlNodeType.Text)
						continue;

					// A member is added to m_nodes before the duplicate checks, so one with a
					// repeated Id is still seen by name, regex and range lookups. The continue
					// also skips indexing its Pattern.
					newGroup.m_nodes.Add(memberNode);
					if(memberNode.Attributes["Id"]!=null)
					{
						if(newGroup.m_idNodes.ContainsKey(memberNode.Attributes["Id"].Value))
						{
							RaiseError("Multiple group entries with Id '"+memberNode.Attributes["Id"].Value+"'");
							continue;
						}
						newGroup.m_idNodes.Add(memberNode.Attributes["Id"].Value,memberNode);
					}
					if(memberNode.Attributes["Pattern"]!=null)
					{
						if(newGroup.m_patternNodes.ContainsKey(memberNode.Attributes["Pattern"].Value))
						{
							RaiseError("Multiple group entries with Pattern '"+memberNode.Attributes["Pattern"].Value+"'");
							continue;
						}
						newGroup.m_patternNodes.Add(memberNode.Attributes["Pattern"].Value,memberNode);
					}
				}
			}
		}

		/// <summary>
		/// The description of the current language, for example "EN-NZ English (New Zealand)"
		/// </summary>
		public string CultureDescription
		{
			get{return cultureDescription;}
		}

		/// <summary>
		/// The ID of the current culture, for example "en-NZ"
		/// </summary>
		public string CultureID
		{
			get{return cultureID;}
		}

		#region Public Interface

		/// <summary>
		/// Returns the static language data for a given type. For example, type "Digits", phrase "TypeA", and object 5
		/// might return "Slight right." See the SyraLor.NET Internationalization Guide for more details.
		/// </summary>
		/// <param name="type">The lang tag you're referring to, for example "Directions"</param>
		/// <param name="phrase">The phrase that you're referring to, for example "TypeA"</param>
		/// <param name="obj">Extra data passed into the phrase.</param>
		public string GetString(string type, string phrase, object obj)
		{
			// The LazyString is turned into a string here. The result is trimmed, then every run
			// of two or more spaces or tabs becomes one space; for example "Turn  left " becomes
			// "Turn left".
			string res= ResolvePhrase(type, phrase, obj).ToString();

			//want to remove octopus tentacles
			return octopusEaterRE.Replace(res.Trim(), " ");
		}

		/// <summary>
		/// Returns whether a bundle of this type exists for the current culture.
		/// </summary>
		/// <param name="type">The type to check.</param>
		/// <returns>True if the bundle exists.</returns>
		public bool SupportsMessageType(string type)
		{
			// Checks only the keys Load created, so any child name of Lang counts.
			return bundles.ContainsKey(type);
		}

		#endregion

		#region Generation
		/// <summary>
		/// A missing message type always throws, whatever throwOnError is set to; the exception
		/// type depends on the type name. A missing Phrases group or phrase Id only goes through
		/// RaiseError.
		/// </summary>
		internal LazyString ResolvePhrase(string type, string phrase, object obj)
		{
			if(!bundles.ContainsKey(type))
			{
				if(type=="Directions")
					throw new TextDirectionsNotSupportedException("Text directions aren't supported for the chosen culture.");
				else if(type=="Strings")
					throw new StringsNotSupportedException("Navigation directions aren't supported for the chosen culture.");
				else if(type=="Announcements")
					throw new AnouncementsNotSupportedException("Announcements aren't supported for the chosen culture.");
				else if(type=="TTSAnnouncements")
					throw new AnouncementsNotSupportedException("TTS Announcements aren't supported for the chosen culture.");
				else
					throw new MessagesBundleTypeMissingException("The chosen culture does not support this operation.");
			}

			if(!bundles[type].m_groups.ContainsKey("Phrases"))
			{
				RaiseError("No Phrases node");
				return LazyString.Empty;
			}

			// Starts rendering with the Phrases group as the owning group and no regex match, so
			// Match children at this top level raise an error.
			if(bundles[type].m_groups["Phrases"].m_idNodes.ContainsKey(phrase))
				return DisplayPhrase(bundles[type].m_groups,bundles[type].m_groups["Phrases"],bundles[type].m_groups["Phrases"].m_idNodes[phrase],obj,null);
			else
			{
				RaiseError("No Phrase node '" + phrase + "'");
				return LazyString.Empty;
			}
		}

		/// <summary>
		/// specialGroup is the group that owns phraseNode and is passed on to Digitmatch handling.
		/// lastMatch is the regex match that selected phraseNode, so Match children can read its
		/// named captures. The pieces are concatenated in child order.
		/// </summary>
		LazyString DisplayPhrase(Dictionary<string, MessageGroup> groups, MessageGroup specialGroup, XmlNode phraseNode, object context, System.Text.RegularExpressions.Match lastMatch)
        {
            var res = LazyString.Empty;
            string innerPath = string.Empty;

            foreach (XmlNode child in phraseNode.ChildNodes)
            {
                // Declared inside the loop so each lambda captures this child's attributes and
                // prefix and suffix values; the ?? only assigns the delegate, since the variables
                // start as null.
                var processAndAdd_f = default(Function<string>);
                var sub_f = default(Function<string>);
                var digitmatch_f = default(Function<string>);
                var regex_f = default(Function<string>);
                var getString_f = default(Function<string>);
                var numeric_f = default(Function<string>);

                if (child.NodeType == XmlNodeType.Comment) continue;
                
                // Cleared per child, so the trace built below describes only this child.
                if (LogMessagePaths) currentMessagePath = string.Empty;

                // The include test runs now, against the context as it is at this point, not when
                // the text is produced. Text nodes have no attributes and are always included.
                var include = EvaluateIfOnlyIf(context, child);

                string childPath = string.Empty;
                // Prefix and Suffix are applied by ProcessAndAddFix, and only when the directive
                // produces non-empty text.
                if (child.Attributes != null && child.Attributes["Prefix"] != null) childPath = child.Attributes["Prefix"].Value;

                string suffix = string.Empty;
                if (child.Attributes != null && child.Attributes["Suffix"] != null) suffix = child.Attributes["Suffix"].Value;

                // The mere presence of NoSuffixSpace turns the trailing space off, whatever its
                // value.
                bool autoSuffixSpace = true;
                if (child.Attributes != null && child.Attributes["NoSuffixSpace"] != null) autoSuffixSpace = false;
                                    
                var text = LazyString.Empty;

                if (include)
                {
                    // Plain text is used verbatim with no prefix, suffix or added space. Each
                    // directive is wrapped as a delegate in a LazyString instead of being computed
                    // at this point.
                    if (child.NodeType == XmlNodeType.Text) text = new LazyString(child.InnerText);
                    else if (child.Name == "GetPhrase") text = new LazyString(processAndAdd_f ?? (processAndAdd_f = () => ProcessAndAddFix(GetPhraseMember(groups, child, context).ToString(), childPath, suffix, autoSuffixSpace)));
                    else if (child.Name == "LookupGroup") text = new LazyString(sub_f ?? (sub_f = () => ProcessAndAddFix(LookupGroupMember(groups, child, context).ToString(), childPath, suffix, autoSuffixSpace)));
                    else if (child.Name == "Digitmatch") text = new LazyString(digitmatch_f ?? (digitmatch_f = () => ProcessAndAddFix(GetDigitMatch(groups, specialGroup, child, context, lastMatch).ToString(), childPath, suffix, autoSuffixSpace)));
                    else if (child.Name == "Match") text = new LazyString(regex_f ?? (regex_f = () => ProcessAndAddFix(GetMatchMember(groups, specialGroup, child, lastMatch).ToString(), childPath, suffix, autoSuffixSpace)));
                    else if (child.Name == "GetString") text = new LazyString(getString_f ?? (getString_f = () => ProcessAndAddFix(GetInnerString(child, context), childPath, suffix, autoSuffixSpace)));
                    else if (child.Name == "NumericDisplay") text = new LazyString(numeric_f ?? (numeric_f = () => ProcessAndAddFix(GetNumericDisplay(child, context), childPath, suffix, autoSuffixSpace)));
                    else if (child.Name == "Error") RaiseError("Error node encountered in '" + phraseNode.OuterXml + "'");
                    else RaiseError("Error in '" + child.OuterXml + "': Invalid node type");
                }

                // Excluded or failed children add LazyString.Empty, which leaves the result
                // unchanged.
                res += text;

                if (LogMessagePaths)
                {
                    var debugPath = "?";

                    // The phrase Id labels the trace, or "?" when the node has none. For example,
                    // Id "TypeA" with a current path of "Left" gives "TypeA[Left]".
                    if (phraseNode.Attributes["Id"] != null)
                        debugPath = phraseNode.Attributes["Id"].InnerText;

                    SetDebugPath(debugPath);
                    if (messagePaths == null)
                        messagePaths = new List<string>();
                    messagePaths.Add(currentMessagePath);
                }

                // Non-empty per-child traces are joined with "/", and the joined string becomes
                // currentMessagePath once the loop ends.
                if (LogMessagePaths && currentMessagePath.Length > 0)
                    innerPath = innerPath + (innerPath.Length > 0 ? "/" : "") + currentMessagePath;
            }

            if (LogMessagePaths) currentMessagePath = innerPath;

            return res;
        }

		/// <summary>
		/// Example: "left" with prefix "turn " and no suffix gives "turn left ". An empty string
		/// returns empty, so no prefix, suffix or space is added on its own.
		/// </summary>
		static string ProcessAndAddFix(string str, string prefix, string suffix, bool autoSuffixSpace)
		{
			if(str.Length>0)
			{
				str=prefix+str+suffix;
				if(autoSuffixSpace && !str.EndsWith(" "))
					str=str+" ";
				return str;
			}
			else
				return string.Empty;
		}

		static bool IsOptional(XmlNode node)
		{
			// bool.Parse accepts only true or false, in any case; any other value of Optional
			// throws FormatException.
			bool optional = node.Attributes != null && node.Attributes["Optional"] != null && bool.Parse(node.Attributes["Optional"].Value);
			return optional;
		}
		
		/// <summary>
		/// SuppressIfPresent is checked first and excludes the node when its path yields any
		/// non-null value other than a blank string, so an int 0 still suppresses. OnlyIfPresent
		/// excludes it when the path yields null or a blank string.
		/// </summary>
		bool EvaluateIfOnlyIf(object context, XmlNode node)
		{
			if (node.Attributes == null)
				return true;

			if (node.Attributes["SuppressIfPresent"] != null)
			{
				type_t tmp;
				object attributeValue;
				GetContextMemberAndTypeFromPath(context, node.Attributes["SuppressIfPresent"].Value, out tmp, out attributeValue);
				if (attributeValue != null)
				{
					//Ignore spaces (potentially anywhere)
					if(!(attributeValue is string) || ((string)attributeValue).Trim() != "")
					{
						return false;
					}
				}
			}

			if (node.Attributes["OnlyIfPresent"] != null)
			{
				type_t tmp;
				object attributeValue;
				GetContextMemberAndTypeFromPath(context, node.Attributes["OnlyIfPresent"].Value, out tmp, out attributeValue);
				if (attributeValue == null || (attributeValue is string && ((string)attributeValue).Trim() == ""))
				{
					return false;
				}
			}

			return true;
		}



		/// <summary>
		/// Example: a value of 1500 with DivideBy "1000" and Format "0.0" gives 1.5, shown as
		/// "1.5". DivideBy is parsed invariantly, but the final ToString uses the thread's current
		/// culture, not m_bundleCulture.
		/// </summary>
		string GetNumericDisplay(XmlNode memNode, object context)
		{
			type_t t;
			object value=context;
			t=value!=null?value.GetType():null;

			//find the value to use in the message via the 'From' statement
			if(memNode.Attributes!=null && memNode.Attributes["From"]!=null)
				GetContextMemberAndTypeFromPath(context,memNode.Attributes["From"].Value,out t,out value);

			if(value==null)
			{
				if(!IsOptional(memNode))
					RaiseError("Error in '"+memNode.OuterXml+"': From value not found and not optional");

				return "";
			}

			double toDisplay=Convert.ToDouble(value);
			if(memNode.Attributes["DivideBy"]!=null)
				toDisplay/=Convert.ToDouble(memNode.Attributes["DivideBy"].Value, CultureInfo.InvariantCulture);

			string format="0";
			if(memNode.Attributes["Format"]!=null)
				format=memNode.Attributes["Format"].Value;

			return toDisplay.ToString(format);
		}

		//gets a direct phrase reference
		LazyString GetPhraseMember(Dictionary<string, MessageGroup> groups, XmlNode phraseNode, object context)
		{
			// Renders another Phrases entry with a new context: the From value if present,
			// otherwise the current context.
			type_t t;
			object value=context;
			t=value!=null?value.GetType():null;

			//find the value to use in the phrase - type and value are dynamic, so reflection is used to get them
			if(phraseNode.Attributes!=null && phraseNode.Attributes["From"]!=null)
				GetContextMemberAndTypeFromPath(context,phraseNode.Attributes["From"].Value,out t,out value);

			LazyString result=LazyString.Empty;

			string phrase=null;

			// An explicit Phrase attribute wins. Otherwise a PhraseReference value supplies the
			// phrase name and the context to use. Its Type, if set, swaps in another message
			// type's groups for this lookup.
			if(phraseNode.Attributes["Phrase"]!=null)
				phrase=phraseNode.Attributes["Phrase"].Value;
			else if(value is PhraseReference)
			{
				PhraseReference p=(PhraseReference)value;
				phrase=p.Phrase;
				value=p.Context;
				// Indexing bundles throws KeyNotFoundException for an unknown Type; this failure
				// does not go through RaiseError.
				if(p.Type!=null)
					groups=bundles[p.Type].m_groups;
			}

			if(phrase==null)
			{
				RaiseError("No Phrase specified on '"+phraseNode.OuterXml+"'");
			}
			else if(!groups["Phrases"].m_idNodes.ContainsKey(phrase))
			{
				RaiseError("No Phrase node '"+phrase);
			}
			else
			{
				// Nested From paths inside the called phrase are resolved against value, not the
				// outer context.
				result=DisplayPhrase(groups,groups["Phrases"],groups["Phrases"].m_idNodes[phrase],value,null);
				if(LogMessagePaths)
					SetDebugPath(phrase);
			}

			return result;
		}

		//looks up a group member
		LazyString LookupGroupMember(Dictionary<string, MessageGroup> groups, XmlNode memNode, object context)
		{

			// Picks a group for the From value and renders the member that matches that value.
			// With no Group attribute, the group is found by type name.
			type_t t;
			object value=context;
			t=value!=null?value.GetType():null;

			//find the value to use in the lookup - type and value are dynamic, so reflection is used to get them
			if(memNode.Attributes!=null && memNode.Attributes["From"]!=null)
				GetContextMemberAndTypeFromPath(context,memNode.Attributes["From"].Value,out t,out value);

			LazyString result=LazyString.Empty;

			if(value==null)
			{
				if(!IsOptional(memNode))
					RaiseError("Error in '"+memNode.OuterXml+"': From value not found and not optional");

				return LazyString.Empty;
			}

			// groupName is used only to label the trace.
			string groupName="";
			if(memNode.Attributes["Group"]!=null)
				groupName=memNode.Attributes["Group"].Value;
			else if(t!=null)
				groupName=t.Name;

			
			MessageGroup gr=null;
			// t is the declared type of the member reached by From (field, property or method
			// return type), not the runtime type of value. An array held in an object-typed member
			// therefore takes the non-array branch, and the cast requires an array of
			// reference-type elements.
			if(t.IsArray)
			{
				if(((object[])value).Length>0)
				{
					// The group is chosen from the runtime type of the first element, and every
					// element is looked up in that same group. An empty array produces empty text
					// and no error.
					gr=FindGroup(groups, memNode.Attributes["Group"], ((object[])value)[0].GetType());
					if(gr!=null)
					{
						//special handling with select first match and a regexp
						if(memNode.Attributes["Selector"]!=null)
						{
							// Only FirstMatch is accepted, and only with a Regexp group; the loop
							// stops at the first element whose lookup returns non-null.
							if(memNode.Attributes["Selector"].Value=="FirstMatch")
							{
								if(gr.m_type=="Regexp")
								{
									foreach(var obj in (object[])value)
									{
										var lookupMemberString=LookupMemberString(groups,gr,obj);
										if(lookupMemberString!=null)
										{
											result+=lookupMemberString;
											break;
										}
									}
								}
								else
									RaiseError("Error in '"+memNode.OuterXml+"': Node with a Selector=FirstMatch attribute must specify a Group of type Regexp");
							}
							else
								RaiseError("Error in '"+memNode.OuterXml+"': Selector attribute value must be FirstMatch");
						}
						else
						{
							// Without a Selector, each element's text is appended in array order,
							// and elements with no matching member add nothing.
							foreach(var obj in (object[])value)
							{
								var lookupMemberString=LookupMemberString(groups, gr, obj);
								if(lookupMemberString!=null)
									result+=lookupMemberString;
							}
						}
					}
					else
						RaiseError("Error in '"+memNode.OuterXml+"': Group not found");
				}
			}
			else
			{
				gr=FindGroup(groups, memNode.Attributes["Group"], t);
				if(gr!=null)
				{
					var lookupMemberString=LookupMemberString(groups, gr, value);
					if(lookupMemberString!=null)
						result+=lookupMemberString;
				}
				else
					RaiseError("Error in '"+memNode.OuterXml+"': Group not found");
			}

			if(LogMessagePaths)
				SetDebugPath(groupName);

			return result;
		}

		/// <summary>
		/// Val is a mask aligned with the value's string from the right. D and d copy the digit, x
		/// drops it and 0-9 are literal. For example, "347" with Val "D00" gives "300", and "05"
		/// with Val "d0" gives "00".
		/// </summary>
		LazyString GetDigitMatch(Dictionary<string, MessageGroup> groups, MessageGroup group, XmlNode memNode, object context, Match match)
		{
			type_t t;
			object value=context;
			t=value!=null?value.GetType():null;

			//find the value to use in the message via the 'From' statement
			if(memNode.Attributes!=null && memNode.Attributes["From"]!=null)
				GetContextMemberAndTypeFromPath(context,memNode.Attributes["From"].Value,out t,out value);

			if(value==null)
			{
				if(!IsOptional(memNode))
					RaiseError("Error in '"+memNode.OuterXml+"': From value not found and not optional");
				return LazyString.Empty;
			}

			//find the named group from the node - this contains the Id from the matching pattern
			if(memNode.Attributes["Val"]==null || memNode.Attributes["Val"].Value==null || memNode.Attributes["Val"].Value.Length==0)
			{
				RaiseError("Error in '"+memNode.OuterXml+"': no Val attribute");
				return LazyString.Empty;
			}

			string val=memNode.Attributes["Val"].Value;


			//try and find the Val-named group from the captures in the Regexp				
			string possDigit=GetStringValue(value);
			
			// A Val longer than the value would index before the start of the string, so it is
			// rejected here.
			if(val.Length>possDigit.Length)
			{
				RaiseError("Error in '"+memNode.OuterXml+"': Val attribute is longer than the value being processed ('"+possDigit+"')");
				return LazyString.Empty;
			}

			string result="";
			bool anyDs=false;
			for(int i=0;i<val.Length;i++)
			{
				int vi=val.Length-i-1;
				int pdi=possDigit.Length-i-1;
				if(val[vi]=='D' || val[vi]=='d')
				{
					result=possDigit[pdi] + result;
					if(val[vi]=='D')
						anyDs=true;
				}
				else if(val[vi]>='0' && val[vi]<='9')
					result=val[vi] + result;
				else if(val[vi]!='x')
				{
					RaiseError(string.Format("Error in '{0}': Val attribute may only contain D, d, x and 0-9",memNode.OuterXml));
					return LazyString.Empty;
				}
			}

			//only valid for non-zero results
			if(anyDs || int.Parse(result, CultureInfo.InvariantCulture)>0)
			{
				// Lookup="False" returns the masked digits as they are instead of looking them up
				// in the owning group's digit patterns.
				if(memNode.Attributes["Lookup"]!=null && memNode.Attributes["Lookup"].Value=="False")
					return new LazyString(result);
				else
				{
					// An unchanged value would feed the same string back into the same group and
					// recurse without end, so it is returned as is.
					if(result==possDigit)
					{
						RaiseError(string.Format("Infinite loop processing '{0}' in '{1}'", result, group.m_elementClass));
						return new LazyString(result);	
					}

					return LookupDigitMatch(groups, group, GetStringValue(result));
				}
			}
			else
				return LazyString.Empty;
		}

		/// <summary>
		/// Reads a named capture from the regex that selected the enclosing node; the Id attribute
		/// names the capture. A name that is not in the pattern gives an unsuccessful group and
		/// empty text.
		/// </summary>
		LazyString GetMatchMember(Dictionary<string, MessageGroup> groups, MessageGroup group, XmlNode memNode, Match match)
		{
			//capture to named group
			if(match!=null)
			{
				System.Text.RegularExpressions.Group c=match.Groups[memNode.Attributes["Id"].Value];
				if(c.Success)
				{
					//special case when the value is an index into the digit alphabet to split it to
					if(memNode.Attributes["SplitInto"]!=null && memNode.Attributes["SplitInto"].Value=="Letters")
						return new LazyString(GetAlphaBits(c.Value));
					else
					{
						//lookup
						if(memNode.Attributes["Group"]!=null)
						{
							// Captured text is a string, so Group must be the Id of a group
							// element named String, for example a key of "String>Units".
							MessageGroup gr=FindGroup(groups,memNode.Attributes["Group"],Type.GetType("System.String"));

							if(gr!=null)
							{
								LazyString res=LookupMemberString(groups,gr,c.Value);
								// A null result means no member matched, and execution falls
								// through to empty text.
								if(res!=null) return res;
							}
							else
								RaiseError("Error in '"+memNode.OuterXml+"': Group not found.");
						}
						else
							return new LazyString(c.Value);
					}
				}
			}
			else
				RaiseError("Error in '"+memNode.OuterXml+"': Node is not within a Regexp parent node.");

			return LazyString.Empty;
		}

		/// <summary>
		/// With a Format attribute, the value's ToString(string, IFormatProvider) is called through
		/// reflection with m_bundleCulture. For example, 1234.5 with "N1" under de-DE gives
		/// "1.234,5". Types without that overload ignore Format.
		/// </summary>
		string GetInnerString(XmlNode node, object context)
		{
			if(LogMessagePaths)
				SetDebugPath("GetString");

			type_t t;
			object value=context;
			t=value!=null?value.GetType():null;

			//find the value to use in the message via the 'From' statement
			if(node.Attributes!=null && node.Attributes["From"]!=null)
				GetContextMemberAndTypeFromPath(context,node.Attributes["From"].Value,out t,out value);

			if(value==null)
			{
				if(!IsOptional(node))
					RaiseError("Error in '"+node.OuterXml+"': From value not found and not optional");
				return string.Empty;
			}

			string format=null;
			if(node.Attributes["Format"]!=null)
			{
				format=node.Attributes["Format"].Value;

				MethodInfo mi=value.GetType().GetMethod("ToString", new System.Type[]{ typeof(string),typeof(IFormatProvider)});

				if(mi != null)
					return (string)mi.Invoke(value, new object[]{format,m_bundleCulture});
			}
			return value.ToString();
		}
		#endregion
		#region lookup

		MessageGroup FindGroup(Dictionary<string, MessageGroup> groups, XmlAttribute groupName, System.Type type)
		{
            MessageGroup found = null;

			//type is incompatible
            if (type == Type.GetType("System.Int32") || type == Type.GetType("Zennetia.SyraLor.Navigation.LazyString"))
                type = Type.GetType("System.String");

			//memnode may specify an Id
			if(groupName!=null)
			{
				// With a Group attribute the match is exact on "TypeName>Id"; a missing key raises
				// an error and returns null.
				if(groups.ContainsKey(type.Name+">"+groupName.Value))
					found=groups[type.Name+">"+groupName.Value];
				else
					RaiseError("No group with name '"+type.Name+"' and Id '"+groupName.Value+"'");
			}
			else
			{
				//search through the groups with the groupName
				foreach(MessageGroup gr in groups.Values)
				{
					// Without an Id, every group whose element name equals the type name is a
					// candidate. If several exist, an error is raised and the last one enumerated
					// is returned.
					if(type.Name == gr.m_elementClass)
					{
						if(found!=null)
							RaiseError("Multiple groups with name '"+type.Name+"': an Id must be specified");
						found=gr;
					}
				}

				if(found == null)
					RaiseError("No group with name '"+type.Name+"'");
			}

			return found;
		}

		/// <summary>
		/// Dispatches on the group's Type attribute. Otherwise it matches element names against the
		/// value's string, or against the string of its m_from member; an enum value Left selects
		/// &lt;Left&gt;. It returns null, not Empty, when nothing matches, so callers can tell that
		/// case apart.
		/// </summary>
		LazyString LookupMemberString(Dictionary<string, MessageGroup> groups, MessageGroup group, object value)
		{
			if(group.m_type=="Regexp")
				return LookupRegexpMatch(groups,group,value);
			else if(group.m_type=="Digitexp")
				return LookupDigitMatch(groups,group,GetStringValue(value));
			else if(group.m_type=="NumericRange")
				return LookupNumericRange(groups,group,value);
			else
			{
				//otherwise it must be on a field in the object
				object fromValue;
				type_t t;
				if(!string.IsNullOrEmpty(group.m_from))
					GetContextMemberAndTypeFromPath(value, group.m_from, out t, out fromValue);
				else
					fromValue=value;

				foreach(XmlNode cNode in group.m_nodes)
				{
					if(cNode.Name==GetStringValue(fromValue))
					{
						LazyString result=LazyString.Empty;

						// The member is rendered with the original value as context, not with the
						// m_from member used for matching.
						var displayPhrase_result_tmp = DisplayPhrase(groups,group, cNode, value, null);
						result=displayPhrase_result_tmp;

						if(LogMessagePaths)
							SetDebugPath(cNode.Name);
						return result;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Ranges are inclusive at both ends, and the first member in document order that contains
		/// the value wins. For example, Min 0 and Max 10 accept 10. A member with neither Min nor
		/// Max is the default, and if there are several, the last one is used.
		/// </summary>
		LazyString LookupNumericRange(Dictionary<string, MessageGroup> groups, MessageGroup group, object value)
		{
			//otherwise it must be on a field in the object
			double fromValue;

			type_t t;
			object fromMemberValue;

			if(!string.IsNullOrEmpty(group.m_from))
			{
				GetContextMemberAndTypeFromPath(value, group.m_from, out t, out fromMemberValue);
				fromValue=Convert.ToDouble(fromMemberValue);
			}
			else
				fromValue=Convert.ToDouble(value);
	
			XmlNode defaultNode=null;
			foreach(XmlNode cNode in group.m_nodes)
			{
				// double.MinValue is the most negative double, so a member with only Max also
				// covers every negative value.
				const double NOT_PRESENT=double.MinValue;

				double min=NOT_PRESENT;
				double max=double.MaxValue;
				if(cNode.Attributes["Min"]!=null)
					min=Convert.ToDouble(cNode.Attributes["Min"].Value, CultureInfo.InvariantCulture);
				if(cNode.Attributes["Max"]!=null)
					max=Convert.ToDouble(cNode.Attributes["Max"].Value, CultureInfo.InvariantCulture);

				if(min==NOT_PRESENT && max==double.MaxValue)
				{
					defaultNode=cNode;//if no min or max, this is the default
				}
				else if(fromValue>=min && fromValue<=max)
				{
						LazyString result=DisplayPhrase(groups, group, cNode,value, null);
						if(LogMessagePaths)
							SetDebugPath("NumericRange");
						return result;
				}
			}
			
			if(defaultNode!=null)
			{
				LazyString result=DisplayPhrase(groups, group, defaultNode,value, null);
				if(LogMessagePaths)
					SetDebugPath("NumericRange");
				return result;
			}
			else
			{
				RaiseError("No default NumericRange was specified. A default NumericRange is one without Min or Max attributes.");
				return LazyString.Empty;
			}
		}

		string GetStringValue(object value)//needs to be culture invariant
		{
			// Ints are formatted invariantly so digit patterns see plain ASCII digits; other
			// values use their own parameterless ToString, and a null value throws.
			return value is int ? ((int)value).ToString(CultureInfo.InvariantCulture) : value.ToString();
		}

		/// <summary>
		/// Only pattern keys of the same length as the value are tried. X matches any character
		/// except '.', and every other character must match exactly. The score is the number of X;
		/// the lowest score wins, a tie keeps the earlier key, and a score of 0 ends the search.
		/// </summary>
		LazyString LookupDigitMatch(Dictionary<string, MessageGroup> groups, MessageGroup group,string value)
		{
			//optimised match - stop if we reach zero
			int bestScore=int.MaxValue;

			string bestKey=null;
			foreach(string key in group.m_patternNodes.Keys)
			{
				if(key.Length==value.Length)
				{
					int score=0;
					int pos=0;
					bool matched=true;

                    foreach (char ch in key)
                    {
                        if (ch!='X' && ch!= value[pos])
                        {
                            matched = false;
                            break;
                        }
                        else if (ch=='X' && value[pos] == '.')
                        {
                            matched = false;
                            break;
                        }

						if(ch=='X')
							score++;
						pos++;
					}

					if(matched && score<bestScore)
					{
                        bestScore = score;
                        bestKey = key;
						if(score==0)
							break;
					}
				}
			}

			// bestScore keeps its start value only when no pattern matched at all.
			if(bestScore==int.MaxValue)
			{
				RaiseError("No digit match found for " + value);
				return LazyString.Empty;
			}

			var matchNode=group.m_patternNodes[bestKey];
			// The matched member is rendered with the digit string itself as context.
			var result=DisplayPhrase(groups,group,matchNode,value, null);
			return result;
		}

		/// <summary>
		/// Keeps only A-Z after upper-casing, each followed by a space; for example "ab1c" gives "A
		/// B C ".
		/// </summary>
		string GetAlphaBits(string value)
		{
			string res="";
			string up=value.ToUpper();
			for(int i=0;i<up.Length;i++)
			{
				char ch=up[i];
				if(ch>='A' && ch<='Z')
					res+=ch + " ";
			}
			return res;
		}


		/// <summary>
		/// Each member needs Pattern and Order attributes, and the matching member with the lowest
		/// Order wins. Equal orders keep the earlier member, and members that cannot beat the
		/// current best are not compiled or tested.
		/// </summary>
		LazyString LookupRegexpMatch(Dictionary<string, MessageGroup> groups, MessageGroup group, object context)
		{
			int bestMatchOrder=int.MaxValue;
			XmlNode bestGroupNode=null;
			Match bestMatch=null;
			object bestMatchContext=null;

			foreach(XmlNode cNode in group.m_nodes)
			{
				//each containg Pattern node is a regexp string and a message tag - how we use it depends on the value returned
				if(cNode.Attributes["Pattern"]==null || cNode.Attributes["Pattern"].Value.Length==0)
				{
					RaiseError("No Pattern in '"+cNode.OuterXml+"'");
				}
				else
				{
					var order=int.Parse(cNode.Attributes["Order"].Value, CultureInfo.InvariantCulture);

					if(order<bestMatchOrder)
					{
						Regex regexp;
						try
						{
							// Patterns are compiled on every call, and an invalid one only skips
							// that member.
							regexp=new Regex(cNode.Attributes["Pattern"].Value);
						}
						catch(ArgumentException e)
						{
							RaiseError("Error in '"+cNode.Attributes["Pattern"].Value+"':"+e.ToString());
							continue;
						}

						type_t t;
						object value=context;
						if(cNode.Attributes["From"]!=null)
						{
							// A From path is resolved against the context; if it yields null, this
							// member is skipped.
							GetContextMemberAndTypeFromPath(context,cNode.Attributes["From"].Value,out t,out value);
							if(value==null)
								continue;

							if(t.IsArray)
							{
								// For an array, every element is tested. Later matching elements
								// overwrite earlier ones, so the last matching element becomes the
								// context and match.
								foreach(object obj in (object[])value)
								{
									string v=GetStringValue(obj);

									//see if it matches
									Match matchMatch=regexp.Match(v);
									if(matchMatch.Success)
									{
										bestGroupNode=cNode;
										bestMatch=matchMatch;
										bestMatchOrder=order;
										bestMatchContext=obj;
									}
								}
								// An array never matches as a whole, so the single-value test
								// below is skipped.
								continue;
							}
						}

						
						//see if it matches
						Match match=regexp.Match(GetStringValue(value));
						if(match.Success)
						{
							bestGroupNode=cNode;
							bestMatch=match;
							bestMatchOrder=order;
							bestMatchContext=value;
						}
					}
				}
			}

			if(bestGroupNode==null)//no more results
				return LazyString.Empty;

			// The winning Match is passed on so Match children of the chosen member can read its
			// captures.
			var nodeRes=DisplayPhrase(groups,group,bestGroupNode,bestMatchContext,bestMatch);
			return nodeRes;
		}

		#region Reflection

		/// <summary>
		/// Resolves a dotted path such as "Road.Name" one segment at a time. Each segment is tried
		/// as an instance field, then a property, then a parameterless method, public or not.
		/// "this" returns the context itself, and a null context or a missing member yields null
		/// for both outputs. returnType is the member's declared type.
		/// </summary>
		void GetContextMemberAndTypeFromPath(object context, string val, out System.Type returnType, out object m_context)
		{
			//special cases - "this", and absolute positioning
			if(context == null)
			{
				returnType = null;
				m_context = null;
				return;
			}

			Type type=context.GetType();


            string currentMemberName = val;
            string childMembersPath = null;
            m_context = null;
            returnType = null;

            if (val=="this")
            {
                returnType=type;
                m_context=context;
            }
            else
            {
                // Only the first segment is handled here; the remainder is resolved recursively on
                // the value it yields.
                if(val.IndexOf(".")!=-1)
                {
                    currentMemberName = val.Substring(0,val.IndexOf("."));
                    childMembersPath = val.Substring(val.IndexOf(".")+1);
                }

                var field = type.GetField(currentMemberName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
                if(field != null)
                {
                    returnType = field.FieldType;
                    m_context = field.GetValue(context);
                }                
                else
                {
                    var property = type.GetProperty(currentMemberName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy);

                    if (property != null)
                    {
                        returnType = property.PropertyType;
                        m_context = property.GetValue(context,null);
                    }
                    else
                    {
                        MethodInfo method = type.GetMethod(currentMemberName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy);

                        if (method != null)
                        {
                            returnType = method.ReturnType;
                            m_context = method.Invoke(context,null);
                        }
                        else
                        {
                            RaiseError(string.Format("Could not find requested member {0}.{1}",type.FullName,currentMemberName));
                        }
                    }
                }
            }

            if(m_context != null && childMembersPath != null)
            {
            	// When an intermediate value is an array, the rest of the path is resolved on each
            	// element in turn. The first non-null result wins, and if none is found both
            	// outputs are null.
            	if(m_context.GetType().IsArray)
            	{
	               foreach (var innerValue in (object[])m_context)
	                {
	                    type_t tmp;
	                    object currentContext;
	                    GetContextMemberAndTypeFromPath(innerValue, childMembersPath, out tmp, out currentContext);
	                    if (currentContext != null)
	                    {
	                        returnType = tmp;
	                        m_context = currentContext;
	                        return;
	                    }
	                }
	                returnType = null;
	                m_context = null;
	                return;
	             }

                GetContextMemberAndTypeFromPath(m_context, childMembersPath, out returnType, out m_context);
            }
		}
		#endregion
		#endregion

		/// <summary>
		/// Requires an Announcements message type, otherwise indexing throws. Collects the distinct
		/// space-separated tokens from the direct text children of every member in every
		/// Announcements group.
		/// </summary>
		[Unobfuscated]
		internal List<string> ListAllFiles()
		{
			List<string> res=new List<string>();
			Dictionary<string, bool> foundSoFar=new Dictionary<string, bool>();

			foreach(MessageGroup group in bundles["Announcements"].m_groups.Values)
				foreach(XmlNode node in group.m_nodes)
					foreach(XmlNode child in node.ChildNodes)
						if(child.NodeType==XmlNodeType.Text)
						{
							foreach(string fn in child.InnerText.Split(' '))
								if(fn.Length>0)
									foundSoFar[fn]=true;
						}

			foreach(string str in foundSoFar.Keys)
				res.Add(str);		
			
			return res;
		}

		/// <summary>
		/// Wraps the existing path in brackets after the new segment; for example, "Direction" with
		/// a current path of "Left" gives "Direction[Left]", and with an empty path just
		/// "Direction".
		/// </summary>
		void SetDebugPath(string subPaths)
		{
			currentMessagePath=subPaths+(currentMessagePath.Length>0 ? "[" + currentMessagePath + "]" : "");
		}

	}
}
