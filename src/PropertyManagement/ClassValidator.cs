/*
 * Decides which types are exported and which inherited properties are excluded. The rules are
 * loaded from AcClassValidator.xml in a "Properties" folder next to the executing assembly.
 * writeClassValidator creates such a file: it finds the type with the given full name, builds its
 * properties base-first as the exclusion list, adds three namespace rules and writes the XML into
 * a "Reverse_Properties" folder. initialize reads the file back. The exclusion descriptor is
 * static, so deserialization replaces it for every instance. ClassDescriptor queries it through
 * findExcludedMember and getExcludedMember.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace Autodesk.RalteLix.PropertyManagement
{
    public class ClassValidator
    {
        /// <summary>
        /// Order matters because getNamespace returns the first descriptor that claims the type
        /// name.
        /// </summary>
        ArrayList m_namespaces = new ArrayList();

        #region static members

        /// <summary>
        /// Null until writeClassValidator runs or deserialization sets it. Members that use it
        /// throw before then.
        /// </summary>
        static ClassDescriptor m_excludedProperties;

        #endregion
        
        #region Constructors
        public ClassValidator()
        {
        }

        #endregion

        #region Properties
        /// <summary>
        /// An instance property over a static field. The XML round-trips it, but setting it on any
        /// instance changes it for all instances.
        /// </summary>
        public ClassDescriptor ExcludedProperties
        {
            get { return m_excludedProperties; }
            set { m_excludedProperties = value; }
        }

        [XmlArrayItem(Type = typeof(NamespaceDescriptor))]
        public ArrayList Namespaces
        {
            get { return m_namespaces; }
            set { m_namespaces = value; }
        }

        #endregion

        #region member functions
        
        public void buildPropertiesStartingWithBaseClass()
        {
            m_excludedProperties.buildPropertiesStartingWithBaseClass();
        }

        /// <summary>
        /// nIndex is an index returned by findExcludedMember(MemberInfo) and points into the
        /// exclusion list.
        /// </summary>
        public PropertyProxy getExcludedMember(int nIndex)
        {
            return m_excludedProperties.DefaultProperties[nIndex] as PropertyProxy;
        }

        public int findExcludedMember(MemberInfo mi)
        {
            return m_excludedProperties.findMember(mi);
        }

        public bool findExcludedMember(PropertyProxy desc)
        {
            return m_excludedProperties.findMember(desc);
        }

        public int findExcludedMember(string name)
        {
            return m_excludedProperties.findMember(name);
        }

        /// <summary>
        /// Matches by full-name string and walks from type upward, stopping at null or a system
        /// type. An exclusion whose DeclaringType is a system type therefore never matches.
        /// </summary>
        public static bool isDerivedFrom(Type type, PropertyProxy prop)
        {
            while (type != null && !PropertyUtilities.isSystemType(type))
            {
                if (type.FullName == prop.DeclaringType)
                    return true;

                type = type.BaseType;
            }

            return false;
        }

        public static bool isDerivedFrom(object obj, Type targetType)
        {
            if (targetType == null)
                throw new System.ArgumentNullException();

            if (obj == null)
                return false;

            return isDerivedFrom(obj.GetType(), targetType);
        }

        /// <summary>
        /// Compares Type objects by reference along the BaseType chain, starting with type itself.
        /// For example, string against object returns true. Interfaces are never reached, because
        /// only base classes are walked.
        /// </summary>
        public static bool isDerivedFrom(Type type, Type targetType)
        {
            if (targetType == null)
                throw new System.ArgumentNullException();

            if (type == null)
                return false;

            Type aType = type;

            while (aType != null)
            {
                if (aType == targetType)
                    return true;

                aType = aType.BaseType;
            }

            return false;
        }

        /// <summary>
        /// Same walk as the Type overload, but compares full names. Types with equal names from
        /// different assemblies therefore match.
        /// </summary>
        public static bool isDerivedFrom(Type type, string fullNameOfTargetType)
        {
            if(fullNameOfTargetType == null)
                throw new System.ArgumentNullException();

            if(type == null)
                return false;

            Type aType = type;
            
            while(aType != null)
            {
                if(aType.FullName == fullNameOfTargetType)
                    return true;
                
                aType = aType.BaseType;
            }

            return false;
        }

        /// <summary>
        /// message ends up holding the reason for the last decision. On success it keeps the
        /// "Documenting" text written by isExportable.
        /// </summary>
        public bool isTypeExportable(Type type, ref string message)
        {
            if (!isExportable(type, ref message))
                return false;

            NamespaceDescriptor ns = getNamespace(type.FullName);

            if (ns == null)
            {
                message = string.Format("Skipping {0} - invalid namespace\n", type.Name);
                return false;
            }

            bool result = ns.IsAllowed(type);

            if (!result)
            {
                message = string.Format("Skipping {0} - not allowed for namespace {1}\n", type.Name, ns.Namespace);
                return false;
            }           

            return true;
        }
        public bool isExportable(Type type, ref string message)
        {
            if (type == null)
            {
                message = "Skipping type - is null\n";
                return false;
            }

            // IsVisible is false for non-public types and for types nested inside non-public
            // types.
            if (!type.IsVisible)
            {
                message = string.Format("Skipping {0} - not visible\n", type.Name);
                return false;
            }

            message = string.Format("Documenting {0}...\n", type.Name);
            return true;
        }
        #endregion

        #region more static member functions

        public static bool isEnumeration(Type type)
        {
            return type.IsEnum;
        }

        #endregion

        /// <summary>
        /// Accepts only readable properties
        /// </summary>
        /// <param name="mi"></param>
        /// <returns></returns>
        public static bool IsValid(MemberInfo mi)
        {
            MemberTypes mt = mi.MemberType;

            //we don't allow anything but properties (no call to get/set_ methods)
            if (mt == MemberTypes.Property)
            {
                // The MemberType check above guarantees this cast yields a PropertyInfo.
                // Write-only properties, fields and methods all fall through to false.
                PropertyInfo pi = mi as PropertyInfo;

                if (pi.CanRead)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike ClassDescriptor.isAllowed, this tests the exclusion against the member's
        /// ReflectedType chain rather than the described class.
        /// </summary>
        protected bool isAllowed(MemberInfo mi)
        {
            if (!IsValid(mi))
                return false;

            int index = m_excludedProperties.findMember(mi);

            if (index < 0)
                return true;

            PropertyProxy dontInclude = m_excludedProperties.DefaultProperties[index] as PropertyProxy;

            return !isDerivedFrom(mi.ReflectedType, dontInclude);
        }

        protected NamespaceDescriptor getNamespace(string fullname)
        {
            foreach (NamespaceDescriptor nd in m_namespaces)
            {
                if (nd.IsInNamespace(fullname))
                    return nd;
            }

            return null;
        }

        /// <summary>
        /// Throws InvalidOperationException when no type in the array has the full name below.
        /// FileMode.Create overwrites an existing file; a missing Reverse_Properties folder makes
        /// the FileStream constructor throw.
        /// </summary>
        public static void writeClassValidator(Type[] types)
        {
            Type geoType = null;

            foreach (Type type in types)
            {
                if (type.FullName == "Autodesk.Aec.DatabaseServices.Geo")
                {
                    geoType = type;
                    break;
                }
            }

            if (geoType == null)
                throw new InvalidOperationException();

            m_excludedProperties = new ClassDescriptor(geoType);
            // The base-first build puts every allowed member into DefaultProperties, the list that
            // findMember searches.
            m_excludedProperties.buildPropertiesStartingWithBaseClass();

            NamespaceDescriptor dbsNS = new NamespaceDescriptor("DatabaseServices");
            dbsNS.AddIncludeType("Autodesk.AutoCAD.Runtime.RXObject");
            dbsNS.AddIncludeType("System.Enum");

            NamespaceDescriptor geomNS = new NamespaceDescriptor("Geometry");
            geomNS.AddIncludeType("Autodesk.AutoCAD.Runtime.RXObject");
            geomNS.AddIncludeType("System.Enum");

            NamespaceDescriptor modelerNS = new NamespaceDescriptor("Modeler");            
            modelerNS.AddIncludeType("System.Enum");

            ClassValidator validator = new ClassValidator();

            validator.m_namespaces.Add(dbsNS);
            validator.m_namespaces.Add(geomNS);
            validator.m_namespaces.Add(modelerNS);

            using FileStream fs = new FileStream(filename("Reverse_Properties"), FileMode.Create);
            XmlSerializer serializer = new XmlSerializer(typeof(ClassValidator));
            serializer.Serialize(fs, validator);
            fs.Close();
        }

        /// <summary>
        /// The ref argument first receives a fresh, empty validator. A successful read replaces it
        /// and, through the ExcludedProperties setter, also replaces the static exclusion list.
        /// FileNotFoundException and InvalidCastException reset the argument to null before
        /// rethrowing. UnauthorizedAccessException and any other exception leave the empty
        /// validator assigned.
        /// </summary>
        public static void initialize(ref ClassValidator validator)
        {
            validator = new ClassValidator();

            try
            {
                using FileStream fs = new FileStream(filename("Properties"), FileMode.Open);
                XmlSerializer serializer = new XmlSerializer(typeof(ClassValidator));

                validator = serializer.Deserialize(fs) as ClassValidator;
                fs.Close();
            }
            catch (FileNotFoundException e)
            {
                validator = null;
                throw e;
            }
            catch (InvalidCastException e)
            {
                validator = null;
                throw e;
            }
            catch (UnauthorizedAccessException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Builds "&lt;assembly folder&gt;\&lt;directory&gt;\AcClassValidator.xml". For example, an
        /// assembly in D:\bin with "Properties" gives D:\bin\Properties\AcClassValidator.xml.
        /// </summary>
        public static string filename(string directory)
        {
            string location = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string subdir = Path.Combine(location, directory);
            string filename = Path.Combine(subdir, "AcClassValidator.xml");
            return filename;
        }
    }
}
