/*
 * Declares a contract for building an IPropertyProvider from two objects and a parent provider,
 * and for reporting the factory's behavior and supported types.
 */
using System.Collections;

namespace Autodesk.RalteLix.PropertyManagement
{
	/// <summary>
	/// Interface for creating property providers.
	/// </summary>
	public interface IPropertyProviderFactory
	{
		IPropertyProvider createProvider(object object1, object object2,
			IPropertyProvider parent);

		PropertyCollectionBehaviorType Behavior
		{
			get;
		}

		System.Collections.ArrayList SupportedTypes
		{
			get;
		}
	}
}
