/*
 * Basic property descriptor holding names, type and unit data, editor and compare settings. The
 * display name falls back to Name when empty, and the description falls back to the display name.
 * Values come from an optional IPropertyValueProvider. Equality and hashing use Name alone, so
 * descriptors with the same internal name count as one in lists and hash-based collections.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace Autodesk.RalteLix.PropertyManagement
{
    public class SimplePropertyDescriptor : IPropertyDescriptor
    {
        protected string m_name = string.Empty;
        protected string m_localName = string.Empty;
        protected string m_localDescription = string.Empty;
        protected string m_returnType = string.Empty;
        protected ArrayList m_explicitReturnTypes = new ArrayList();
        protected BuiltinType m_unitType;
        protected string m_editorType = UserInterfaceEditorType.Unspecified.ToString();
        protected CompareType m_compareType = CompareType.Include;
        /// <summary>
        /// Null until assigned. While it is null, getValue returns null.
        /// </summary>
        protected IPropertyValueProvider m_valueProvider;

        protected SimplePropertyDescriptor()
        {
        }

        public SimplePropertyDescriptor(string internalName)
        {
            // Goes through the virtual setter, so a derived override of Name runs before the
            // derived constructor body.
            Name = internalName;
        }

        public SimplePropertyDescriptor(string internalName, string displayName)
        {
            Name = internalName;
            DisplayName = displayName;
        }

        public SimplePropertyDescriptor(string internalName, string displayName, string description)
        {
            Name = internalName;
            DisplayName = displayName;
            Description = description;
        }

        public virtual string Name
        {
            get
            {
                return m_name;
            }

            set
            {
                m_name = value;
            }
        }

        public virtual string DisplayName
        {
            get
            {
                // For example, with Name "Width" and nothing else set, both DisplayName and
                // Description return "Width". Assigning null to the display name or description
                // makes these getters throw, because they read Length.
                if(m_localName.Length < 1)
                {
                    return Name;
                }
                else
                {
                    return m_localName;
                }
            }

            set
            {
                m_localName = value;
            }
        }

        public virtual string Description
        {
            get
            {
                if (m_localDescription.Length < 1)
                {
                    return DisplayName;
                }
                else
                {
                    return m_localDescription;
                }
            }

            set
            {
                m_localDescription = value;
            }
        }

        public virtual string ReturnType
        {
            get
            {
                return m_returnType;
            }

            set
            {
                m_returnType = value;
            }
        }

        [XmlArrayItem(Type=typeof(string))]
        public virtual ArrayList ExplicitReturnTypes
        {
            get
            {
                return m_explicitReturnTypes;
            }

            set
            {
                m_explicitReturnTypes = value;
            }
        }

        public virtual BuiltinType UnitType
        {
            get
            {
                return m_unitType;
            }

            set
            {
                m_unitType = value;
            }
        }

        public virtual string EditorType
        {
            get
            {
                return m_editorType;
            }

            set
            {
                m_editorType = value;
            }
        }

        public virtual CompareType CompareType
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

        [XmlIgnore]
        public virtual bool UsedInCompare
        {
            get
            {
                // Derived from CompareType through PropertyUtilities.usedInCompare, so it is not
                // serialized.
                return PropertyUtilities.usedInCompare(this.CompareType);
            }
        }

        /// <summary>
        /// Passes obj unchanged to the provider. Reads the virtual ValueProvider, so a derived
        /// override decides the source.
        /// </summary>
        public object getValue(object obj)
        {
            if(ValueProvider != null)
            {
                return ValueProvider.getPropertyValue(obj);
            }
            else
                return null;
        }

        public virtual IPropertyValueProvider ValueProvider
        {
            get
            {
                return m_valueProvider;
            }

            set
            {
                m_valueProvider = value;
            }
        }

        public override bool Equals(Object other)
        {
            // Any IPropertyDescriptor with the same Name is equal, even if it is of a different
            // class or its other settings differ.
            if(other is IPropertyDescriptor)
            {
                IPropertyDescriptor otherDesc = other as IPropertyDescriptor;
                return otherDesc.Name == this.Name;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Name must be non-null here, or hashing throws. Hashing by Name matches Equals.
            return this.Name.GetHashCode();
        }
    }
}
