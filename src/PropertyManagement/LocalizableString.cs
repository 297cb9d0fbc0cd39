/*
 * Provides display text that is either a literal string or a string loaded on first read from a
 * string table in a native resource DLL. The DLL name may be a composite format such as "name{1}",
 * which is filled with the host's language abbreviation and major version before loading. A
 * literal set through LocalText cancels any pending load, and setting a resource name arms it
 * again. The first read of LocalText, which Equals and GetHashCode also perform, runs the load at
 * most once per arming. Resolved DLL names and placeholder counts are cached in CacheManager.
 */
using System;
using System.Text;
using System.Resources;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Xml.Schema;

namespace Autodesk.RalteLix.PropertyManagement
{
    /// <summary>
    /// Holds either literal text or a resource DLL name with a string id, and turns the second into
    /// text the first time LocalText is read.
    /// </summary>
    public class LocalizableString
    {
        /// <summary>
        /// Setting this replaces resource-backed text with a literal and disarms loading, so a
        /// later read cannot overwrite the literal with the resource string. Reading it loads the
        /// resource first if loading is armed.
        /// </summary>
        public string LocalText
        {
            set
            {
                m_localName = value;

                // Clearing the DLL name and id keeps the setters of ResourceDllName and ResourceId
                // from being the only way back to resource mode.
                m_resourceDllName = string.Empty;
                m_resourceId = 0;
                m_loadResource = false;
            }

            get
            {
                loadResourceString();

                return m_localName;
            }
        }
        private string m_localName = string.Empty;

        /// <summary>
        /// Setting a non-empty name arms loading again. Setting null or empty does not disarm a
        /// load that is already armed.
        /// </summary>
        public string ResourceDllName
        {
            get
            {
                return m_resourceDllName;
            }
            set
            {
                m_resourceDllName = value;

                if (m_resourceDllName != null && m_resourceDllName.Length > 0)
                    m_loadResource = true;
            }
        }
        private string m_resourceDllName = string.Empty;

        /// <summary>
        /// Arms loading only if a DLL name is already set, so setting the id before or after the
        /// name both end up armed once both are set.
        /// </summary>
        public uint ResourceId
        {
            get
            {
                return m_resourceId;
            }
            set
            {
                m_resourceId = value;

                if (m_resourceDllName != null && m_resourceDllName.Length > 0)
                    m_loadResource = true;
            }
        }
        private uint m_resourceId;
        private bool m_loadResource;

        public LocalizableString()
        {
        }

        public LocalizableString(string strText)
        {
            m_localName = strText;
        }

        /// <summary>
        /// Arms loading without checking the name, so an empty name is only rejected later, when
        /// the load fails and LocalText stays empty.
        /// </summary>
        public LocalizableString(string resourceDllName, uint resourceId)
        {
            m_resourceDllName   = resourceDllName;
            m_resourceId        = resourceId;
            m_loadResource      = true;
        }

        public enum CommonResourceDll
        {
            AutoCAD
        }

        /// <summary>
        /// Maps a known resource DLL to a composite name whose {1} placeholder buildResourceDllName
        /// fills in. Any other enum value throws ArgumentException.
        /// </summary>
        public LocalizableString(CommonResourceDll resourceDll, uint resourceId)
        {
            switch (resourceDll)
            {
                case CommonResourceDll.AutoCAD:     m_resourceDllName = "ax{1}res"; break;
                default:                            throw new ArgumentException("resourceDll");
            }

            m_resourceId    = resourceId;
            m_loadResource  = true;
        }

        [DllImport("kernel32")]
        private static extern IntPtr GetModuleHandle(string moduleName);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern uint GetModuleFileName
        (
            [In] IntPtr hModule,
            [Out] StringBuilder lpFilename,
            [In, MarshalAs(UnmanagedType.U4)] int nSize
        );

        [DllImport("user32.dll")]
        private static extern int LoadString(IntPtr hInstance, uint uID, StringBuilder lpBuffer, int nBufferMax);

        /// <summary>
        /// Flag for LoadLibraryEx that maps the file only for reading its resources, without
        /// running its code.
        /// </summary>
        const uint LOAD_LIBRARY_AS_DATAFILE = 2;

        [DllImport("kernel32.dll")]
        private static extern IntPtr LoadLibraryEx(string lpFileName, IntPtr hFile, uint dwFlags);

        const uint DONT_RESOLVE_DLL_REFERENCES = 0x00000001;
        const uint LOAD_WITH_ALTERED_SEARCH_PATH = 0x00000008;
        const uint LOAD_IGNORE_CODE_AUTHZ_LEVEL = 0x00000010;

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool FreeLibrary(IntPtr hModule);

        /// <summary>
        /// Forwards with the prefix flag set, so the result starts with "*".
        /// </summary>
        internal static string localizeName(string text)
        { return PropertyUtilities.localizeName(text, true); }

        internal static string localizeDescription(string text, Type type, bool isBoolean)
        { return PropertyUtilities.localizeDescription(text, type, isBoolean, true); }

        /// <summary>
        /// Compares this LocalText with a string, with another LocalizableString's LocalText, or
        /// with any other object's ToString(). A null argument gives false. Both sides may trigger
        /// a resource load.
        /// </summary>
        public override bool Equals(object other)
        {
            string otherStr = null;

            if (other is string)
            {
                otherStr = other as string;
            }
            else if (other is LocalizableString)
            {
                LocalizableString localStrOther = other as LocalizableString;
                otherStr = localStrOther.LocalText;
            }
            else if (other != null)
            {
                otherStr = other.ToString();
            }

            if (otherStr == null)
                return false;

            return otherStr == LocalText;
        }

        /// <summary>
        /// Hashes LocalText, so a LocalizableString and a plain string with the same text give the
        /// same hash, matching Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return LocalText.GetHashCode();
        }

        /// <summary>
        /// Runs at most once per arming because the flag is cleared before any work. A failed or
        /// missing load is therefore not retried, and m_localName keeps its earlier text, which is
        /// empty if it was null. Any exception is swallowed for the same reason.
        /// </summary>
        protected void loadResourceString()
        {
            if (!m_loadResource)
                return;

            // Let's make sure we don't continually attempt to load the resource...
            m_loadResource = false;

            if (m_localName == null)
                m_localName = string.Empty;

            try
            {
                // Translate the supplied name to its associated resource dll file
                string absolutePathToLoad = buildResourceDllName(m_resourceDllName);

                bool alreadyLoaded = true;

                // Check whether the supplied resource dll is already
                //  loaded...
                IntPtr hResourceDll = GetModuleHandle(absolutePathToLoad);
                // A zero handle means the process has not loaded the DLL. alreadyLoaded then
                // tracks ownership, so only a library loaded here is freed, and a module the
                // process already holds stays loaded.
                if (hResourceDll == IntPtr.Zero)
                {
                    // Since it's not, let's load it...
                    alreadyLoaded = false;

                    hResourceDll = LoadLibraryEx(absolutePathToLoad,
                          IntPtr.Zero,
                            LOAD_LIBRARY_AS_DATAFILE);

                    if (hResourceDll == IntPtr.Zero)
                    {
                        return;
                    }
                }

                StringBuilder resourceString = new StringBuilder(255);

                int stringLength = LoadString(
                    hResourceDll,
                    m_resourceId,
                    resourceString,
                    resourceString.Capacity + 1);

                // LoadString returns 0 when the id has no string, so the earlier text is kept.
                if (stringLength == 0)
                {
                    if (!alreadyLoaded)
                        FreeLibrary(hResourceDll);

                    return;
                }

                if (!alreadyLoaded)
                    FreeLibrary(hResourceDll);

                m_localName = resourceString.ToString();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the cached path for this name if present. Otherwise a composite name is
        /// formatted with {0}=language abbreviation, {1}=major version, and {2} and {3} empty, then
        /// ".dll" is appended and the result cached. For example, "ax{1}res" with major version 24
        /// gives "ax24res.dll". A non-composite name is returned unchanged, without ".dll", and is
        /// not cached.
        /// </summary>
        private string buildResourceDllName(string strRoot)
        {
            string strPath;
            if (CacheManager.findDllName(strRoot, out strPath))
                return strPath;

            if (isComposite(m_resourceDllName))
            {
                string langAbbrev = PropertyUtilities.getLangAbbrev();
                string strBuild = string.Empty;

                string resourceDllName =
                    string.Format(m_resourceDllName,
                        langAbbrev,
                        ProductInformation.ApplicationMajorVersion,
                        "",
                        strBuild);

                strPath = resourceDllName + ".dll";

                CacheManager.insertDllName(strRoot, strPath);

                return strPath;
            }
            else
            {
                return strRoot;
            }
        }

        /// <summary>
        /// Returns true only when the text has at least one {n} placeholder and every n is 0 to 3,
        /// the indices buildResourceDllName supplies. "a{1}" gives true, while "a{4}" and "abc"
        /// give false.
        /// </summary>
        protected static bool isComposite(string text)
        {
            try
            {
                Regex compositeRegEx = new Regex(@"\{[0-9]+\}");
                MatchCollection compositeRegExMatches = compositeRegEx.Matches(text);

                const int FMT_COUNT_MAX = 4;

                string compositeRegExMatchValue = string.Empty;
                int compositeRegExMatchValueNum = 0;

                int compositeRegExMatchCount = compositeRegExMatches.Count;

                if (compositeRegExMatchCount == 0)
                    return false;

                for (int index = 0; index < compositeRegExMatchCount; index++)
                {
                    compositeRegExMatchValue = compositeRegExMatches[index].Value;
                    compositeRegExMatchValue =
                        compositeRegExMatchValue.TrimStart(new char[] { '{' });
                    compositeRegExMatchValue =
                        compositeRegExMatchValue.TrimEnd(new char[] { '}' });

                    compositeRegExMatchValueNum =
                        Convert.ToInt32(compositeRegExMatchValue);

                    if (compositeRegExMatchValueNum < 0 ||
                        compositeRegExMatchValueNum > FMT_COUNT_MAX - 1)
                        return false;
                }

                return true;
            }
            catch (ArgumentException)
            {
            }

            return false;
        }

        /// <summary>
        /// Counts distinct placeholder texts and caches the count by input text. "{0}-{1}-{0}"
        /// gives 2. Because placeholders are compared as text, "{0}" and "{00}" count separately.
        /// Text with no placeholders gives 0.
        /// </summary>
        public static int getCompositeItemCount(string text)
        {
            int itemCount;

            if (CacheManager.findPropString(text, out itemCount))
                return itemCount;

            System.Collections.ArrayList compositeRegExMatchValueMatches =
                new System.Collections.ArrayList();

            try
            {
                Regex compositeRegEx = new Regex(@"\{[0-9]+\}");
                MatchCollection compositeRegExMatches = compositeRegEx.Matches(text);

                string compositeRegExMatchValue = string.Empty;
                int compositeRegExMatchCount = compositeRegExMatches.Count;

                for (int index = 0; index < compositeRegExMatchCount; index++)
                {
                    compositeRegExMatchValue = compositeRegExMatches[index].Value;

                    if (!compositeRegExMatchValueMatches.Contains(compositeRegExMatchValue))
                        compositeRegExMatchValueMatches.Add(compositeRegExMatchValue);
                }
            }
            catch (ArgumentException)
            {
            }

            itemCount = compositeRegExMatchValueMatches.Count;
            CacheManager.insertPropString(text, itemCount);

            return itemCount;
        }
    }
}
