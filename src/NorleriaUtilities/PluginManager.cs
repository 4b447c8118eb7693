using System;
using System.Collections.Generic;
using System.Reflection;

namespace NorleriaUtilities
{
    /// <summary>
    /// Keeps one instance of each plug-in type, found by full name among the assemblies loaded in
    /// the AppDomain.
    /// </summary>
    public class PluginManager
    {
        private static Dictionary<string, object> m_Plugins = new Dictionary<string, object>();

        /// <summary>
        /// The instance kept for the type named FullName, created with its parameterless
        /// constructor the first time. Null when there is no such type or it cannot be created.
        /// </summary>
        public static object FindByObjectName(string FullName)
        {
            object Plugin = null;

            try
            {
                if (!m_Plugins.TryGetValue(FullName, out Plugin))
                {
                    foreach (Assembly LoadedAssembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        Type PluginType = LoadedAssembly.GetType(FullName, false);

                        if (PluginType != null)
                        {
                            Plugin = Activator.CreateInstance(PluginType);
                            m_Plugins[FullName] = Plugin;
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                Logging.LogException();
            }

            return Plugin;
        }
    }
}
