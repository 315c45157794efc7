/*
 * Brings up the native interop layer and checks that it matches this assembly. Initialize first
 * calls InteropInit, logging and rethrowing any failure. CheckVersion then compares the assembly
 * version, packed into a uint, with the value the native side reports. On Unix it also checks
 * in-memory C# compilation and reads native memory through fixed struct layouts, checking expected
 * constants. After that, Initialize registers the marshalling and postcode callbacks and adds this
 * assembly's folder to the native DLL search path.
 */
using System;
using System.Reflection;
using System.IO;

using Support;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// Abstract, with a protected constructor and only static members, so it is used through its
    /// static methods.
    /// </summary>
    [Unobfuscated]
    unsafe internal abstract class GbInit
    {
        /// <summary>
        /// Read here only to build the version-mismatch exception.
        /// </summary>
        static internal string nativePath;

        
        #region Version checking

        /// <summary>
        /// Inner struct has three ints, so the whole layout spans four ints from Magic.
        /// </summary>
        private struct PackedLayoutProbe
        {
            public int Magic;

            public PackedInner Inner;
            public struct PackedInner
            {
                public int Tag;
                public int Size;
                public int Reserved;
            }
        }

        /// <summary>
        /// Same leading fields as the packed probe but without Reserved in the inner struct.
        /// </summary>
        private struct NaturalLayoutProbe
        {
            public int Magic;

            public NaturalInner Inner;
            public struct NaturalInner
            {
                public int Tag;
                public int Size;
            }
        }

        static GbInit()
        {
        }

        protected GbInit()
        {
        }

        /// <summary>
        /// A version mismatch does not throw here: it is stored in Settings.LoadError and the Unix
        /// checks still run afterwards.
        /// </summary>
        public static void CheckVersion()
        {
            string managed_dll_name = GetManagedName();

            uint managed = GetManagedVersion();
            // The value from GetLastStatus is what gets compared as the native version.
            uint unmanaged = NativeBindings.GetLastStatus();

            if (managed != unmanaged)
            {
                Settings.LoadError = new VersionMismatchException(managed_dll_name, nativePath, managed, unmanaged);
            }

            if (PlatformFlags.IsUnix)
            {
                PerformUnixSanityCheck();
            }
        }

        private static void PerformUnixSanityCheck()
        {
            TryDynamicCodeGeneration();

            CheckStructUnpacking();
        }

        private static void CheckStructUnpacking()
        {
            NaturalLayoutProbe* natural = (NaturalLayoutProbe*)(void*)NativeBindings.CreateHandle();

            // A second native handle, read through the packed layout; each field must equal its
            // expected constant or an InteropException is thrown.
            PackedLayoutProbe* packed = (PackedLayoutProbe*)(void*)NativeBindings.CreateHandle();

            string packed_fail_msg = "Struct unpacking is broken on your platform.";
            if (packed->Magic != 75025)
            {
                throw new InteropException(packed_fail_msg);
            }

            if (packed->Inner.Tag != 121393)
            {
                throw new InteropException(packed_fail_msg);
            }

            if (packed->Inner.Size != 196418)
            {
                throw new InteropException(packed_fail_msg);
            }
        }

        private static void TryDynamicCodeGeneration()
        {
            try
            {
                // Compiles a trivial class in memory; any exception from the provider becomes a
                // ConfigurationException carrying the original message.
                using (Microsoft.CSharp.CSharpCodeProvider my_provider = new Microsoft.CSharp.CSharpCodeProvider())
                {
                    my_provider.CompileAssemblyFromSource(new System.CodeDom.Compiler.CompilerParameters() { GenerateInMemory=true }, "class FooBar {}");
                }
            }
            catch (Exception ex)
            {
                throw new ConfigurationException(
                        string.Format("While performing sanity check on Unix, a call to a CSharpCodeProvider instance failed:\r\n\t\t\t\t\t\t\t\t\t\"{0}\". \r\n\t\t\t\t\t\t\t\t\tPlease make sure that a CSharp compiler is installed on your platform.",
                            ex.Message));
            }
        }
        private static string GetManagedName()
        {
            // Only the simple name plus ".dll", used in the mismatch message.
            string managedName = Assembly.GetExecutingAssembly().GetName().Name;
            managedName += ".dll";
            return managedName;
        }

        internal static uint GetManagedVersion()
        {
            uint managed;

            Version v = Assembly.GetExecutingAssembly().GetName().Version;
            managed = (uint)(v.Major << 24) + (uint)(v.Minor << 16) + (uint)(v.Build << 8) + (uint)v.Revision;

            return managed;
        }
        #endregion

        [Unobfuscated]
        public static void Initialize()
        {
            // If InteropInit fails, it is logged and rethrown with its stack intact, and none of
            // the later steps run.
            try
            {
                NativeBindings.InteropInit();
            }
            catch (Exception ex)
            {
                Zennetia.SyraLor.Diagnostics.Log.LogException(ex, "A fatal exception occurred during SyraLor initialization.");
                throw;
            }

            // Runs only after InteropInit, since it queries the native side.
            CheckVersion();
            GBMarshalHelper.InitFailHandler();
            GBMarshalHelper.InitStackExtractor();
            PostcodeLookup.RegisterCallback();
            
            //
            // Set-up native code load directory: the directory this assembly was loaded from
            // is added as a place to look for native DLL's.
            //
            var codeBase = typeof(Zennetia.SyraLor.Settings).Assembly.CodeBase;
            // With an empty CodeBase, no search path is added.
            if (!string.IsNullOrEmpty(codeBase))
            {
                // Turns the file URI into a local path, then takes its folder.
                var dll = new Uri(codeBase).LocalPath;
                var dir = Path.GetDirectoryName(dll);
                NativeBindings.AppendPath(dir);
            }
        }
    }
}
