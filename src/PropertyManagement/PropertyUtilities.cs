/*
 * Static helpers for the property layer. They classify values, resolve ObjectId and PMObjectId
 * values, and wrap transactions with null checks. They load class and enumeration descriptors
 * through CacheManager and turn identifier names into display names and descriptions. They find
 * the storage folder and language from the install folder and the registry, and compute compare
 * states and tolerant value equality used to show how two objects' properties relate. The storage
 * path, content path, locale, language abbreviation and environment check are each computed once
 * per process. Each sets its "initialized" flag before doing the work, so a failure leaves the
 * default value in place for every later call.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Xml.Schema;
using System.IO;
using Microsoft.Win32;
using System.Reflection;
using System.Collections;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Text;
using System.Globalization;

namespace Autodesk.RalteLix.PropertyManagement
{
    /// <summary>
    /// Only static members are used from outside, since the private constructor blocks
    /// instantiation.
    /// </summary>
    public class PropertyUtilities
    {
        enum EnvironmentState
        {
            NeverChecked,
            Valid,
            MissingFiles
        }

        private PropertyUtilities()
        {
        }

        public static bool isSystemType(Type type)
        {
            return type.Namespace.StartsWith("System");
        }

        /// <summary>
        /// A value is complex if it implements ICollection, such as an array or a List, or if it is
        /// not an enum and its type is outside the System namespaces. So int and string give false,
        /// a List&lt;int&gt; gives true, and null gives false.
        /// </summary>
        public static bool isValueComplex(object value)
        {
            if (value != null)
            {
                // Let's see if the value implements the
                //  ICollection interface.  If if does, we
                //  know it is a complex object...
                Type type = value.GetType();
                if (type.GetInterface("ICollection") != null)
                    return true;

                // Otherwise, let's see if the type is an
                //  enum or if it is part of the system
                //  namespace.  If it is then we know it
                //  not a complex object...
                if (!type.IsEnum && !isSystemType(type))
                    return true;
            }

            return false;
        }

        public static bool isObjectId(object obj)
        {
            if (obj != null && obj is ObjectId)
                return true;

            return false;
        }

        public static bool isAecObjectId(object obj)
        {
            if (obj != null && obj is PMObjectId)
                return true;

            return false;
        }

        /// <summary>
        /// Unwraps either a raw ObjectId or a PMObjectId. Anything else, including null, gives
        /// ObjectId.Null.
        /// </summary>
        public static ObjectId getObjectId(object obj)
        {
            if (isObjectId(obj))
            {
                return (ObjectId)obj;
            }
            else if (isAecObjectId(obj))
            {
                PMObjectId aecObjectId = obj as PMObjectId;
                return aecObjectId.Id;
            }

            return ObjectId.Null;
        }

        /// <summary>
        /// Finds the managed type behind an object id by creating a throwaway instance of its
        /// runtime class, reading its type and disposing it. Returns null for null, for non-id
        /// values and for null ids.
        /// </summary>
        public static Type getType(object obj)
        {
            if (obj == null)
                return null;

            ObjectId objId = getObjectId(obj);
            Type type = null;

            if (!objId.IsNull)
            {
                RXClass cls = objId.ObjectClass;
                using (RXObject acadObject = cls.Create())
                {
                    type = acadObject.GetType();
                }
            }

            return type;
        }

        internal static string localizeName(string name)
        { return localizeName(name, false); }

        /// <summary>
        /// Looks in the cache first, then reads the descriptor and caches it. If the descriptor
        /// file is missing, it records the type in the cache under CacheType.Class and returns
        /// null. Any other exception propagates.
        /// </summary>
        public static ClassDescriptor loadClassDescriptor(Type type)
        {
            try
            {
                // Check whether the schema is in  cache...
                //
                ClassDescriptor  retSchema  = null;

                if (CacheManager.find(type, out retSchema))
                {
                    return retSchema;
                }

                // Schema was not found in the cache, so let's look in the
                //  configFileNameFullPath...
                //
                retSchema = ClassDescriptor.read(type);

                // Add the schema to the cache so that the
                //  configFileNameFullPath isn't read
                //  again!
                //
                CacheManager.insert(type, retSchema);

                return retSchema;
            }
            catch( System.IO.FileNotFoundException )
            {
                CacheManager.insert(type, CacheManager.CacheType.Class);
            }

            return null;
        }

        /// <summary>
        /// Same cache-then-read flow as loadClassDescriptor, with a missing file recorded under
        /// CacheType.Enumeration and null returned.
        /// </summary>
        public static EnumerationDescriptor loadEnumerationDescriptor( Type type )
        {
            try
            {
                // Check whether the schema is in  cache...
                //
                EnumerationDescriptor retSchema = null;

                if (CacheManager.find(type, out retSchema))
                {
                    return retSchema;
                }

                // Schema was not found in the cache, so let's look in the
                //  configFileNameFullPath...
                //
                retSchema = EnumerationDescriptor.read(type);

                // Add the schema to the cache so that the
                //  configFileNameFullPath isn't read
                //  again!
                //
                CacheManager.insert(type, retSchema);

                return retSchema;
            }
            catch( System.IO.FileNotFoundException )
            {
                CacheManager.insert(type, CacheManager.CacheType.Enumeration);
            }

            return null;
        }

        static bool m_bContentPathInitialized = false;

        static string m_strContentPath = string.Empty;

        /// <summary>
        /// Turns an identifier into display words without lowercasing, optionally prefixed with
        /// "*". For example, "LayerName" gives "Layer Name".
        /// </summary>
        internal static string localizeName( string name, bool includePrefix )
        {
            StringBuilder  retName = new StringBuilder();

            if (includePrefix)
                retName.Append("*");

            retName.Append(convertForDisplay(name, false));

            return retName.ToString();
        }

        internal static string localizeDescription(string name)
        { return localizeDescription(name, false, false); }

        /// <summary>
        /// asBoolean is not used here. Only the name is converted, lowercased, into "Specifies the
        /// ...".
        /// </summary>
        internal static string localizeDescription(string name, bool asBoolean,
            bool includePrefix)
        {
            return string.Format(
                includePrefix
                    ? "*Specifies the {0}."
                    : "Specifies the {0}.",

                convertForDisplay(name, true));
        }

        /// <summary>
        /// Builds a sentence from the lowercased display forms of the property name and the owning
        /// type's name. For a boolean property Visible on type DbLayer it gives "Specifies whether
        /// the database layer is visible.", and otherwise "Specifies the visible of the database
        /// layer.".
        /// </summary>
        internal static string localizeDescription(string name, Type owningType,
            bool asBoolean, bool includePrefix)
        {
            string nameStr = convertForDisplay(name, true);
            string objStr = convertForDisplay(owningType.Name, true);

            if (asBoolean)
            {
                return string.Format(
                    includePrefix
                        ? "*Specifies whether the {0} is {1}."
                        : "Specifies whether the {0} is {1}.",

                    objStr,
                    nameStr);
            }
            else
            {
                return string.Format(
                    includePrefix
                        ? "*Specifies the {0} of the {1}."
                        : "Specifies the {0} of the {1}.",

                    nameStr,
                    objStr);
            }
        }

        /// <summary>
        /// Splits an identifier into words and joins them with spaces. The four regex alternatives
        /// catch a leading lowercase run, an uppercase run that comes before a capitalized word, a
        /// capitalized word, and a trailing uppercase run. A trailing "Count" becomes a "Number of
        /// " prefix, with the last word pluralized. "Db" and "Imp" are spelled out, and "Id" is
        /// dropped. Trace for "DbObjectCount": the words are Db, Object and Count; Count is
        /// removed, giving "Number of database objects".
        /// </summary>
        internal static string convertForDisplay(string text, bool lowercaseAll)
        {
            Regex wordsRegEx =
                new Regex(@"(?<w>^[a-z_][a-z0-9]*)|(?<w>[A-Z][A-Z0-9]*(?=[A-Z][a-z0-9]))|(?<w>[A-Z][a-z0-9]+)|(?<w>[A-Z][A-Z0-9]*$)",
                    RegexOptions.Compiled);

            MatchCollection matches = wordsRegEx.Matches(text);

            StringBuilder wordsBuffer = new StringBuilder();

            string matchStr = string.Empty;
            string lowerMatchStr = string.Empty;

            int matchCount = matches.Count;

            // Only applies with at least two words, so "Count" alone stays an ordinary word.
            bool isGetXPropertyValue =
                (matchCount > 1) && ((matches[matchCount - 1]).Value == "Count");

            bool isLastMatch = false;

            if (isGetXPropertyValue)
            {
                matchCount--;
                wordsBuffer.Append("Number of ");
            }

            for (int index = 0; index < matchCount; index++)
            {
                // After a "Count" is removed, this is the last word that remains, which is the one
                // to pluralize.
                isLastMatch = (index == (matchCount - 1));

                matchStr = (matches[index]).Value;
                lowerMatchStr = matchStr.ToLower();

                if (lowerMatchStr == "db")
                {
                    wordsBuffer.Append(
                        (index > 0 || isGetXPropertyValue)
                            ? "database "
                            : "Database "
                        );
                }
                else if (lowerMatchStr == "imp")
                {
                    wordsBuffer.Append(
                        (index > 0 || isGetXPropertyValue)
                            ? "implementation "
                            : "Implementation "
                        );
                }
                else if (lowerMatchStr == "id")
                {
                    // { Do nothing }
                }
                else
                {
                    // Only the first word keeps its case, and only when no "Number of " prefix was
                    // written.
                    wordsBuffer.Append(
                        (index > 0 || isGetXPropertyValue)
                            ? lowerMatchStr
                            : matchStr
                        );

                    if (isGetXPropertyValue)
                    {
                        if (isLastMatch)
                        {
                            if ( !matchStr.EndsWith("s") )
                                wordsBuffer.Append("s");
                        }
                    }

                    wordsBuffer.Append(" ");
                }
            }

            // Words are followed by a space, so the trailing one is trimmed. With lowercaseAll,
            // the first word and "Number of" are lowercased too.
            if (lowercaseAll)
            {
                return wordsBuffer.ToString().TrimEnd(new char[] { ' ' }).ToLower();
            }
            else
            {
                return wordsBuffer.ToString().TrimEnd(new char[] { ' ' });
            }
        }

        static bool m_bStoragePathInitialized = false;

        static string m_strStoragePath = string.Empty;

        /// <summary>
        /// Uses the language-specific content folder if one exists, and otherwise the folder of
        /// this assembly, with "Properties" appended either way. The result is computed once and
        /// then reused.
        /// </summary>
        public static string getStoragePath()
        {
            if ( m_bStoragePathInitialized )
                return m_strStoragePath;

            m_bStoragePathInitialized = true;

            string retPath = getContentPath();

            if ( retPath == null || retPath.Length == 0 )
                retPath =
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            retPath = Path.Combine(retPath, "Properties");

            m_strStoragePath = retPath;

            return retPath;
        }

        /// <summary>
        /// For a type Foo.Bar.Baz, this gives "&lt;storage path&gt;\Foo.Bar.Baz.xml".
        /// </summary>
        public static string getStorageName(Type type)
        {
            string storagePath = getStoragePath();

            string retPath =
                string.Format("{0}.{1}.xml",
                    type.Namespace,
                    type.Name);

            return Path.Combine(storagePath, retPath);
        }

        /// <summary>
        /// for AutoCAD
        /// </summary>
        static bool m_bAcadLocationInitialized = false;

        /// <summary>
        /// for AutoCAD
        /// </summary>
        static string m_strAcadLocation = string.Empty;

        /// <summary>
        /// Returns path to root AutoCAD installed locale folder
        /// </summary>
        /// <returns></returns>
        public static string getInstalledLocaleLocation()
        {
            // Reads the default value of the InstalledUILanguages subkey under the product's
            // machine registry key. An empty string is the result when the key or value is
            // missing, and it stays cached.
            if ( m_bAcadLocationInitialized )
                return m_strAcadLocation;

            m_bAcadLocationInitialized = true;

            m_strAcadLocation = "";

            string registryProductRootKey =
                HostApplicationServices.Current.MachineRegistryProductRootKey;

            registryProductRootKey += @"\InstalledUILanguages";

            using RegistryKey rootKey =
                Registry.LocalMachine.OpenSubKey(registryProductRootKey);

            if ( rootKey == null )
                return m_strAcadLocation;

            string locale =
                rootKey.GetValue("", string.Empty) as string;

            if ( locale.Length == 0 )
                return m_strAcadLocation;

            m_strAcadLocation = locale;

            return m_strAcadLocation;
        }

        static bool m_bLangAbbrevInitialized = false;

        static string m_strLangAbbrev = string.Empty;

        public static string getLangAbbrev()
        {
            if ( m_bLangAbbrevInitialized )
                return m_strLangAbbrev;

            m_bLangAbbrevInitialized = true;

            // The default is stored before the registry is read, so it remains the answer when the
            // key or the LangAbbrev value is missing or empty.
            m_strLangAbbrev = "enu";

            string registryProductRootKey =
                HostApplicationServices.Current.MachineRegistryProductRootKey;

            using RegistryKey rootKey =
                Registry.LocalMachine.OpenSubKey(registryProductRootKey);

            if (rootKey == null)
                return m_strLangAbbrev;

            string langAbbrev =
                rootKey.GetValue("LangAbbrev", string.Empty) as string;

            if (langAbbrev.Length == 0 )
                return m_strLangAbbrev;

            m_strLangAbbrev = langAbbrev;

            return m_strLangAbbrev;
        }

        /// <summary>
        /// The content folder is the culture name, derived from the product LCID, under this
        /// assembly's folder. If that folder does not exist, every call returns empty.
        /// </summary>
        protected static string getContentPath()
        {
            if (m_bContentPathInitialized)
                return m_strContentPath;

            m_bContentPathInitialized = true;

            string retPath =
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            CultureInfo cultureInfo =
                new CultureInfo(SystemObjects.DynamicLinker.ProductLcid, true);

            retPath = Path.Combine(retPath, cultureInfo.Name);

            if (Directory.Exists(retPath))
            {
                m_strContentPath = retPath;

                return retPath;
            }

            return string.Empty;
        }

        /// <summary>
        ///  Returns all the possible property provider DLLs registered with this product.
        /// </summary>
        /// <returns></returns>
        internal static StringCollection getPropertyProviders()
        {
            StringCollection providers =
                new StringCollection();

            // The default provider always comes first, and registry entries are added after it.
            string defaultDll =
                "AcCustomPropertyManagement.dll";

            // Place the default DLL in the first index.
            providers.Insert(0, defaultDll);

            try
            {
                string registryProductRootKey =
                    HostApplicationServices.Current.MachineRegistryProductRootKey;

                // The key path is built from the product root key, APPHACK, the application
                // version string, and AcPropertyManagement\PropertyProviders.
                registryProductRootKey += @"\APPHACK\";

                registryProductRootKey += ProductInformation.ApplicationVersionAsString;

                registryProductRootKey += @"\AcPropertyManagement\PropertyProviders";

                using RegistryKey rootKey =
                    Registry.LocalMachine.OpenSubKey(registryProductRootKey);

                if (rootKey == null)
                    return providers;

                string[] valuesNames =
                    rootKey.GetValueNames();

                string providerValue;

                // Each value under the key names one provider. Empty values and repeats are
                // skipped, so the list keeps registry order with no duplicates.
                foreach (string valueName in valuesNames)
                {
                    providerValue =
                        rootKey.GetValue(valueName, string.Empty) as string;

                    // Add any non empty or duplicate string entries to the
                    // list of registered property providers
                    if (providerValue != string.Empty &&
                        !providers.Contains(providerValue))
                    {
                        providers.Add(providerValue);
                    }
                }
            }
            catch (System.Exception)
            {
            }

            return providers;
        }

        static EnvironmentState m_eEnvironmentState =
            EnvironmentState.NeverChecked;

        static EnumerationDescriptor s_descCompareState = null;

        /// <summary>
        /// Checked once. The environment is valid only if the storage folder exists at the first
        /// call, and later calls reuse that answer even if the folder is created afterward.
        /// </summary>
        public static bool isEnvironmentInitialized()
        {
            if (m_eEnvironmentState != EnvironmentState.NeverChecked)
                return m_eEnvironmentState == EnvironmentState.Valid;

            m_eEnvironmentState = EnvironmentState.MissingFiles;

            string storagePath = getStoragePath();

            if ( storagePath.Length > 0 && Directory.Exists(storagePath) )
            {
                m_eEnvironmentState = EnvironmentState.Valid;
            }

            return m_eEnvironmentState == EnvironmentState.Valid;
        }

        /// <summary>
        /// Reaches the transaction manager through the id's database. Returns null for a null id,
        /// which the other wrappers here pass through as a no-op.
        /// </summary>
        public static TransactionManager getTransactionManager(ObjectId objId)
        {
            if (objId.IsNull)
                return null;

            return objId.Database.TransactionManager;
        }

        /// <summary>
        /// startTransaction
        /// </summary>
        /// <param name="tm"></param>
        /// <returns></returns>
        public static Transaction startTransaction(TransactionManager tm)
        {
            if (tm == null)
                return null;

            return tm.StartTransaction();
        }

        /// <summary>
        /// getObject
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="tm"></param>
        /// <returns></returns>
        public static DBObject getObject(ObjectId objId, TransactionManager tm)
        {
            // tm must be non-null whenever the id is not null. The object is opened read-only.
            if (!objId.IsNull)
            {
                return tm.GetObject(objId, OpenMode.ForRead);
            }

            return null;
        }

        /// <summary>
        /// getObject
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="tm"></param>
        /// <returns></returns>
        public static DBObject getObject(PMObjectId objId, TransactionManager tm)
        {
            return getObject(objId.Id, tm);
        }

        /// <summary>
        /// commit
        /// </summary>
        /// <param name="trans"></param>
        public static void commit(Transaction trans)
        {
            if (trans != null)
                trans.Commit();
        }

        /// <summary>
        /// abort
        /// </summary>
        /// <param name="trans"></param>
        public static void abort(Transaction trans)
        {
            if (trans != null)
                trans.Abort();
        }

        /// <summary>
        /// dispose
        /// </summary>
        /// <param name="trans"></param>
        public static void dispose(Transaction trans)
        {
            if (trans != null)
                trans.Dispose();
        }

        public static PMObjectId asAecObjectId(ObjectId objId)
        {
            return new PMObjectId(objId);
        }

        /// <summary>
        /// The descriptor is loaded lazily on the first call. If loading returns null, it is tried
        /// again on the next call. NotApplicable gives null. Without a descriptor, the enum member
        /// name is returned, and with one, its display text.
        /// </summary>
        public static string getCompareStateAsString(bool targetObject1Exists,
            bool targetObject2Exists,
            bool value1Exists,
            bool value2Exists,
            bool valuesAreEqual)
        {
            if (s_descCompareState == null)
                s_descCompareState =
                    PropertyUtilities.loadEnumerationDescriptor(typeof(CompareState));

            CompareState eValue =
                PropertyUtilities.getCompareState(
                    targetObject1Exists,
                    targetObject2Exists,
                    value1Exists,
                    value2Exists,
                    valuesAreEqual);

            if (eValue == CompareState.NotApplicable)
                return null;

            if (s_descCompareState == null)
                return eValue.ToString();

            return s_descCompareState.ToString(eValue);
        }

        /// <summary>
        /// Replaces prop1 and prop2 with compare-state text so the two objects' values are shown as
        /// a comparison. A value counts as absent if it is null, a null id, or an empty enumerable.
        /// If prop1 is an IPropertyProvider, its items 0 and 1 decide both absence flags instead.
        /// Nothing changes when both are absent. A present value becomes the state text, or empty
        /// when its target object does not exist. The text may be null when the state is
        /// NotApplicable.
        /// </summary>
        public static void handleCompareState(
            bool targetObject1Exists,
            bool targetObject2Exists,
            bool valuesAreEqual,
            ref object prop1,
            ref object prop2)
        {
            bool isProp1Absent =
                PropertyUtilities.isObjectNull(prop1);

            bool isProp2Absent =
                PropertyUtilities.isObjectNull(prop2);

            if (!isProp1Absent && prop1 is System.Collections.IEnumerable)
                isProp1Absent = (getCount(prop1 as System.Collections.IEnumerable) == 0);

            if (!isProp2Absent && prop2 is System.Collections.IEnumerable)
                isProp2Absent = (getCount(prop2 as System.Collections.IEnumerable) == 0);

            // Check out whether this is really a PropertyValueProvider
            //  and the underlying value is a complex object...
            //
            if (prop1 is IPropertyProvider)
            {
                IPropertyProvider propProvider =
                    prop1 as IPropertyProvider;

                object prop1_0 = propProvider.objectAt(0);
                object prop1_1 = propProvider.objectAt(1);

                isProp1Absent =
                    PropertyUtilities.isObjectNull(prop1_0);

                isProp2Absent =
                    PropertyUtilities.isObjectNull(prop1_1);

                if (!isProp1Absent && prop1_0 is System.Collections.IEnumerable)
                    isProp1Absent = (getCount(prop1_0 as System.Collections.IEnumerable) == 0);

                if (!isProp2Absent && prop1_1 is System.Collections.IEnumerable)
                    isProp2Absent = (getCount(prop1_1 as System.Collections.IEnumerable) == 0);
            }

            if (!isProp1Absent || !isProp2Absent)
            {
                string strCompareState =
                    getCompareStateAsString(
                        targetObject1Exists,
                        targetObject2Exists,
                        !isProp1Absent,
                        !isProp2Absent,
                        valuesAreEqual);

                if (!isProp1Absent)
                    prop1 = (targetObject1Exists ? strCompareState : string.Empty);

                if (!isProp2Absent)
                {
                    // Runs only in the provider case, where prop1 was not replaced above because
                    // its item 0 is absent. It then clears the provider so that only the second
                    // value shows a state.
                    if (prop1 != null)
                    {
                        if (isProp1Absent)
                            prop1 = null;
                    }

                    prop2 = targetObject2Exists ? strCompareState : string.Empty;
                }
            }
        }

        /// <summary>
        /// When exactly one target exists, the state is Present if that target's value exists, and
        /// NotApplicable otherwise. When both or neither exist: no values gives NotApplicable, and
        /// exactly one value gives Present. Two values give Equal or NotEqual when both targets
        /// exist, and NotApplicable when neither does. For example, (true, true, true, true, false)
        /// gives NotEqual, and (true, false, false, true, x) gives NotApplicable.
        /// </summary>
        public static CompareState getCompareState(
            bool targetObject1Exists,
            bool targetObject2Exists,
            bool value1Exists,
            bool value2Exists,
            bool valuesAreEqual)
        {
            CompareState  retCompareState =
                CompareState.NotApplicable;

            if (targetObject1Exists ^ targetObject2Exists)
            {
                bool value = value1Exists;

                if (targetObject2Exists)
                    value = value2Exists;

                retCompareState =
                    value
                        ? CompareState.Present
                        : CompareState.NotApplicable;
            }
            else
            {
                if (value1Exists || value2Exists)
                {
                    if (value1Exists ^ value2Exists)
                        retCompareState = CompareState.Present;
                    else if (targetObject1Exists)
                        retCompareState =
                            valuesAreEqual
                                ? CompareState.Equal
                                : CompareState.NotEqual;
                }
            }

            return retCompareState;
        }

        /// <summary>
        /// Single-object form. It treats the second target as missing, so the result is Present
        /// when the value exists and null otherwise.
        /// </summary>
        public static string getCompareStateAsString(bool targetObjectExists,
            bool valueExists)
        {
            return getCompareStateAsString(targetObjectExists, false, valueExists, false, false);
        }

        public static CompareState getCompareState(bool targetObjectExists, bool valueExists)
        {
            return getCompareState(targetObjectExists, false, valueExists, false, false);
        }

        public static void disposeOfObject(object obj)
        {
            if (obj != null && obj is IDisposable)
            {
                IDisposable objDisp = obj as IDisposable;
                objDisp.Dispose();
            }
        }

        /// <summary>
        /// A null on either side is equal only to another null. Doubles, unless the other side is a
        /// string, are compared with a tolerance chosen by the descriptor's unit type, with the
        /// distance tolerance as the fallback. Two enumerables that are not both strings must have
        /// equal counts and pairwise equal items, compared recursively with the same rules.
        /// Everything else, including string pairs and a double compared with a string, falls back
        /// to Equals.
        /// </summary>
        public static bool valuesAreEqual(object value1, object value2, IPropertyDescriptor propDesc)
        {
            if (value1 == null)
                return valueIsEmpty(value2);
            if (value2 == null)
                return valueIsEmpty(value1);

            if (value1 is Double || value2 is Double)
            {
                if (!(value2 is string) && !(value1 is string))
                {
                    switch (propDesc.UnitType)
                    {
                        case BuiltinType.Angle:
                            return
                                EqualityUtility.FuzzyEqualAngles(
                                    Convert.ToDouble(value1),
                                    Convert.ToDouble(value2));
                        case BuiltinType.Area:
                            return
                                EqualityUtility.FuzzyEqualAreas(
                                    Convert.ToDouble(value1),
                                    Convert.ToDouble(value2));
                        case BuiltinType.Length:
                            return
                                EqualityUtility.FuzzyEqualDistances(
                                    Convert.ToDouble(value1),
                                    Convert.ToDouble(value2));
                        case BuiltinType.Volume:
                            return
                                EqualityUtility.FuzzyEqualVolumes(
                                    Convert.ToDouble(value1),
                                    Convert.ToDouble(value2));
                        default:
                            return
                                EqualityUtility.FuzzyEqualValues(
                                    Convert.ToDouble(value1),
                                    Convert.ToDouble(value2),
                                    EqualityUtility.DistanceTolerance);
                    }
                }
            }
            else if ((value1 is System.Collections.IEnumerable) &&
                (value2 is System.Collections.IEnumerable))
            {
                if (!(value1 is string) || !(value2 is string))
                {
                    System.Collections.IEnumerable ienumValue1 =
                        value1 as System.Collections.IEnumerable;

                    System.Collections.IEnumerable ienumValue2 =
                        value2 as System.Collections.IEnumerable;

                    if (getCount(ienumValue1) != getCount(ienumValue2))
                        return false;

                    IEnumerator ienumEnumerator1 = ienumValue1.GetEnumerator();
                    IEnumerator ienumEnumerator2 = ienumValue2.GetEnumerator();

                    while (ienumEnumerator1.MoveNext())
                    {
                        // The counts were checked equal, so the second enumerator has an item for
                        // every item of the first.
                        ienumEnumerator2.MoveNext();

                        if (!valuesAreEqual(ienumEnumerator1.Current, ienumEnumerator2.Current, propDesc))
                            return false;
                    }

                    return true;
                }
            }

            return value1.Equals(value2);
        }

        /// <summary>
        /// Uses ICollection.Count when available, and otherwise enumerates the whole sequence to
        /// count it.
        /// </summary>
        static int getCount(System.Collections.IEnumerable enumerable)
        {
            int   count = 0;

            if (enumerable is System.Collections.ICollection)
            {
                System.Collections.ICollection colEnumerator =
                    enumerable as System.Collections.ICollection;

                count = colEnumerator.Count;
            }
            else
            {
                IEnumerator ienumEnumerator1 = enumerable.GetEnumerator();

                while (ienumEnumerator1.MoveNext())
                    count++;
            }

            return count;
        }

        internal static bool valueIsEmpty(object value)
        {
            if (value == null)
                return true;

            return false;
        }

        /// <summary>
        /// Treats a null reference, a null ObjectId and a PMObjectId holding a null id as absent.
        /// Any other value, including an empty collection, counts as present.
        /// </summary>
        public static bool isObjectNull(object obj)
        {
            if (obj == null)
                return true;

            if (isObjectId(obj))
            {
                ObjectId objId = (ObjectId)obj;
                return objId.IsNull;
            }
            else if (isAecObjectId(obj))
            {
                PMObjectId aecObjectId = obj as PMObjectId;
                return aecObjectId.Id.IsNull;
            }

            return false;
        }

        internal static bool isBoolean(string fullNameOfType)
        {
            return fullNameOfType == "System.Boolean";
        }

        internal static bool isBoolean(Type type)
        {
            if (type != null)
            {
                if (type == typeof(bool) ||
                    type == typeof(Boolean))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only Include and Include_NoProperties take part in comparisons.
        /// </summary>
        public static bool usedInCompare(CompareType compareType)
        {
            return (compareType == CompareType.Include ||
                    compareType == CompareType.Include_NoProperties);
        }

        /// <summary>
        /// Enums become their display text. Every other value, including null, is returned
        /// unchanged.
        /// </summary>
        public static object getConvertedValue(object value)
        {
            if (value == null)
                return value;

            if (value.GetType().IsEnum)
                return convertEnumToString(value as System.Enum);

            return value;
        }

        /// <summary>
        /// Uses the enumeration descriptor's text for the value when one loads, and otherwise the
        /// member name. A non-enum value throws ArgumentException from findEnumerationDescriptor.
        /// </summary>
        public static string convertEnumToString(object value)
        {
            string strVal = value.ToString();

            EnumerationDescriptor     enumDesc =
                findEnumerationDescriptor(value.GetType());

            if (enumDesc != null)
            {
                strVal = enumDesc.ToString(value);
            }

            return strVal;
        }

        /// <summary>
        /// Returns false with a null value if reading the property throws any exception. A null obj
        /// gives true with a null value, so callers must check the value as well as the result.
        /// </summary>
        public static bool getValue(object obj, IPropertyDescriptor propDesc, out  object value)
        {
            bool ok = true;
            value = null;


            try
            {
                if (obj != null)
                    value = propDesc.getValue(obj);
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
                ok = false;
            }
            catch (System.Reflection.TargetInvocationException)
            {
                ok = false;
            }
            catch (System.MissingMethodException)
            {
                ok = false;
            }
            catch (System.Exception)
            {
                ok = false;
            }

            return ok;
        }

        public System.Collections.ArrayList makeSupportedTypesList(Type type)
        {
            System.Collections.ArrayList  supportedTypes =
                new System.Collections.ArrayList();

            supportedTypes.Add(type);

            return supportedTypes;
        }

        public static string getStyleName(ObjectId objId)
        {
            string name = null;
            return name;
        }

        /// <summary>
        /// A null provider throws. If the provider's check throws, the result is true, meaning the
        /// properties are treated as equivalent.
        /// </summary>
        public static bool exceptionlessArePropertiesEquivalent(IPropertyProvider provider)
        {
            bool rv = true;

            if(provider == null)
            {
                throw new System.ArgumentNullException();
            }

            try
            {
                rv = provider.arePropertiesEquivalent();
            }
            catch(System.Exception)
            {
            }

            return rv;
        }

        /// <summary>
        /// Rejects non-enum types before going to the cached descriptor load, which may still
        /// return null when no descriptor file exists.
        /// </summary>
        internal static EnumerationDescriptor findEnumerationDescriptor(Type type)
        { 
            if(!type.IsEnum)
                throw new System.ArgumentException(
                    string.Format("{0} is not an enumeration!", type.FullName));


            return loadEnumerationDescriptor(type); 
        }

        internal static void checkNullArgument(object arg, string message)
        {   if(arg == null) 
                throw new System.ArgumentNullException(message); 
        }
    }
}
