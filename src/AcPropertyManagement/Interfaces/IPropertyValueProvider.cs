/*
 * Declares a single method that derives a property value from an object.
 */
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.RalteLix.PropertyManagement
{
	public interface IPropertyValueProvider
	{
		object getPropertyValue(object obj);
	}
}
