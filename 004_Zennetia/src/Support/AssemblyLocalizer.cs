/*
 * Replaces "#"-prefixed text on WinForms controls, menus and component properties with strings
 * read from embedded .resources streams. There is one localizer per assembly full name, cached in
 * a static table. All lookups go through GetString. When inherit is set, it walks the call stack
 * and tries each distinct non-framework calling assembly first, then falls back to the localizer's
 * own assembly. Each assembly's ResourceSet is loaded once, from a manifest resource name derived
 * from LocalizedResourceAttribute, and cached per localizer.
 */
namespace Support {
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Globalization;
	using System.IO;
	using System.Reflection;
	using System.Reflection.Emit;
	using System.Resources;
	using System.Threading;
	using System.Windows.Forms;

	[System.Runtime.InteropServices.ComVisible(false)]
	internal sealed class AssemblyLocalizer {
		/// <summary>
		/// Key into the static localizer table; also the name passed to Assembly.Load when no
		/// assembly instance was supplied.
		/// </summary>
		private string _baseName;
		private System.Reflection.Assembly _assembly;
		/// <summary>
		/// Per-localizer cache of loaded ResourceSets keyed by assembly full name, so each resource
		/// stream is read at most once per localizer.
		/// </summary>
		private Hashtable _references = new Hashtable();
		/// <summary>
		/// Shared by all threads; maps a base name to its single AssemblyLocalizer, with inserts
		/// made under a lock on the type.
		/// </summary>
		private static Hashtable _tableLocalizers = new Hashtable();
		/// <summary>
		/// Records which assembly last supplied a string, keyed by
		/// "localizerAssemblyFullName.cultureName"; this code only writes it.
		/// </summary>
		private static Hashtable _tableResourceAssembly = new Hashtable();
		
		public AssemblyLocalizer(string baseName) {
			_baseName = baseName;
		}
		
		public string AssemblyName {
			get {
				return _baseName;
			}
		}

		/// <summary>
		/// Loads by name lazily, unless GetLocalizer(Assembly) has already filled the field.
		/// </summary>
		private System.Reflection.Assembly Assembly {
			get {
				if (_assembly == null) {
					_assembly = System.Reflection.Assembly.Load(AssemblyName);
				}
				return _assembly;
			}
		}

		public static AssemblyLocalizer CallingLocalizer {
			get {
                // Skipping one frame drops this getter, so frame 0 is the method that read the
                // property, and its assembly picks the localizer.
                StackTrace stack = new StackTrace(1, false); 
                return GetLocalizer(stack.GetFrame(0).GetMethod().DeclaringType.Assembly);
			}
		}

		public static AssemblyLocalizer IndirectCallingLocalizer {
			get {
				// Skipping two frames yields the localizer for the caller of the method that read
				// this property.
				StackTrace stack = new StackTrace(2, false); 
				return GetLocalizer(stack.GetFrame(0).GetMethod().DeclaringType.Assembly);
			}
		}
	
		
		public static AssemblyLocalizer GetLocalizer(string baseName) {
			AssemblyLocalizer result = null;
			// The unlocked test avoids locking on later calls, and the retest inside the lock
			// keeps two threads from both creating a localizer for one name.
			if (_tableLocalizers[baseName] == null) {
				lock(typeof(AssemblyLocalizer)) {
					if (_tableLocalizers[baseName] == null) {
						result = new AssemblyLocalizer(baseName);
						_tableLocalizers[baseName] = result;
					}
				}
			}
			// Reached when the entry already existed, or when another thread inserted it first.
			if (result == null) {
				result = _tableLocalizers[baseName] as AssemblyLocalizer;
			}
			return result;
		}
		
		public static AssemblyLocalizer GetLocalizer(Assembly assembly) {
			AssemblyLocalizer result = GetLocalizer(assembly.FullName);
			// Seeds the lazy Assembly property so it is not reloaded by name; only the first
			// instance seen for a full name is kept.
			if (result._assembly == null) {
				result._assembly = assembly;
			}
			return result;
		}

		public void LocalizeMenu(Menu menu, bool inherit, CultureInfo culture) {
			if (menu == null) {
				throw new ArgumentNullException("menu");
			}
			
			LocalizeMenuItemCollection(menu.MenuItems, inherit, culture);
		}
		private void LocalizeMenuItemCollection(Menu.MenuItemCollection menuItems, bool inherit, CultureInfo culture) {
			foreach (MenuItem mi in menuItems) {
				// The "#" is stripped and the rest is looked up without raising, so a missing key
				// leaves the bare key as the text.
				if (mi.Text != null && mi.Text.StartsWith("#")) {
					mi.Text = GetString(mi.Text.Substring(1), inherit, false, culture);
				}
				if (mi.IsParent) {
					LocalizeMenuItemCollection(mi.MenuItems, inherit, culture);
				}
			}
		}

		public void LocalizeControl(Control control, bool inherit, CultureInfo culture) {
			
			if (control == null) {
				throw new ArgumentNullException("control");
			}
			if (culture == null) {
				culture = System.Globalization.CultureInfo.CurrentUICulture;
			}
			if (control.Text != null && control.Text.StartsWith("#")) {
				string controlString = control.Text.Substring(1);
				control.Text = GetString(controlString, inherit, false, culture);
				// On a miss GetString returns the key unchanged, so the "#" is put back; a missing
				// "#Title" stays "#Title" rather than becoming "Title".
				if (control.Text == controlString) {
					control.Text = "#"+controlString;
				}
			}
			
			// recursion
			//
			if (control.HasChildren) {
				foreach (Control child in control.Controls) {
					this.LocalizeControl(child, inherit, culture);
				}
			}
			if (control.ContextMenu != null) {
				LocalizeMenu(control.ContextMenu, inherit, culture);
			}
		
			
			// other tings:
			//
			if (control is Form) {
				Form form = control as Form;
				if (form.Menu != null) {
					LocalizeMenu(form.Menu, inherit, culture);
				}
			}
			// Column headers, toolbar buttons and status panels are not child controls, so their
			// localizable properties are handled by reflection instead.
			if (control is ListView) {
				foreach (ColumnHeader cole in ((ListView)control).Columns) {
					LocalizeObject(cole, inherit, culture);
				}
			} else if (control is ToolBar) {
				foreach (ToolBarButton tbb in ((ToolBar)control).Buttons) {
					LocalizeObject(tbb, inherit, culture);
				}
			} else if (control is StatusBar) {
				foreach (StatusBarPanel sbp in ((StatusBar)control).Panels) {
					LocalizeObject(sbp, inherit, culture);
				}
			}
		}

		public void LocalizeControl(Control control) {
			// The inherit flag comes from the localizer's own assembly attribute; a null culture
			// means the current UI culture.
			LocalizedResourceAttribute ail = Attribute.GetCustomAttribute(Assembly, typeof(LocalizedResourceAttribute), true) as LocalizedResourceAttribute;
		
			bool inherit = false;
			if (ail != null) {
				inherit = ail.Inherit;
			}

			LocalizeControl(control, inherit, null);
		}

		
		public void LocalizeObject(object target, bool inherit, CultureInfo culture) {
			// Holds the objects on the current recursion path; an item already on it is skipped,
			// so self-referencing collections do not recurse forever.
			Stack visited = new Stack();
			LocalizeObjectInternal(target, inherit, culture, visited);
		}
		private void LocalizeObjectInternal(object target, bool inherit, CultureInfo culture, Stack visited) {

			PropertyDescriptorCollection propDescs = TypeDescriptor.GetProperties(target);

			foreach (PropertyDescriptor pd in propDescs) {
				// Only properties marked localizable are touched: writable strings are resolved,
				// and collection-typed properties are walked item by item.
				if (pd.IsLocalizable) {
					if (pd.PropertyType == typeof(string) && !pd.IsReadOnly) {
						string v = pd.GetValue(target) as string;
						if (v != null && v.StartsWith("#")) {
							pd.SetValue(target, GetString(v.Substring(1), inherit, false, culture));
						}
					} else
					if (typeof(ICollection).IsAssignableFrom(pd.PropertyType)) {
						visited.Push(target);
						ICollection c = pd.GetValue(target) as ICollection;
						if (c != null) {
							foreach (object cv in c) {
								if (!visited.Contains(cv)) {
									LocalizeObjectInternal(cv, inherit, culture, visited);
								}
							}
						}
						visited.Pop();
					}
				}
			}
		}

		/// <summary>
		/// Returns the first non-null result: calling assemblies from innermost outward when
		/// inherit is set, then this localizer's assembly. On a total miss it returns name
		/// unchanged, or throws when raise is true.
		/// </summary>
		public string GetString(string name, bool inherit, bool raise, CultureInfo culture) {
			string result = null;

			if (culture == null) {
				culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
			}
			
			if (inherit && result == null) {
				// After skipping one frame, frame 0 is the caller of this method.
				StackTrace stack = new StackTrace(1, false);
				ArrayList visited = new ArrayList(stack.FrameCount);
				

				for (int i = 0; i < stack.FrameCount; i++) {
					try {
						StackFrame frame = stack.GetFrame(i);
						if (frame == null) {
							continue;
						}
						MethodBase frameMethod = frame.GetMethod();
						if (frameMethod == null) {
							continue;
						}
						if (frameMethod.DeclaringType == null) {
							continue;
						}
						Assembly frameAssembly = frameMethod.DeclaringType.Assembly;
						// The own assembly is skipped here because it is tried last, as the
						// fallback.
						if (frameAssembly == Assembly) {
							continue;
						} 
						// Assemblies are compared by simple name with "simulation." removed, so
						// two that differ only by that prefix are tried once.
						if (visited.Contains(frameAssembly.GetName().Name.Replace("simulation.", ""))) {
							continue;
						}
						// Assemblies whose full name starts with "System" or "mscorlib" are passed
						// over.
						if (frameAssembly.FullName.StartsWith("System")) {
							continue;
						}
						if (frameAssembly.FullName.StartsWith("mscorlib")) {
							continue;
						}
						
						visited.Add(frameAssembly.GetName().Name.Replace("simulation.", ""));
						
						result = GetString(name, frameAssembly, culture);
						
						if (result != null) {
							_tableResourceAssembly[Assembly.FullName+"."+culture.Name] = frameAssembly.FullName;
							return result;
						}
					} catch (MissingManifestResourceException) {
						continue;
					}
				}
			}
			 
			if (result == null) {
				try {
					result = GetString(name, Assembly, culture);
					_tableResourceAssembly[Assembly.FullName+"."+culture.Name] = Assembly.FullName;
					
				} catch (MissingManifestResourceException){
				}
			}

			if (result != null) {
				return result;
			} 
			if (raise) {
				// The exception message is itself localized through the E_MissingResource key;
				// that call uses raise true, so the check stops endless recursion when that key is
				// the one missing.
				if (name != "E_MissingResource") {
					throw new MissingManifestResourceException(FormatString("E_MissingResource", true, false, culture, name));
				} else {
					throw new MissingManifestResourceException("Missing resource "+name);
				}
				
			} else {
				return name;
			}
		}
		/// <summary>
		/// Returns null for an unknown key, and throws MissingManifestResourceException when the
		/// assembly has no matching .resources stream.
		/// </summary>
		private string GetString(string name, Assembly assembly, CultureInfo culture) {
			
			// assembly is sometimes not a simple Assembly, but for example an AssemblyBuilder
			// as in some designers, we need then to stop
			if (assembly is AssemblyBuilder) {
				return null;
			}
			
			
			ResourceSet rs = _references[assembly.FullName] as ResourceSet;
			if (rs == null) {
				LocalizedResourceAttribute ail = Attribute.GetCustomAttribute(assembly, typeof(LocalizedResourceAttribute), true) as LocalizedResourceAttribute;
				string currentBaseName;
				// Default name is "<assemblyName>.Resources.<localizerName>" using simple names
				// without "simulation."; for an assembly "A" and a localizer assembly
				// "simulation.B" it is "A.Resources.B".
				if (ail == null || (ail.ResourceName == null || ail.ResourceName.Length == 0) && (ail.BaseResourceName == null || ail.BaseResourceName.Length == 0)) {
					currentBaseName = assembly.GetName().Name.Replace("simulation.", "") + ".Resources." + Assembly.GetName().Name.Replace("simulation.", "");
				} else {
					// ResourceName is used as the full name; otherwise BaseResourceName is joined
					// with the localizer assembly's simple name.
					if (ail.ResourceName != null) {
						currentBaseName = ail.ResourceName;
					} else
						currentBaseName = ail.BaseResourceName + "." + Assembly.GetName().Name.Replace("simulation.", "");
				}

				using(Stream s = assembly.GetManifestResourceStream(currentBaseName + ".resources")) {
					if (s == null) {
						throw new MissingManifestResourceException(currentBaseName + ".resources");
					}
					rs = new ResourceSet(s);
				}
				// Cached only after a successful load, so a missing stream is probed again on the
				// next lookup.
				_references[assembly.FullName] = rs;
			}

			try {
				return rs.GetString(name);
			} catch {
				return null;
			}
			
			
		}

		public string GetString(string name, bool inherit, bool raise) {
			return GetString(name,inherit,raise,null);
		}
			
		public string GetString(string name, bool inherit) {
			return GetString(name,inherit,false,null);
		}

		/// <summary>
		/// Takes the inherit flag from the localizer assembly's attribute, as the one-argument
		/// LocalizeControl does.
		/// </summary>
		public string GetString(string name) {
			LocalizedResourceAttribute ail = Attribute.GetCustomAttribute(Assembly, typeof(LocalizedResourceAttribute), true) as LocalizedResourceAttribute;
		
			bool inherit = false;
			if (ail != null) {
				inherit = ail.Inherit;
			}

			return GetString(name, inherit, false, null);
		}
		public string FormatString(bool inherit, bool raise, CultureInfo culture, string name, params object[] args) {
			string v = GetString(name, inherit, raise, culture);
			if (v != null) {
				// Placeholders are filled from args using the given or current UI culture; "Saved
				// {0} files" with 3 gives "Saved 3 files".
				return string.Format((culture == null ? System.Globalization.CultureInfo.CurrentUICulture : culture), v, args);
			} else {
				return name;
			}
		}

		public string FormatString(bool inherit, bool raise, string name, params object[] args) {
			return FormatString(inherit, raise, null, name, args);
		}
		
		public string FormatString(bool inherit, string name, params object[] args) {
			return FormatString(inherit, false, null, name, args);
		}
					
		/// <summary>
		/// Uses the attribute's inherit flag, no raising and the current UI culture.
		/// </summary>
		public string FormatString(string name, params object[] args) {
			LocalizedResourceAttribute ail = Attribute.GetCustomAttribute(Assembly, typeof(LocalizedResourceAttribute), true) as LocalizedResourceAttribute;
		
			bool inherit = false;
			if (ail != null) {
				inherit = ail.Inherit;
			}

			return FormatString(inherit, false, null, name, args);
		}
	}
}
