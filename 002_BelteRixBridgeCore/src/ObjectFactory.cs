/*
 * Finds and instantiates plug-in classes from assemblies on disk. Before loading anything it looks
 * for an assembly already in the current application domain with the same file name, and reuses it
 * if found. GetPlugInClasses loads a file and lists its concrete IPlugIn classes. Create takes a
 * "TypeName, AssemblyName" string, resolves the type through the loaded assemblies or a folder,
 * and calls its parameterless constructor. Calling GetPlugInClasses on a file first lets a later
 * Create find that assembly by name instead of loading it again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace BelteRix.Bridge.Core
{
    public sealed class ObjectFactory
    {
        /// <summary>
        /// All members are static, so no instance is ever needed.
        /// </summary>
        private ObjectFactory()
        {
        }

        public static List<Type> GetPlugInClasses(string file)
        {
            List<Type> classes = new List<Type>();

            string assemblyName = Path.GetFileName(file);

            // Matched on file name only, e.g. "Sales.PlugIn.dll", so a loaded assembly with that
            // name is used even if it came from another folder.
            Assembly assembly = FindLoadedAssembly(assemblyName);
            if (assembly == null)
            {
                assembly = Assembly.LoadFrom(file);
            }

            Type[] asmTypes = assembly.GetTypes();

            if (asmTypes != null)
            {
                // GetInterfaces also returns interfaces taken on through a base class, so
                // subclasses of a plug-in base class qualify.
                foreach (Type t in asmTypes
                    .Where(t =>
                        t.IsClass  //only want classes
                        && !t.IsAbstract  //that can be created
                        && t.GetInterfaces().Contains(typeof(IPlugIn))) //only if this class implements the specified interface)
                    )
                {
                    classes.Add(t);
                }
            }

            return classes;
        }

        public static object Create(string typeName)
        {
            return Create(typeName, string.Empty);
        }

        public static object Create(string typeName, string plugInFolder)
        {
            // An unknown name, or an assembly that fails to load, gives a null type and so a null
            // result rather than an exception.
            Type t = ResolveType(typeName, plugInFolder);

            if (t == null)
            {
                return null;
            }

            // Only a public parameterless constructor is found; a type without one raises
            // ArgumentException.
            ConstructorInfo constructor = t.GetConstructor(Type.EmptyTypes);

            if (constructor != null)
            {
                object o = constructor.Invoke(null);
                if (o == null)
                {
                    throw new ArgumentException("Can't instantiate type " + typeName);
                }
                else
                {
                    return o;
                }
            }
            else
            {
                throw new ArgumentException("Can't instantiate type " + typeName);
            }
        }

        /// <summary>
        /// Expects a comma between type name and assembly name. For example, "Ns.Sales,
        /// Sales.PlugIn" gives type "Ns.Sales" and assembly "Sales.PlugIn", which is looked up
        /// first as the loaded module "Sales.PlugIn.dll". GetType is case-sensitive here and
        /// returns null instead of throwing.
        /// </summary>
        private static Type ResolveType(string typeString, string plugInFolder)
        {
            int commaIndex = typeString.IndexOf(",");
            string typeName = typeString.Substring(0, commaIndex).Trim();
            string assemblyName = typeString.Substring(commaIndex + 1).Trim();
            Assembly asm = FindLoadedAssembly(assemblyName + ".dll");

            if (asm != null)
            {
                return asm.GetType(typeName, false, false);
            }

            // With a folder, the path is built by hand with a backslash, so "C:\Bridge\SVC"
            // becomes "C:\Bridge\SVC\Sales.PlugIn.dll". With no folder, the simple name goes to
            // normal assembly probing.
            if (plugInFolder.Length > 0)
            {
                if (!plugInFolder.EndsWith(@"\"))
                {
                    assemblyName = plugInFolder + @"\" + assemblyName + ".dll";
                }
                else
                {
                    assemblyName = plugInFolder + assemblyName + ".dll";
                }

                try
                {
                    asm = Assembly.LoadFrom(assemblyName);
                }
                catch
                {
                    return null;
                }
            }
            else
            {
                try
                {
                    asm = Assembly.Load(assemblyName);
                }
                catch
                {
                    return null;
                }
            }

            return asm.GetType(typeName, false, false);
        }

        /// <summary>
        /// Returns the first assembly whose manifest module file name equals plugInName ignoring
        /// case, or null if none does.
        /// </summary>
        private static Assembly FindLoadedAssembly(string plugInName)
        {
            Assembly[] asm = AppDomain.CurrentDomain.GetAssemblies();
            Assembly rtn = null;

            foreach (Assembly assembly in asm)
            {
                if (String.Equals(assembly.ManifestModule.Name, plugInName, StringComparison.OrdinalIgnoreCase))
                {
                    rtn = assembly;
                    break;
                }
            }

            return rtn;
        }
    }
}
