/*
 * Holds the reflection identity of one property, its member name and declaring type name, and
 * reads the property's value by name through late binding. Equality and hashing use only the
 * member name, so proxies for same-named properties on different types count as equal in lists and
 * dictionaries. The MemberInfo constructor runs initialize, which builds a method descriptor from
 * the member and sets the compare type to Include.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using System.Reflection;


namespace Autodesk.RalteLix.PropertyManagement
{
	public class PropertyProxy
	{
		protected MemberInfo m_memberInfo;

		private string m_method;
		private string m_declaringType;

		protected MethodDescriptor m_internalInfo = new MethodDescriptor();
		private CompareType m_compareType = CompareType.Include;
		private ArrayList m_listOutParams = new ArrayList();

		public PropertyProxy()
		{
		}

		public PropertyProxy(MemberInfo mi)
		{
			m_memberInfo = mi;
			m_method = mi.Name;
			m_declaringType = mi.DeclaringType.FullName;
			initialize();
		}
		[XmlAttribute]
		public string Method
		{
			get
			{
				return m_method;
			}
			set
			{
				m_method = value;
			}
		}
		[XmlAttribute]
		public string DeclaringType
		{
			get
			{
				return m_declaringType;
			}
			set
			{
				m_declaringType = value;
			}
		}
		public virtual object getValue(object obj)
		{
			if (obj == null)
			{
				return null;
			}
			// The lookup uses the runtime type of obj, not DeclaringType. A null obj yields null,
			// while a missing or unreadable property makes InvokeMember throw.
			return obj.GetType().InvokeMember(Method,
				System.Reflection.BindingFlags.GetProperty, null, obj, null);
		}
		[XmlIgnore]
		public CompareType ProxyCompareType
		{
			get
			{
				return m_compareType;
			}
			set
			{
				m_compareType = value;
			}
		}
		public override bool Equals(Object other)
		{
			if (other is PropertyProxy)
			{
				PropertyProxy otherProxy = (PropertyProxy)other;
				//shallow comparison for the moment
				return otherProxy.Method == Method;
			}
			return false;
		}
		public override int GetHashCode()
		{
			//hash based on method alone, preferably because most created through the xml constructor
			return Method.GetHashCode();
		}


		public static bool IsValid(MemberInfo mi)
		{
			MemberTypes memberType = mi.MemberType;
			switch (memberType)
			{
			case MemberTypes.Property:
				PropertyInfo pi = mi as PropertyInfo;
				// Only readable properties are accepted. Fields, methods and write-only properties
				// fall through and return false.
				if (pi.CanRead)
				{
					return true;
				}
				break;
			}
			return false;
		}
		protected void initialize()
		{
			// Replaces the empty descriptor created by the field initializer with one built from
			// the member.
			m_internalInfo = new MethodDescriptor(m_memberInfo);
			switch (m_memberInfo.MemberType)
			{
			case MemberTypes.Property:
				PropertyInfo pi = m_memberInfo as PropertyInfo;
				initialize(pi);
				break;
			}
		}
		protected void initialize(PropertyInfo pi)
		{
			// Property members are treated as instance members, and their compare type is set back
			// to Include.
			m_internalInfo.IsStatic = false;
			//initialize for Xml
			ProxyCompareType = CompareType.Include;
		}
	}
}
