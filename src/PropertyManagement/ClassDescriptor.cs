/*
 * Describes a reflected type's public properties and saves or loads that description as XML. The
 * Type constructor records the type's full name, a localized name and the full names of the type
 * and its non-system base classes. buildProperties walks from the type up through its bases,
 * filtering each member with isAllowed against one shared ClassValidator that is loaded on first
 * use. Members declared on the type itself go into LocalizableProperties; inherited members go
 * into DefaultProperties. read deserializes a stored descriptor and reattaches the Type, because
 * the Type is not part of the XML. The build methods throw unless a Type has been attached.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using Microsoft.Win32.SafeHandles;

namespace Autodesk.RalteLix.PropertyManagement
{
    public class ClassDescriptor
    {
        protected Type m_type;
        /// <summary>
        /// Full names from the described type upward, ending before the first system type. It stays
        /// null until getTypeStrings runs or deserialization fills it.
        /// </summary>
        protected ArrayList m_typeStrings;

        #region Dll imports
        #region CreateFile
        [DllImport
        (
            "kernel32.dll",
            CharSet=CharSet.Unicode,
            SetLastError=true,
            EntryPoint="CreateFile"
        )]
        internal static extern SafeFileHandle CreateFile
        (
            string lpFileName,
            uint dwDesiredAccess,
            uint dwShareMode,
            IntPtr lpSecurityAttributes,
            uint dwCreationDisposition,
            uint dwFlagsAndAttributes,
            IntPtr hTemplateFile
        );
        #endregion
        #endregion

        private string m_fullName;
        /// <summary>
        /// Placeholder name. The Type constructor replaces it with the localized type name.
        /// </summary>
        private LocalizableString m_localName = new LocalizableString("Undefined_class");
        private LocalizableString m_localDescription = new LocalizableString();
        /// <summary>
        /// Holds PropertyDescriptor entries for members declared on the described type itself.
        /// m_listMethods holds PropertyProxy entries for everything else.
        /// </summary>
        private ArrayList m_listLocalizableMethods = new ArrayList();
        private ArrayList m_listMethods = new ArrayList();

        #region Constructors
        public ClassDescriptor()
        {
        }

        public ClassDescriptor(Type type)
        {
            m_type = type;

            getTypeStrings(type);          

            m_fullName = type.FullName;
            m_localName = new LocalizableString(LocalizableString.localizeName(type.Name));
        }
        #endregion

        #region Properties
        public string FullClassName
        {
            get { return m_fullName; }
            set { m_fullName = value; }
        }

        public LocalizableString LocalName
        {
            get { return m_localName; }
            set { m_localName = value; }
        }

        [XmlIgnore]
        public string LocalNameText
        {
            get
            {
                // With no translation, the getter stores "*" plus the type name, so the marker
                // also appears in LocalName afterwards. This needs m_type, which is set only by
                // the Type constructor or by read.
                if (m_localName.LocalText.Length == 0)
                    m_localName.LocalText = "*" + m_type.Name; //notify needed translation...

                return m_localName.LocalText;
            }
        }

        public LocalizableString LocalDescription
        {
            get { return m_localDescription; }
            set { m_localDescription = value; }
        }

        [XmlArrayItem(Type = typeof(PropertyDescriptor))]
        public ArrayList LocalizableProperties
        {
            get { return m_listLocalizableMethods; }
            set { m_listLocalizableMethods = value; }
        }

        [XmlArrayItem(Type = typeof(PropertyProxy))]
        public ArrayList DefaultProperties
        {
            get { return m_listMethods; }
            set { m_listMethods = value; }
        }

        [XmlArrayItem(Type = typeof(string))]
        public ArrayList ClassDerivation
        {
            get { return m_typeStrings; }
            set { m_typeStrings = value; }
        }

        [XmlIgnore]
        public Type ClassType
        {
            get
            {
                return m_type;
            }
        }
        #endregion

        #region member functions
        /// <summary>
        /// Clears both lists and rebuilds them in a single pass from the type upward, with
        /// localization split on. For a class C deriving from B, members declared on C become
        /// PropertyDescriptor entries and B's members become PropertyProxy entries. The return
        /// value counts only DefaultProperties.
        /// </summary>
        public int buildProperties()
        {
            checkType(); 

            m_listMethods.Clear();
            m_listLocalizableMethods.Clear();

            Type type = m_type;

            // The walk stops at the first type that PropertyUtilities.isSystemType accepts, so
            // framework base classes contribute nothing.
            while (!PropertyUtilities.isSystemType(type))
            {
                buildProperties(type, true);
                type = type.BaseType;
            }

            // Both lists are sorted by Method name using string.CompareTo, which is
            // culture-sensitive.
            m_listMethods.Sort(new MyMemberInfoComparer());
            m_listLocalizableMethods.Sort(new MyMemberInfoComparer());

            return m_listMethods.Count;
        }

        protected void buildProperties(Type type, bool Localize)
        {
            MemberInfo[] mis = null;

            // If a type's full name contains "Interop", mis stays null and the type adds no
            // members.
            if (type.FullName.IndexOf("Interop") == -1)
                mis = type.GetMembers(BindingFlags.Public | BindingFlags.Instance
                    | BindingFlags.Static | BindingFlags.DeclaredOnly);

            if (mis == null)
                return;

            PropertyProxy newMember;

            foreach (MemberInfo mi in mis)
            {
                if (isAllowed(mi))
                {
                    newMember = null;

                    if (Localize && isLocalizable(mi))
                    {
                        newMember = new PropertyDescriptor(mi);                      

                        // Duplicates are detected with ArrayList.IndexOf, that is, with the
                        // entries' own Equals. The first entry added wins.
                        if (!findLocalizableMember(newMember))
                            m_listLocalizableMethods.Add(newMember);
                    }
                    else
                    {
                        newMember = new PropertyProxy(mi);                      

                        if (!findMember(newMember))
                            m_listMethods.Add(newMember);
                    }
                }//if(isAllowed...)
            }//foreach MemberInfo...
        }      

        /// <summary>
        /// Builds a flat, base-first list: it collects the chain from the type upward, reverses it,
        /// and builds each type with localization off. Every allowed member therefore lands in
        /// DefaultProperties and LocalizableProperties stays empty. ClassValidator uses this to
        /// build its exclusion list.
        /// </summary>
        public void buildPropertiesStartingWithBaseClass()
        {
	        checkType();
            
            m_listMethods.Clear();
	        m_listLocalizableMethods.Clear();

            ArrayList typeList = new ArrayList();
            Type type = m_type;
            
            while( !PropertyUtilities.isSystemType(type) )
            {
                typeList.Add(type);
                type = type.BaseType;
            }

            // Base classes go first. When Equals treats a derived member as equal to a base member
            // already added, the base class entry is the one kept.
            typeList.Reverse();

            foreach( Type typeInList in typeList )
            {
                buildProperties(typeInList, false);
            }

            m_listMethods.Sort(new MyMemberInfoComparer());
        }

        protected void checkType()
        {
            if (m_type == null)
                throw new InvalidOperationException();
        }

        /// <summary>
        /// True only for members declared directly on the described type, not on its bases.
        /// </summary>
        protected bool isLocalizable(MemberInfo mi)
        {
            if (mi.DeclaringType == m_type)
                return true;
            else
                return false;
        }

        public int findLocalizableMember(MemberInfo mi)
        {
            return findMember(mi, m_listLocalizableMethods);
        }
        public int findMember(MemberInfo mi)
        {
            return findMember(mi, m_listMethods);
        }

        public bool findLocalizableMember(PropertyProxy desc)
        {
            return findMember(desc, m_listLocalizableMethods);
        }

        public bool findMember(PropertyProxy desc)
        {
            return findMember(desc, m_listMethods);
        }

        public int findLocalizableMember(string name)
        {
            return findMember(name, m_listLocalizableMethods);
        }
        public int findMember(string name)
        {
            return findMember(name, m_listMethods);
        }

        bool findMember(PropertyProxy desc, ArrayList list)
        {
            int index = list.IndexOf(desc);
            return index >= 0;
        }

        /// <summary>
        /// Linear scan that returns the first index whose Method equals name, or -1. Every entry
        /// must be a PropertyProxy, since the as-cast yields null otherwise.
        /// </summary>
        int findMember(string name, ArrayList list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                PropertyProxy desc = list[i] as PropertyProxy;

                if (desc.Method == name)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Matches only when the name is equal and the member's declaring type, or one of its
        /// non-system bases, has the entry's DeclaringType as its full name. For example, an entry
        /// (Name, A) matches a Name member declared on C when C derives from B and B from A.
        /// </summary>
        int findMember(MemberInfo mi, ArrayList list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                PropertyProxy desc = list[i] as PropertyProxy;

                if (desc.Method == mi.Name && isDerivedFrom(mi.DeclaringType, desc))
                    return i;
            }

            return -1;
        }

        protected bool isDerivedFrom(Type type, PropertyProxy prop)
        {
            return ClassValidator.isDerivedFrom(type, prop);
        }
        #endregion

        #region more static member functions

        /// <summary>
        /// Loads the shared validator if needed. Returns false when no validator is available;
        /// otherwise the validator decides and writes its reason into message.
        /// </summary>
        public static bool isExportable(Type type, ref string message)
        {
            getValidator();           

            if (m_validator == null)
                return false;

            return m_validator.isTypeExportable(type, ref message);
        }

        #endregion

        /// <summary>
        /// Rejects members that PropertyProxy.IsValid refuses. With no validator, everything else
        /// is allowed. When the member matches an exclusion, it is rejected only if the described
        /// type or one of its non-system bases has the exclusion's DeclaringType name. Only the
        /// first matching exclusion entry is examined.
        /// </summary>
        protected bool isAllowed(MemberInfo mi)
        {
            if(!PropertyProxy.IsValid(mi))
                return false;

            getValidator();
            
            if (m_validator == null)
                return true;

            int index = m_validator.findExcludedMember(mi);

            if (index < 0)
                return true;

            PropertyProxy exclude = m_validator.getExcludedMember(index);

            Type type = m_type;

            while (type != null && !PropertyUtilities.isSystemType(type))
            {
                if (type.FullName == exclude.DeclaringType)
                    return false;

                type = type.BaseType;
            }

            return true;
        }

        /// <summary>
        /// Shared by every ClassDescriptor and loaded once. Exceptions raised while loading it
        /// propagate out of isAllowed and isExportable.
        /// </summary>
        static ClassValidator m_validator;

        /// <summary>
        /// Returns at once when a validator is already present. Whether a failed load is retried on
        /// the next call depends on what ClassValidator.initialize left in the ref argument.
        /// </summary>
        protected static void getValidator()
        {
            if (m_validator != null)
                return;

            ClassValidator.initialize(ref m_validator);
        }

        public string StorageName()
        {
            return PropertyUtilities.getStorageName(m_type);
        }

        /// <summary>
        /// Opens the storage file for the type, deserializes a ClassDescriptor from it and attaches
        /// the given Type. A missing file throws: FileNotFoundException with the type's full name
        /// on the long-path branch, or the FileStream constructor's own exception otherwise.
        /// </summary>
        public static ClassDescriptor read(Type type)
        {
            string filename = PropertyUtilities.getStorageName(type);

            FileStream fs = null;

            // Paths longer than 260 characters use the Win32 extended-length prefix "\\?\", which
            // requires a fully qualified path. They are opened through CreateFile and then wrapped
            // in a FileStream.
            if (filename.Length > 260)
            {
                string absolutePath = @"\\?\" + filename;
                SafeFileHandle handle = CreateFile(absolutePath, 0x80000000, 1, IntPtr.Zero, 3, 0, IntPtr.Zero);
                if (handle.IsInvalid)
                    throw new FileNotFoundException(type.FullName, filename);

                fs = new FileStream(handle, FileAccess.Read);
            }
            else
                fs = new FileStream(filename, FileMode.Open, FileAccess.Read);

            using (fs)
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ClassDescriptor));

                ClassDescriptor cd = serializer.Deserialize(fs) as ClassDescriptor;

                // m_type is not serialized, since ClassType is XmlIgnore and has no setter, so it
                // must be restored here.
                cd.m_type = type;

                return cd;
            }
        }

        /// <summary>
        /// Does nothing when the list already exists, for example after deserialization. For C
        /// deriving from B, where B's base counts as a system type, the list becomes C's full name
        /// followed by B's.
        /// </summary>
        protected void getTypeStrings(Type type)
        {
            if (m_typeStrings != null) return;

            m_typeStrings = new ArrayList();

            while (type != null && !PropertyUtilities.isSystemType(type))
            {
                m_typeStrings.Add(type.FullName);
                type = type.BaseType;
            }
        }

        /// <summary>
        /// Orders PropertyProxy entries by Method. Items of another type, or a null Method on the
        /// left, cause an exception.
        /// </summary>
        internal class MyMemberInfoComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                return (x as PropertyProxy).Method.CompareTo((y as PropertyProxy).Method);
            }
        }

        /// <summary>
        /// Orders Type objects by FullName with culture-sensitive string comparison.
        /// </summary>
        internal class MyTypeComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                Type typeX = x as Type;
                Type typeY = y as Type;

                return typeX.FullName.CompareTo(typeY.FullName);
            }
        }
    }
}
