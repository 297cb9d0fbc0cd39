using System;
using System.Collections;
using System.IO;
using System.Globalization;
using System.Text;
using System.Xml.Serialization;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.RalteLix.PropertyManagement
{
    /// <summary>
    /// Stores information about a .NET enumeration.
    /// </summary>
    /// <remarks>
    /// <para>
    /// <c>EnumerationDescriptor</c> is a mutable entity that stores the information about about a .NET enumeration, such as its value or its type.
    /// </para>
    /// </remarks> 
    public class EnumerationDescriptor : EnumerationItemDescriptor
    {
        /// <summary>
        /// Constructor
        /// </summary> 
        public EnumerationDescriptor() : base("Undefined_enumeration")
        {
            // Placeholder names cover the parameterless path used by XmlSerializer. m_type stays
            // null on that path.
            m_namespace = "Undefined_namespace";
        }

        /// <summary>
        /// Constructor.
        /// </summary>      
        /// <param name="type">Type of the enumeration.</param>
        public EnumerationDescriptor(Type type) : base(type.Name)
        {    
            // type must be non-null. type.Name is read in the base call before this body runs.
            m_type = type;
            m_fullName = type.FullName;
            m_namespace = type.Namespace;
        }


        /// <summary>
        /// Returns and sets the full name of the intenal enumeration.
        /// </summary>
        public string FullName 
        { 
            get
            {
                return m_fullName;
            }
            set
            {
                m_fullName = value;
            }
        }

        /// <summary>
        /// Serialized as an XML attribute rather than a child element.
        /// </summary>
        [XmlAttribute]
        public string Namespace 
        { 
            get
            {
                return m_namespace;
            }
            set
            {
                 m_namespace = value;
            }
        }
        
        /// <summary>
        /// Returns and sets the list of enumerations associated with the descriptor.
        /// </summary>
        [XmlArrayItem(typeof(EnumerationItemDescriptor))]
        public ArrayList Enumerations
        {
            get
            {
                return m_enums;
            }
            set
            {
                m_enums = value;
            }
        }

        /// <summary>
        ///  Creates the <c>enum</c> items
        /// </summary>
        /// <returns>the count of enumerations associated with this descriptor</returns>
        public int buildItems()
        {
            // A Type is required. Instances made by the default constructor or by read have none,
            // because the protected m_type field is not serialized.
            if (m_type == null)
            {
                throw new System.InvalidOperationException();
            }
            // Rebuilds from the enum's names alone. Items and localized names loaded earlier are
            // discarded.
            m_enums.Clear();
            string[] names = System.Enum.GetNames(m_type);
            foreach (string n in names)
            {
                 m_enums.Add (new EnumerationItemDescriptor(n));
            }
            // Items are sorted by internal name using culture-sensitive string comparison.
            m_enums.Sort(new MyItemComparer());
            return m_enums.Count;
        }

        /// <summary>
        /// A linear search. It finds a match because Equals compares only Name, so a fresh item
        /// with the same name is equal to the stored one.
        /// </summary>
        private int findMember(string name)
        {
            EnumerationItemDescriptor item = new EnumerationItemDescriptor(name);
            return m_enums.IndexOf(item);
        }

        /// <summary>
        /// Every entry in m_enums must be an EnumerationItemDescriptor, or the cast throws
        /// InvalidCastException during Sort.
        /// </summary>
        internal class MyItemComparer : IComparer
        {
           public int Compare (object x, object y)
           {
              return ((EnumerationItemDescriptor)x).Name.CompareTo(((EnumerationItemDescriptor)y).Name);
           }
        }

        /// <summary>
        /// A boolean flag to check if an enumeration can be exported or not.
        /// </summary>
        /// <param name="type">The <c>Type</c> of enumeration in question.</param>
        /// <param name="message">The message which may prompt the user to say why a given enumeration cannot be exported.</param>
        /// <returns> The boolean result to say if an enumeration can be exported or not.</returns>
        public static bool isExportable(Type type, ref string message)
        {
            // If the validator cannot be initialized, every type reports as not exportable and
            // message is left unchanged.
            getValidator();
            return (m_validator != null) && m_validator.isTypeExportable(type, ref message);
        }

        /// <summary>
        /// Validator for the enumeration types.
        /// </summary>
        protected static void getValidator()
        {
            if (m_validator != null)
            {
                return;
            }
            // Initialized lazily and shared by all instances. While it remains null,
            // initialization is retried on every call.
            ClassValidator.initialize(ref m_validator);
        }

        /// <summary>
        /// Reads a enumeration descriptor.
        /// </summary>
        /// <param name="type">Gets the type of the enumeration.</param>
        /// <returns>An <c>EnumerationDescriptor</c> instance.</returns>
        public static EnumerationDescriptor read(Type type)
        {
            using FileStream fsReadXml = new FileStream(PropertyUtilities.getStorageName(type), FileMode.Open, FileAccess.Read);
            // The file name is derived from the type. FileMode.Open throws if the file does not
            // exist.
            XmlSerializer serializer = new XmlSerializer(typeof(EnumerationDescriptor));
            EnumerationDescriptor descriptor = new EnumerationDescriptor();
            descriptor = (EnumerationDescriptor)serializer.Deserialize(fsReadXml);
            fsReadXml.Close();
            return descriptor;
        }

        /// <summary>
        /// Returns the <c>enum</c> value, in string representations.
        /// </summary>
        /// <param name="value">The value of the the enum type.</param>
        /// <remarks>
        /// 1) Splits the value into its member names, removing all the empty entries
        /// 2) Replaces each name found in m_enums with its localized name
        /// 3) If there is more than one name, joins them with the localized list separator followed by a space
        /// </remarks>
        public string ToString(object value)
        {
            // A flags value formats as "A, B", so splitting on comma and space with empty entries
            // removed gives ["A", "B"].
            string str = value.ToString();
            char[] sep = new char[] { ',', ' ' };
            string[] names = str.Split(sep, StringSplitOptions.RemoveEmptyEntries);
            // Returns null if the text held only separators.
            if (names.Length == 0)
            {
                return null;
            }
            for (int item = 0; item < names.Length; item++)
            {
                // Names not found in m_enums keep their internal text.
                int index = findMember(names[item]);
                if (index >= 0)
                {
                    // findMember indexes m_enums, and Enumerations returns that same list, so the
                    // index is valid here.
                    EnumerationItemDescriptor enumItem = Enumerations[index] as EnumerationItemDescriptor;
                    names[item] = enumItem.LocalName;
                }
            }
            if (names.Length == 1)
            {
                return names[0];
            }
            StringBuilder result = new StringBuilder(names[0]);
            // Each join is the list separator followed by a space. For example, with ";" the names
            // Red and Blue become "Red; Blue".
            string separator = ListSeparator;
            for (int index = 1; index < names.Length; index++)
            {
                result.Append(separator);
                result.Append(" ");
                result.Append(names[index]);
            }
            return result.ToString();
        }

        public static string ListSeparator
        {
            get
            {
                initializeSeparator();
                return m_separator;
            }
        }

        /// <summary>
        /// Read once per process from the product's locale. A later locale change is not picked up.
        /// </summary>
        private static void initializeSeparator()
        {
            if (m_separator != null)
            {
                return;
            }
            // true lets user overrides of the regional settings supply the list separator.
            CultureInfo intlCulture = new System.Globalization.CultureInfo(SystemObjects.DynamicLinker.ProductLcid, true);
            m_separator = intlCulture.TextInfo.ListSeparator;
        }

        protected Type m_type;
        private string m_fullName;
        private string m_namespace;
        private static ClassValidator m_validator = null;
        private ArrayList m_enums = new ArrayList();
        private static string m_separator = null;
    }
}
