/*
 * Decides whether a type passes a namespace filter. Its dotted full name must contain the
 * configured namespace as a whole segment. The type or one of its base classes must be named in
 * the include list, and none of them may be named in the exclude list. Both lists hold full
 * type-name strings and are serialized as string items next to the namespace attribute. The Add
 * and Remove helpers keep each list free of duplicates.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace Autodesk.RalteLix.PropertyManagement
{
	/// <summary>
	/// This class describes the result of applying the namespace filter to
	/// the advanced properties feature.
	/// </summary>
	public class NamespaceDescriptor
	{
		//the namespace to be filtered
		private string m_namespace;
		//array of classes which derive from the root class are included
		private ArrayList m_includeTypes = new ArrayList();
		//array of classes which derive from the root class are excluded
		private ArrayList m_excludeTypes = new ArrayList();
		public NamespaceDescriptor() 
		{
			// Placeholder name used when no namespace is supplied, for example when the XML
			// serializer creates the object.
			m_namespace = "Undefined_namespace";
		}
		public NamespaceDescriptor(string nameSpace)
		{
			m_namespace = nameSpace;
		}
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
		[XmlArrayItem(typeof(string))]
		public ArrayList IncludeDerivedTypes
		{
			get
			{
				return m_includeTypes;
			}
			set
			{
				m_includeTypes = value;
			}
		}
		[XmlArrayItem(typeof(string))]
		public ArrayList ExcludeDerivedTypes
		{
			get
			{
				return m_excludeTypes;
			}
			set
			{
				m_excludeTypes = value;
			}
		}
		public bool IsAllowed(Type type)
		{
			// All three checks must hold. With an empty include list findType returns -1, so no
			// type is allowed.
			return IsInNamespace(type) &&
				IsDerivedIncludeType(type) &&
				!IsDerivedExcludeType(type);
		}
		public bool IsInNamespace(Type type)
		{
			return IsInNamespace(type.FullName);
		}
		public bool IsInNamespace(string fullname)
		{
			// Matching works on whole segments. For "A.B.C", a namespace of "B" matches but "A.B"
			// does not, and the last segment "C" (the type's own name) also counts.
			string [] str = fullname.Split(new char[]{'.'});
			foreach (string strItem in str)
			{
				if (strItem == m_namespace)
				{
					return true;
				}
			}
			return false;;
		}
		public bool IsDerivedIncludeType(Type type)
		{
			return findType(type, m_includeTypes) >= 0;
		}
		public bool IsDerivedExcludeType(Type type)
		{
			return findType(type, m_excludeTypes) >= 0;
		}
		public bool AddIncludeType(Type type)
		{
			return AddIncludeType(type.FullName);
		}
		public bool AddIncludeType(string fullname)
		{
			return AddType(fullname, m_includeTypes);
		}
		public bool RemoveIncludeType(Type type)
		{
			return RemoveIncludeType(type.FullName);
		}
		public bool RemoveIncludeType(string fullname)
		{
			return RemoveType(fullname, m_includeTypes);
		}
		public bool AddExcludeType(Type type)
		{
			return AddExcludeType(type.FullName);
		}
		public bool AddExcludeType(string fullname)
		{
			return AddType(fullname, m_excludeTypes);
		}
		public bool RemoveExcludeType(Type type)
		{
			return RemoveExcludeType(type.FullName);
		}
		public bool RemoveExcludeType(string fullname)
		{
			return RemoveType(fullname, m_excludeTypes);
		}
		protected bool AddType(string fullname, ArrayList list)
		{
			for (int i = 0; i < list.Count; i++)
			{
				string item = list[i] as string;
				// The duplicate check uses plain string equality, so the list is left unchanged
				// and false is returned when the name is already present.
				if (item == fullname)
				{
					return false;
				}
			}
			list.Add(fullname);
			return true;
		}
		protected bool RemoveType(string fullname, ArrayList list)
		{
			for (int i = 0; i < list.Count; i++)
			{
				string item = list[i] as string;
				if (item == fullname)
				{
					// Only the first matching entry is removed, and false is returned when the
					// name is absent.
					list.RemoveAt(i);
					return true;
				}
			}
			return false;
		}
		private int findType(Type type, ArrayList list)
		{
            for (int i = 0; i < list.Count; i++)
            {
                string item = list[i] as string;
                // The first entry that names the type or any of its ancestors wins, and its index
                // is returned.
                if (isDerivedFrom(type, item))
                {
                    return i;
                }
            }
			return -1;
		}
		protected bool isDerivedFrom(Type type, string fullName)
		{
			// Walks BaseType up to null, so System.Object is compared as well. Names are matched
			// exactly by FullName.
			while (type != null)
			{
				if (type.FullName == fullName)
				{
					return true;
				}
				type = type.BaseType;
			}
			return false;
		}
	}
}
