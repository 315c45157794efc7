/*
 * Binds static delegate fields marked with DelegateImportAttribute to native functions at run
 * time. BindDelegateImports emits a dynamic type with one method per field, each carrying a
 * DllImportAttribute copied from the field's attribute, and then assigns each field a delegate to
 * its generated method. When the StandIn type is found, a static method of matching name is bound
 * directly instead. Library file names get an architecture suffix based on pointer size.
 * TryLocateLibrary searches the assembly directory, the code base directory and a registry BinDir,
 * and records the outcome in GbInit.nativePath, while TryLoadLibrary caches the names it has
 * found.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using Microsoft.Win32;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.Exceptions;

namespace Support
{
	[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
	class DelegateImportAttribute : Attribute
	{
		string m_Basename;

		public DelegateImportAttribute(string basename)
		{
			m_Basename = basename;
		}

		public string Basename
		{
			get { return m_Basename; }
		}

		/// <summary>
		/// These named fields are copied one by one into the emitted DllImportAttribute by
		/// CreateNativeLibImports; a null EntryPoint means the field's own name is used as the
		/// entry point.
		/// </summary>
		public bool BestFitMapping = true;
		public CallingConvention CallingConvention = CallingConvention.Winapi;
		public CharSet CharSet = CharSet.Ansi;
		public string EntryPoint;
		public bool ExactSpelling;
		public bool PreserveSig = true;
		public bool SetLastError;
		public bool ThrowOnUnmappableChar;

		private static string ArchSuffix
		{
			get
			{
				// Four-byte pointers give no suffix and eight-byte pointers give "64"; any other
				// size throws, so Value and GetArchLibraryFileName fail on such a platform.
				if (IntPtr.Size == 4)
					return "";
				if (IntPtr.Size == 8)
					return "64";
				throw new UnsupportedPlatformException(string.Format("Unsupported platform: IntPtr is {0} bytes long.", IntPtr.Size));
			}
		}

		public string Value
		{
			// The suffix goes between the name and the extension, so on a 64-bit process
			// "engine.dll" becomes "engine64.dll".
			get { return Path.GetFileNameWithoutExtension(m_Basename) + ArchSuffix + Path.GetExtension(m_Basename); }
		}

		// Under Mono on Unix the engine is the managed stand-in (stubs/syralor): its static methods,
		// named by entry point, are bound in place of the native imports.
		private static readonly Type StandIn = PlatformFlags.IsUnix ? typeof(DelegateImportAttribute).Assembly.GetType("SyraLor.StandIn.Exports") : null;

		/// <summary>
		/// Holds library names without extension; TryLoadLibrary reads and adds to it without
		/// taking padlock, though its calls from BindDelegateImports run under that lock.
		/// </summary>
		private static ArrayList LoadedLibraries = new ArrayList();
		private static object padlock = new object();

		internal static bool TryLoadLibrary(string path)
		{
			string name = Path.GetFileNameWithoutExtension(path);
			// The cache is keyed on the name without extension, so "a.dll" and "a" count as the
			// same library; a failed lookup is not cached and is retried on the next call.
			if (LoadedLibraries.Contains(name))
				return true;
			if (TryLocateLibrary(path))
			{
				LoadedLibraries.Add(name);
				return true;
			}
			return false;
		}

		internal static bool TryLocateLibrary(string path)
		{
			string archPath = GetArchLibraryFileName(path);
			// archPath is computed before this check, so ArchSuffix can still throw even when the
			// StandIn type makes the search unnecessary.
			if (StandIn != null)
			{
				GbInit.nativePath = StandIn.Assembly.Location;
				return true;
			}

			// Search order is the executing assembly's directory, then its CodeBase directory,
			// then the registry BinDir; null entries are skipped and the first file that exists
			// and loads wins.
			string[] paths = new string[] { GetAssemblyDirectory(), GetCodeBaseDirectory(), GetRegistryBinDirectory() };
			foreach (string p in paths)
			{
				if (p != null)
				{
					string filename = Path.Combine(p, archPath);
					if (IsValidLibrary(filename))
					{
						GbInit.nativePath = filename;
						return true;
					}
				}
			}
			// On failure nativePath is still set, to the bare file name with no directory.
			GbInit.nativePath = archPath;
			return false;
		}

		internal static string GetArchLibraryFileName(string path)
		{
			// The extension is always forced to .dll, unlike Value, which keeps the original:
			// "x.so" on a 64-bit process gives "x64.dll".
			return Path.ChangeExtension(Path.GetFileNameWithoutExtension(path) + ArchSuffix, ".dll");
		}

		internal static string GetAssemblyDirectory()
		{
			string codeBase = Assembly.GetExecutingAssembly().Location;
			// Location is empty for an assembly loaded from bytes; returning null makes
			// TryLocateLibrary skip this source.
			if (!string.IsNullOrEmpty(codeBase))
			{
				return Path.GetDirectoryName(codeBase);
			}
			return null;
		}

		internal static string GetCodeBaseDirectory()
		{
			try
			{
				// Any failure to parse CodeBase as a URI yields null rather than an exception.
				return Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
			}
			catch (Exception)
			{
				return null;
			}
		}

		internal static string GetRegistryBinDirectory()
		{
			// LocalMachine is consulted only when CurrentUser yields null.
			return GetBinDirFromRegistry(Registry.CurrentUser) ?? GetBinDirFromRegistry(Registry.LocalMachine);
		}

		internal static string GetBinDirFromRegistry(RegistryKey baseKey)
		{
			string bindir = null;
			try
			{
				using (RegistryKey syralorKey = baseKey.OpenSubKey("SOFTWARE\\Zennetia\\SyraLor"))
				{
					if (syralorKey != null)
					{
						bindir = (string) syralorKey.GetValue("BinDir");
						if (bindir != null)
						{
							// A relative BinDir is resolved against the process's current
							// directory.
							bindir = Path.GetFullPath(bindir);
						}
					}
				}
			}
			catch (SecurityException ex)
			{
				// Only SecurityException is logged and swallowed; bindir stays null so the next
				// source is tried.
				Log.LogException(ex, "Can't access registry while importing native library.");
			}
			return bindir;
		}

		internal static bool IsValidLibrary(String path)
		{
			// The module returned by LoadLibrary is never freed, so a library that passes this
			// check stays loaded in the process.
			return File.Exists(path) && LoadLibrary(path) != IntPtr.Zero;
		}

		[DllImport("kernel32.dll", EntryPoint = "LoadLibrary")]
		static extern IntPtr LoadLibrary(string lpFileName);

		/// <summary>
		/// Each call defines a fresh dynamic assembly under the same names, and padlock serialises
		/// these calls. CreateType must finish before any delegate is created, because
		/// CreateDelegate binds to the completed type rather than the builder. Fields bound to
		/// StandIn methods are assigned inside CreateNativeLibImports and never appear in pointers.
		/// </summary>
		public static void BindDelegateImports(Type type)
		{
			lock (padlock)
			{
				AssemblyName nameMyAssembly = new AssemblyName();
				nameMyAssembly.Name = "DynamicDllImportAssembly";
				AssemblyBuilder myAssemblyBuilder =
					AppDomain.CurrentDomain.DefineDynamicAssembly(nameMyAssembly, AssemblyBuilderAccess.Run);
				ModuleBuilder myModuleBuilder = myAssemblyBuilder.DefineDynamicModule("DynamicDllImportModule");

				TypeBuilder myTypeBuilder = (myModuleBuilder.DefineType("DynamicDllImportType", TypeAttributes.NotPublic));

				Hashtable pointers = new Hashtable();
				CreateNativeLibImports(myTypeBuilder, type, pointers);

				Type myType = myTypeBuilder.CreateType();

				foreach (DictionaryEntry global in pointers)
				{
					FieldInfo globalInfo = (FieldInfo)global.Key;
					String methodName = (String)global.Value;
					// The method is looked up by name on the completed type; its signature was
					// built from the field's delegate Invoke method, so the two match.
					globalInfo.SetValue(null, Delegate.CreateDelegate(globalInfo.FieldType, myType, methodName));
				}
			}
		}

		/// <summary>
		/// Loads all fields with the DelegateImportAttribute in the class.
		/// </summary>
		/// <param name="typeBuilder">Builder used to dynamicaly add the DLLImports</param>
		/// <param name="type">Type to look for native imports in.</param>
		/// <param name="loadedPointers">A table of the fields that have been loaded, mapped to the
		/// names of their generated methods.</param>
		private static void CreateNativeLibImports(TypeBuilder typeBuilder, Type type, Hashtable loadedPointers)
		{
			Type dllType = typeof(DllImportAttribute);
			ConstructorInfo dllCtor = dllType.GetConstructor(new Type[] { typeof(string) });
			// The order here must match dllValues below, because CustomAttributeBuilder pairs
			// named fields with their values by index.
			FieldInfo[] dllFieldInfos = new FieldInfo[]
			{
				dllType.GetField("EntryPoint"),
				dllType.GetField("ExactSpelling"),
				dllType.GetField("PreserveSig"),
				dllType.GetField("SetLastError"),
				dllType.GetField("CallingConvention"),
				dllType.GetField("CharSet"),
				dllType.GetField("BestFitMapping"),
				dllType.GetField("ThrowOnUnmappableChar"),
			};

			foreach (FieldInfo staticField in type.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static))
			{
				// A field Open declared in type A.B gets the method name "A_B_Open".
				String methodName = String.Format("{0}_{1}", staticField.DeclaringType.FullName.Replace(".", "_"), staticField.Name);
				object[] atts = staticField.GetCustomAttributes(typeof(DelegateImportAttribute), false);
				if (atts.Length == 0)
					continue;

				DelegateImportAttribute attr = (DelegateImportAttribute)atts[0];
				// A field that is marked with the attribute but whose type is not a delegate is
				// skipped silently.
				if (!typeof(Delegate).IsAssignableFrom(staticField.FieldType))
					continue;

				// The lookup uses EntryPoint when it is set and the field name otherwise; a match
				// is bound directly, and no P/Invoke method is emitted for it.
				MethodInfo standIn = StandIn == null ? null : StandIn.GetMethod(attr.EntryPoint ?? staticField.Name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
				if (standIn != null)
				{
					staticField.SetValue(null, Delegate.CreateDelegate(staticField.FieldType, standIn));
					continue;
				}

				// The library is located only when HardFailNativeLibLoad is set; a miss records a
				// DllNotFoundException in Settings.LoadError, but the import is still emitted.
				if (PlatformFlags.HardFailNativeLibLoad && !TryLoadLibrary(attr.Basename))
				{
					Settings.LoadError = new DllNotFoundException(String.Format("{0} dll was not found.", attr.Basename));
				}

				// Create a new builder that makes a PInvoke for the given delegate.
				MethodInfo methodInfo = staticField.FieldType.GetMethod("Invoke");
				// The delegate's Invoke parameters are copied so that the native method has
				// exactly the delegate's signature.
				ParameterInfo[] parameters = methodInfo.GetParameters();
				Type[] parameterTypes = new Type[parameters.Length];
				for (int i = 0; i < parameters.Length; i++)
				{
					parameterTypes[i] = parameters[i].ParameterType;
				}
				object[] dllValues = new object[]
				{
					attr.EntryPoint != null ? attr.EntryPoint : staticField.Name,
					attr.ExactSpelling,
					attr.PreserveSig,
					attr.SetLastError,
					attr.CallingConvention,
					attr.CharSet,
					attr.BestFitMapping,
					attr.ThrowOnUnmappableChar
				};
				// Apply the DllImportAttribute to the method.
				CustomAttributeBuilder attrBuilder = new CustomAttributeBuilder(dllCtor, new object[] { attr.Value }, dllFieldInfos, dllValues);
				// FamANDAssem (2) ORed with Family (4) gives access value 6, which is Public.
				MethodBuilder nativeFunction = typeBuilder.DefineMethod(methodName,
					MethodAttributes.Static | MethodAttributes.HideBySig | MethodAttributes.FamANDAssem | MethodAttributes.Family,
					methodInfo.ReturnType,
					parameterTypes);
				nativeFunction.SetCustomAttribute(attrBuilder);
				// The IL body is empty; the method's behaviour comes from the DllImportAttribute
				// set on the line above.
				nativeFunction.CreateMethodBody(new byte[] { }, 0);

				// Remember the field and the name of its generated method.
				loadedPointers.Add(staticField, methodName);
			}
		}
	}
}
