using System;
using Autodesk.AutoCAD.Runtime;
using System.Reflection;
using System.Resources;
using System.Globalization;

namespace Autodesk.RalteLix.PropertyManagement
{
    /// <summary>
    /// String resource manager class.
    /// </summary>
    internal static class StringResourceManager
    {
        /// <summary>
        /// Gets the String.
        /// </summary>
        /// <param name="name">The name of the string resource.</param>
        /// <returns>The string.</returns>
        public static string GetString(string name)
        {
            // For a non-null name the result is never null. A missing string, manifest or
            // satellite assembly yields the name itself.
            initializeResourceManager();

            string result = null;
            try
            {
                result = m_resourceManager.GetString(name, m_cultureInfo);
                if (result != null)
                    return result;
            }
            catch (MissingManifestResourceException)
            {
            }
            catch (MissingSatelliteAssemblyException)
            {
            }
            return name;
        }

        /// <summary>
        /// Gets the culture info.
        /// </summary>
        /// <value>The culture info.</value>
        public static CultureInfo CultureInfo
        {
            get
            {
                initializeResourceManager();

                return m_cultureInfo;
            }
        }

        /// <summary>
        /// Gets the resource manager.
        /// </summary>
        /// <value>The resource manager.</value>
        public static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                initializeResourceManager();

                return m_resourceManager;
            }
        }

        /// <summary>
        /// Initializes the _resource manager.
        /// </summary>
        private static void initializeResourceManager()
        {
            // m_cultureInfo marks initialisation, so both fields are set together once. The
            // culture comes from the product LCID rather than the thread's UI culture. Strings are
            // looked up under "Autodesk.RalteLix.PropertyManagement.Resources" in this assembly.
            if (m_cultureInfo == null)
            {
                m_cultureInfo =
                    new
                        CultureInfo(SystemObjects.DynamicLinker.ProductLcid,
                            true);

                // Get the current assembly.
                Assembly assem = Assembly.GetExecutingAssembly();

                // Create the manifest resource name for the satellite assembly
                // that contains the resources for the assembly being managed.
                string name =
                    String.Format("{0}.{1}",
                        ApplicationFullNamespace,
                        ResourceName);

                // Gets the resource manager...
                //
                m_resourceManager =
                    new ResourceManager(name, assem);
            }
        }

        private const string ApplicationFullNamespace = "Autodesk.RalteLix.PropertyManagement";
        private const string ResourceName = "Resources";
        /// <summary>
        /// private member culture info.
        /// </summary>
        private static CultureInfo m_cultureInfo = null;
        /// <summary>
        /// private member resource manager.
        /// </summary>
        private static ResourceManager m_resourceManager = null;
    }
}
