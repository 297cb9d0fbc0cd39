/*
 * Declares a contract for a source holding an indexed set of objects, counted by ObjectCount,
 * whose properties are gathered and compared. objectAt, indexOf and objectPropertiesAt map between
 * positions, objects and each object's property set, while ParentProvider lets providers nest.
 */
using System;
using System.Collections;

using Autodesk.AutoCAD.Runtime;

namespace Autodesk.RalteLix.PropertyManagement
{
	/// <summary>
	/// The interface that defines a property provider.
	/// </summary>
	public interface IPropertyProvider
	{
		bool arePropertiesEquivalent();

		bool collectProperties();

		bool collectValues();

		object objectAt(int index);

		int indexOf(object obj);

		IObjectProperties objectPropertiesAt(int index);

		/// <summary>
		/// Takes a single descriptor, so whether a property can be compared is decided one property
		/// at a time.
		/// </summary>
		bool isValidForCompare(IPropertyDescriptor propDesc);

		string Name
		{
			get;set;
		}
	
		string DisplayName
		{
			get;set;
		}

		string Description
		{
			get;set;
		}

		string ClassTypeName
		{
			get;
		}

		string ClassTypeDisplayName
		{
			get;
		}

		Type ClassType
		{
			get;set;
		}

		PropertyCollectionBehaviorType Behavior
		{
			get;set;
		}

		bool AllowNullObjects
		{
			get;set;
		}

		bool ComparablePropertiesOnly
		{
			get;set;
		}

		bool DifferencesOnly
		{
			get;set;
		}

		bool ExactClassTypeEquivalence
		{
			get;set;
		}

		int ObjectCount
		{
			get;
		}

		ArrayList PropertyDescriptors
		{
			get;
		}

		IPropertyProvider ParentProvider
		{
			get;
		}
	}
}
