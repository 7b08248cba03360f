/*
 * Builds the list of plug-in objects for one service by scanning the service's folder for plug-in
 * DLLs and instantiating the concrete IPlugIn classes in them. Initialise must run before PlugIns
 * or the lookups, since the list is only created there, and each call replaces it. In manager mode
 * each DLL is read into memory and loaded from its bytes; otherwise ObjectFactory loads the file
 * and creates each type by name. Each created plug-in is stamped with its namespace, class name
 * and file name before being added.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace BelteRix.Bridge.Core
{
    public class PlugInManager
    {
        private List<IPlugIn> _plugIns;

        public void Initialise(string serviceCode, bool loadForManager)
        {
            // ---- Load PlugIns ----
            _plugIns = new List<IPlugIn>();

            string applicationFolder = AppContext.BaseDirectory;

            // re-calculate the root folder path if this bridge is a Manager bridge
            int idx = applicationFolder.LastIndexOf("Manager");
            // The path is cut at the last "Manager": "C:\Bridge\Manager\" becomes "C:\Bridge\",
            // and after trimming and appending it becomes "C:\Bridge\SVC". A path without
            // "Manager", such as "C:\Bridge\App\", gives "C:\Bridge\App\SVC".
            if (idx > 0)
            {
                applicationFolder = applicationFolder.Substring(0, idx);
                applicationFolder = applicationFolder.TrimEnd(' ');
            }
            applicationFolder = applicationFolder.TrimEnd('\\');
            applicationFolder = applicationFolder + @"\" + serviceCode;

            // Only DLLs with "PlugIn" in their name are tried, so symbols or other files beside
            // a plug-in are not loaded as assemblies.
            string filter = @"*PlugIn*.dll";

            DirectoryInfo objDir = new DirectoryInfo(applicationFolder);

            foreach (FileInfo f in objDir.GetFiles(filter)) // This is an array of dll filenames in the folder specified
            {                 
                if (loadForManager) 
                {
                    // This is the dll
                    byte[] dllBytes = File.ReadAllBytes(f.FullName);

                    // Loading from bytes goes straight to Assembly.Load, without the
                    // already-loaded check that ObjectFactory makes.
                    Assembly assembly = Assembly.Load(dllBytes);

                    Type[] asmTypes = assembly.GetTypes();

                    if (asmTypes != null)
                    {
                        foreach (Type t in asmTypes.Where(t => t.IsClass && !t.IsAbstract && t.GetInterfaces().Contains(typeof(IPlugIn))))
                        {
                            //--- Load the plugin
                            ConstructorInfo constructor = t.GetConstructor(Type.EmptyTypes);

                            if (constructor != null)
                            {
                                IPlugIn p = (IPlugIn)constructor.Invoke(null);

                                if (p != null)
                                {
                                    // In both branches AssemblyName receives the type's namespace,
                                    // not the assembly's name.
                                    p.AssemblyName = t.UnderlyingSystemType.Namespace;
                                    p.ClassName = t.UnderlyingSystemType.Name;
                                    p.FileName = f.Name;

                                    _plugIns.Add(p);
                                }
                            }
                        }
                    }
                }
                else
                {
                    //---- Load the job plugins

                    // Returns a list of classes in the plugin dll
                    List<Type> classes = ObjectFactory.GetPlugInClasses(f.FullName);

                    foreach (Type plugInType in classes)
                    {
                        // The string built is "FullName,ModuleName" with the extension cut off,
                        // e.g. "Ns.Sales,Sales.PlugIn" from module "Sales.PlugIn.dll". This lets
                        // ResolveType find the assembly GetPlugInClasses just loaded; a null
                        // result skips the type.
                        IPlugIn plugIn = (IPlugIn)ObjectFactory.Create(plugInType.FullName + "," + plugInType.Module.ToString().Substring(0, plugInType.Module.ToString().LastIndexOf(".")), objDir.FullName);

                        if (plugIn != null)
                        {
                            plugIn.AssemblyName = plugInType.UnderlyingSystemType.Namespace;
                            plugIn.ClassName = plugInType.UnderlyingSystemType.Name;
                            plugIn.FileName = f.Name;

                            _plugIns.Add(plugIn);
                        }
                    }
                }
            }
        }

        public List<IPlugIn> PlugIns
        {
            get { return _plugIns; }
        }

        /// <summary>
        /// Returns the first plug-in whose JobCode equals jobCode by ordinal, case-sensitive
        /// comparison, or null if none does.
        /// </summary>
        public IPlugIn PlugInByJobCode(string jobCode)
        {
            foreach (IPlugIn p in _plugIns)
            {
                if (p.JobCode == jobCode)
                {
                    return p;
                }
            }

            return null;
        }

        /// <summary>
        /// Same first-match rule as PlugInByJobCode, applied to Name.
        /// </summary>
        public IPlugIn PlugInByName(string name)
        {
            foreach (IPlugIn p in _plugIns)
            {
                if (p.Name == name)
                {
                    return p;
                }
            }

            return null;
        }
    }
}
