/*
 * Describes one readable property and adds localized name and description text to the reflection
 * data inherited from PropertyProxy. Return type, unit and editor details are passed through to
 * the inherited method-descriptor object. The compare setting decides, through PropertyUtilities,
 * whether the property takes part in comparisons.
 */
using System.Xml.Serialization;
using System.Reflection;
using System.Collections;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.RalteLix.PropertyManagement
{
	public class PropertyDescriptor : PropertyProxy, IPropertyDescriptor
	{
		private LocalizableString m_localName = new LocalizableString("localized_property_name");
		private LocalizableString m_localDescription = new LocalizableString(string.Empty);

		public PropertyDescriptor()
		{
		}

		public PropertyDescriptor(MemberInfo mi) : base(mi)
		{
			// Replaces the placeholder name text with the localized form of the member name.
			m_localName.LocalText = LocalizableString.localizeName(Method);
		}

		public MethodDescriptor InternalMethodInformation
		{
			get
			{
				return m_internalInfo;
			}
			set
			{
				m_internalInfo = value;
			}
		}
		[XmlIgnore]
		public string Name
		{
			get
			{
				return Method;
			}
			set
			{
				Method = value;
			}
		}
		[XmlIgnore]
		public string DisplayName
		{
			get
			{
				// When no localized name exists, the member name prefixed by "*" is stored and
				// returned, so Method "Layer" yields "*Layer". Because that text is stored, later
				// calls find it non-empty and reuse it.
				if (m_localName.LocalText.Length == 0)
				{
					m_localName.LocalText = "*" + Method;
				}
				return m_localName.LocalText;
			}

			//shouldn't be used, the XML should be responsible for data?
			set
			{
			}
		}

		[XmlIgnore]
		public string Description
		{
			get
			{
				if (m_localDescription.LocalText.Length == 0)
				{
					// Falls back to "*" plus DisplayName, so an unlocalized "Layer" ends up with
					// the description "**Layer".
					m_localDescription.LocalText = "*" + DisplayName;
				}
				return m_localDescription.LocalText;
			}

			set
			{
				m_localDescription.LocalText = value;
			}
		}

		[XmlIgnore]
		public string ReturnType
		{
			get
			{
				// This and the following pass-through properties read m_internalInfo directly. If
				// InternalMethodInformation is set to null, they throw NullReferenceException.
				return InternalMethodInformation.ReturnType;
			}
			set
			{
				InternalMethodInformation.ReturnType = value;
			}
		}
		[XmlIgnore]
		public ArrayList ExplicitReturnTypes
		{
			get
			{
				return InternalMethodInformation.ExplicitReturnTypes;
			}
			set
			{
				InternalMethodInformation.ExplicitReturnTypes = value;
			}
		}
		[XmlIgnore]
		public BuiltinType UnitType
		{
			get
			{
				return InternalMethodInformation.UnitType;
			}
			set
			{
				InternalMethodInformation.UnitType = value;
			}
		}
		[XmlIgnore]
		public string EditorType
		{
			get
			{
				return InternalMethodInformation.EditorType;
			}
			set
			{
				InternalMethodInformation.EditorType = value;
			}
		}
		public CompareType CompareType
		{
			get
			{
				return ProxyCompareType;
			}
			set
			{
				ProxyCompareType = value;
			}
		}
		[XmlIgnore]
		public bool UsedInCompare
		{
			get
			{
				// There is no setter; the value is always derived from CompareType, so the
				// serialized compare setting alone controls it.
				return PropertyUtilities.usedInCompare(this.CompareType);
			}
		}

		public LocalizableString LocalName
		{
			get
			{
				return m_localName;
			}
			set
			{
				m_localName = value;
			}
		}
		public LocalizableString LocalDescription
		{
			get
			{
				return m_localDescription;
			}
			set
			{
				m_localDescription = value;
			}
		}

		public bool isBoolean()
		{
			bool bResult = false;
			// Only PropertyInfo members are checked. A descriptor built with the parameterless
			// constructor has no member and reports false.
			PropertyInfo pi = m_memberInfo as PropertyInfo;
			if (pi != null)
			{
				bResult = PropertyUtilities.isBoolean(pi.PropertyType);
			}
			return bResult;
		}
	}
}
