/*
 * Builds export metadata for a reflected member. For properties it records the return type's full
 * name and marks the member non-static. It then derives return-type hints for AutoCAD ObjectId
 * results, and an editor type and unit type from the property type and name. The MemberInfo
 * constructor runs these steps in order, and the order matters: the hint step reads the return
 * type that the property step sets. The parameterless constructor leaves the defaults for
 * deserialization to fill.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Xml.Serialization;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.RalteLix.PropertyManagement
{    
    public class MethodDescriptor
    {
        protected MemberInfo m_memberInfo;
        protected BuiltinType m_unitType;
        protected bool m_isStatic;
        protected string m_returnType = string.Empty;
        protected ArrayList m_explicitReturnTypes = new ArrayList();
        /// <summary>
        /// Stays Unspecified for types that no branch below matches, such as float, byte, or a
        /// double whose name matches no keyword.
        /// </summary>
        protected string m_editorType = UserInterfaceEditorType.Unspecified.ToString();

        #region Constructor
        public MethodDescriptor()
        {
        }
        public MethodDescriptor(MemberInfo mi)
        {
            m_memberInfo = mi;
            initialize();
        }
        #endregion

        #region Properties
        [XmlAttribute]
        public bool IsStatic
        {
            get { return m_isStatic; }
            set { m_isStatic = value; }
        }

        public string ReturnType
        {
            get { return m_returnType; }
            set { m_returnType = value; }
        }

        [XmlArrayItem(Type = typeof(string))]
        public ArrayList ExplicitReturnTypes
        {
            get { return m_explicitReturnTypes; }
            set { m_explicitReturnTypes = value; }
        }

        public BuiltinType UnitType
        {
            get { return m_unitType; }
            set { m_unitType = value; }
        }

        public string EditorType
        {
            get { return m_editorType; }
            set { m_editorType = value; }
        }
        #endregion

        protected void initialize()
        {
            MemberTypes mt = m_memberInfo.MemberType;

            // For non-properties m_returnType stays empty, so no explicit return type is added and
            // no editor is chosen.
            if (mt == MemberTypes.Property)
            {
                PropertyInfo pi = m_memberInfo as PropertyInfo;
                initialize(pi);
            }

            initializeExplicitReturnTypes();
            initializeUnitAndEditor();
        }

        protected void initialize(PropertyInfo pi)
        {
            // Always false for properties, whatever their accessors are.
            IsStatic = false;
            m_returnType = pi.PropertyType.FullName;
        }

        protected void initializeUnitAndEditor()
        {
            PropertyInfo pi = m_memberInfo as PropertyInfo;

            if (pi == null) return;

            // The first matching branch wins. Boolean gives the Boolean editor, enums give
            // ComboList, signed and unsigned 16-, 32- and 64-bit integers give Integer or
            // UnsignedInteger, and string gives String.
            if (pi.PropertyType == typeof(System.Boolean) || pi.PropertyType == typeof(Boolean))
                m_editorType = UserInterfaceEditorType.Boolean.ToString();
            else if (ClassValidator.isEnumeration(pi.PropertyType))
                m_editorType = UserInterfaceEditorType.ComboList.ToString();             
            else if (pi.PropertyType == typeof(System.Int32) || pi.PropertyType == typeof(System.Int64) 
                || pi.PropertyType == typeof(System.Int16) || pi.PropertyType == typeof(Int32) || pi.PropertyType == typeof(Int64))
                m_editorType = UserInterfaceEditorType.Integer.ToString();
            else if(pi.PropertyType == typeof(System.UInt32) || pi.PropertyType == typeof(System.UInt64) 
                || pi.PropertyType == typeof(System.UInt16) || pi.PropertyType == typeof(UInt32) || pi.PropertyType == typeof(UInt64))
                m_editorType = UserInterfaceEditorType.UnsignedInteger.ToString();
            else if(pi.PropertyType == typeof(System.String))
                m_editorType = UserInterfaceEditorType.String.ToString();
            else if(pi.PropertyType == typeof(System.Double))
            {
                // For doubles, case-sensitive name fragments are checked in order, and both unit
                // and editor become the matched BuiltinType. For example, "AngleArea" becomes Area
                // because Area is tested first, and "BaseHeight" becomes Length. Any name
                // containing "Run" also counts as Length.
                if (m_memberInfo.Name.Contains("Area"))
                {
                    m_unitType = BuiltinType.Area;
                    m_editorType = BuiltinType.Area.ToString();
                }
                else if (m_memberInfo.Name.Contains("Volume"))
                {
                    m_unitType = BuiltinType.Volume;
                    m_editorType = BuiltinType.Volume.ToString();
                }
                else if (m_memberInfo.Name.Contains("Angle") || m_memberInfo.Name.Contains("Angular") || m_memberInfo.Name.Contains("Rotation"))
                {
                    m_unitType = BuiltinType.Angle;
                    m_editorType = BuiltinType.Angle.ToString();
                }
                else if (m_memberInfo.Name.Contains("Length") || m_memberInfo.Name.Contains("Height") || m_memberInfo.Name.Contains("Depth")
                    || m_memberInfo.Name.Contains("Diameter") || m_memberInfo.Name.Contains("Distance") || m_memberInfo.Name.Contains("Offset")
                    || m_memberInfo.Name.Contains("Offset") || m_memberInfo.Name.Contains("Perimeter") || m_memberInfo.Name.Contains("Radius")       
                    || m_memberInfo.Name.Contains("Rise") || m_memberInfo.Name.Contains("Run") || m_memberInfo.Name.Contains("Width"))
                {
                    m_unitType = BuiltinType.Length;
                    m_editorType = BuiltinType.Length.ToString();
                }
                return;
            }
        }

        protected void initializeExplicitReturnTypes()
        {
            // Return types whose full name starts with "System" never get hints.
            if (m_returnType.StartsWith("System"))
                return;

            string typeName = string.Empty;

            if (m_returnType == typeof(ObjectId).FullName)
            {
                // A StyleId property gets its reflected type's full name plus "Style". For
                // example, StyleId on N.Wall gives "N.WallStyle". Other ObjectId and
                // ObjectIdCollection results get the placeholder text instead.
                if (m_memberInfo.Name == "StyleId")
                    typeName = string.Format("{0}{1}", m_memberInfo.ReflectedType.FullName, "Style");
                else
                    typeName = "Insert full name of desired type";
            }
            else if (m_returnType == typeof(ObjectIdCollection).FullName)
                typeName = "Insert full name of desired type";            

            if (typeName != null && typeName != string.Empty)
                m_explicitReturnTypes.Add(typeName);
        }
    }
}
