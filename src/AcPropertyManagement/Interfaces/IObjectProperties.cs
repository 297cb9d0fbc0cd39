/*
 * Declares a contract for one target object's properties: descriptors are gathered into
 * PropertyDescriptors, and each descriptor then serves as the key for reading a value as an
 * object, a raw object or a formatted string.
 */
using System;
using System.Collections;

using Autodesk.AutoCAD.Runtime;

namespace Autodesk.RalteLix.PropertyManagement
{
	/// <summary>
	/// Interface for all object properties.
	/// </summary>
	public interface IObjectProperties
	{
		void collectPropertyDescriptors();

		bool collectValues();

		bool collectProperties();

		object getValue(IPropertyDescriptor propDesc);

		object getRawValue(IPropertyDescriptor propDesc);

		string getFormattedValue(IPropertyDescriptor propDesc);

		string Name { get; set; }

		string DisplayName { get; set; }

		bool AllowNullObjects { get; set; }

		bool ComparablePropertiesOnly { get; set; }

		string ClassTypeName { get; }

		string ClassTypeDisplayName { get; }

		string ClassTypeDescription { get; set; }

		Type ClassType { get; set; }

		object TargetObject { get; set; }

		/// <summary>
		/// Typed as IObjectProperties, so property sets can nest under one another.
		/// </summary>
		IObjectProperties Parent { get; }

		ArrayList PropertyDescriptors { get; }
	}
}
