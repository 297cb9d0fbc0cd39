using System.Collections;

using Autodesk.AutoCAD.Runtime;

namespace Autodesk.RalteLix.PropertyManagement
{
	/// <summary>
	/// Interface for all property descriptions.
	/// </summary>
	public interface IPropertyDescriptor
	{
		/// <summary>
		///  Returns the value for a given target object.
		/// </summary>
		object getValue(object obj);

		/// <summary>
		/// The name of the property.
		/// </summary>
		string Name
		{
			get;set;
		}
	
		/// <summary>
		/// The display name of the property.
		/// </summary>
		string DisplayName
		{
			get;set;
		}

		/// <summary>
		/// The description of the property.
		/// </summary>
		string Description
		{
			get;set;
		}

		/// <summary>
		/// The name of the return type of the property.
		/// </summary>
		string ReturnType
		{
			get;set;
		}

		/// <summary>
		/// Additional return types.
		/// </summary>
		ArrayList ExplicitReturnTypes
		{
			// Untyped ArrayList, so the element type is not enforced and each reader has to cast.
			get;set;
		}

		/// <summary>
		/// The units type of the property.
		/// </summary>
		BuiltinType UnitType
		{
			// BuiltinType comes from the AutoCAD runtime, which ties every implementation to that
			// assembly.
			get;set;
		}

		string EditorType
		{
			get;set;
		}

		/// <summary>
		/// The method of how this property is to be compared with another
		/// similar properties.
		/// </summary>
		CompareType CompareType
		{
			get;set;
		}
	
		/// <summary>
		/// Returns whether or not this property is to be used in comparison
		/// of its values with another.
		/// </summary>
		bool UsedInCompare
		{
			// Only a getter, unlike CompareType, so callers cannot switch comparison use on or off
			// through this interface.
			get;
		}
	}
}
