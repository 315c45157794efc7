/*
 * Implements ISoundPlayer by loading a Linux sound player from a DLL at runtime and forwarding
 * each call to it through reflection; the type and its members are looked up once, and each proxy
 * wraps its own instance.
 */
using System;
using System.Reflection;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Navigation;


namespace Support
{
    // Avoids compiling multiple versions of syralor for the different platforms.
    class SoundPlayerProxy : ISoundPlayer
    {
        /// <summary>
        /// Loaded during static initialization, so a missing DLL fails on first use of this class.
        /// </summary>
        static Assembly assembly = Assembly.LoadFrom("syralor.linux.net.dll");
        static readonly Type type = assembly.GetType("Zennetia.SyraLor.Linux.SoundPlayer");
        static readonly ConstructorInfo constructor = type.GetConstructor(new Type[] { });
        static readonly PropertyInfo volumeProperty = type.GetProperty("Volume");
        static readonly MethodInfo playMethod = type.GetMethod("PlaySync");
        object instance;

        public SoundPlayerProxy()
        {
            instance = constructor.Invoke(new object[] { });
        }

        public ushort Volume
        {
            set { volumeProperty.SetValue(instance, value, null); }
            get { return (ushort)volumeProperty.GetValue(instance, null); }
        }

        public void PlaySync(string filename)
        {
            playMethod.Invoke(instance, new object[] { filename });
        }
    }
}
