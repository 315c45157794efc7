/*
 * Builds a map from assembly full name to loaded assembly. LoadAssemblyMap loads every file beside
 * the calling assembly that the runtime accepts, then adds the calling and executing assemblies.
 * ExpandTypeAssemblies walks a type's public surface recursively. It adds the assembly of each
 * field, parameter, return, property, event, interface and attribute type it meets, and a shared
 * set of reached type names ends the recursion.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Transactional;
using System.IO;

namespace Support
{
	internal class AssemblyGraphScanner
	{
        public static Dictionary<string, Assembly> LoadAssemblyMap()
        {
            Assembly mainAssembly = Assembly.GetCallingAssembly();
            Assembly syralorAssembly = Assembly.GetExecutingAssembly();

            Dictionary<string, Assembly> assemblies = new Dictionary<string, Assembly>();

            // Every file in the calling assembly's directory is tried, not only .dll or .exe
            // files; files that are not assemblies are dropped by the BadImageFormatException
            // handlers below.
            var allAssemblyFiles = System.IO.Directory.GetFiles(System.IO.Path.GetDirectoryName(new Uri(mainAssembly.GetName().CodeBase).LocalPath));

            foreach (string currentFile in allAssemblyFiles)
            {
                Assembly ass = null;
                try
                {
                    // Loads by simple name first. An IOException leaves ass null, so the file is
                    // retried by path with LoadFrom, while a BadImageFormatException skips the
                    // file at once.
                    ass = Assembly.Load(System.IO.Path.GetFileNameWithoutExtension(currentFile));
                }
                catch (IOException)
                {
                }
                catch (BadImageFormatException)
                {
                    continue;
                }
                if (ass == null)
                {
                    try
                    {
                        ass = Assembly.LoadFrom(currentFile);
                        if (ass == null)
                        {
                            continue;
                        }
                    }
                    catch (BadImageFormatException)
                    {
                        continue;
                    }
                    catch (IOException)
                    {
                        continue;
                    }
                }
                // Keyed by full name, so the same assembly reached twice keeps a single entry.
                assemblies[ass.FullName] = ass;
            }

            // Added last so these two are present even if the directory scan did not load them.
            assemblies[mainAssembly.FullName] = mainAssembly;
            assemblies[syralorAssembly.FullName] = syralorAssembly;

            return assemblies;
        }

		private static void ExpandTypeAssemblies(Dictionary<string, Assembly> assemblies, Type t, Dictionary<string, bool> reachedTypes)
		{
			try
			{
				// Walking stops for types already reached, types whose assembly name starts with
				// System, and open generic definitions. The caller has already recorded the type's
				// assembly, so a field of type System.String still adds its assembly to the map
				// without being walked.
				if (reachedTypes.ContainsKey(t.FullName) ||
					t.Assembly.FullName.StartsWith("System") ||
					t.IsGenericTypeDefinition)
				{
					return;
				}
			}
			catch (NullReferenceException)
			{
				// Null means "built in".
				return;
			}

			// Marked before the members are walked, so self-referencing or mutually referencing
			// types do not recurse forever.
			reachedTypes[t.FullName] = true;

			try
			{
				FieldInfo[] fields = t.GetFields();
				MethodInfo[] methods = t.GetMethods();
				PropertyInfo[] props = t.GetProperties();
				EventInfo[] events = t.GetEvents();
				ConstructorInfo[] constructors = t.GetConstructors();
				Type[] interfaces = t.GetInterfaces();
				Object[] attributes = t.GetCustomAttributes(true);

				// here, since this is pregenerate time, go crazy and expand every possible class
				foreach (FieldInfo f in fields)
				{
					assemblies[f.FieldType.Assembly.FullName] = f.FieldType.Assembly;
					ExpandTypeAssemblies(assemblies, f.FieldType, reachedTypes);
				}
				foreach (MethodInfo m in methods)
				{
					// Methods with open generic parameters are skipped because their parameter
					// types are not concrete.
					if (m.ContainsGenericParameters)
					{
						continue;
					}
					ParameterInfo[] parameters = m.GetParameters();
					foreach (ParameterInfo p in parameters)
					{
						assemblies[p.ParameterType.Assembly.FullName] = p.ParameterType.Assembly;
						ExpandTypeAssemblies(assemblies, p.ParameterType, reachedTypes);
					}
					assemblies[m.ReturnType.Assembly.FullName] = m.ReturnType.Assembly;
					ExpandTypeAssemblies(assemblies, m.ReturnType, reachedTypes);
				}
				foreach (PropertyInfo p in props)
				{
					assemblies[p.PropertyType.Assembly.FullName] = p.PropertyType.Assembly;
					ExpandTypeAssemblies(assemblies, p.PropertyType, reachedTypes);
				}
				foreach (EventInfo e in events)
				{
					assemblies[e.EventHandlerType.Assembly.FullName] = e.EventHandlerType.Assembly;
					ExpandTypeAssemblies(assemblies, e.EventHandlerType, reachedTypes);
				}
				foreach (ConstructorInfo c in constructors)
				{
					ParameterInfo[] parameters = c.GetParameters();
					foreach (ParameterInfo p in parameters)
					{
						assemblies[p.ParameterType.Assembly.FullName] = p.ParameterType.Assembly;
						ExpandTypeAssemblies(assemblies, p.ParameterType, reachedTypes);
					}
				}
				foreach (Type i in interfaces)
				{
					assemblies[i.Assembly.FullName] = i.Assembly;
					ExpandTypeAssemblies(assemblies, i, reachedTypes);
				}
				// Attribute instances are inspected by their runtime type, so attribute classes
				// and their members are walked too.
				foreach (Object a in attributes)
				{
					assemblies[a.GetType().Assembly.FullName] = a.GetType().Assembly;
					ExpandTypeAssemblies(assemblies, a.GetType(), reachedTypes);
				}
			}
			catch (System.NotSupportedException)
			{
				// This type cannot be reflected upon.
			}
			catch (System.InvalidProgramException)
			{
			    // MONO will throw this exception if the IL is invalid.
			}
		}
	}
}
