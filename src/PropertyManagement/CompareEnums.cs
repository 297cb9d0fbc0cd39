using System.CodeDom;
using System.Runtime.CompilerServices;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Autodesk.RalteLix.PropertyManagement {
    /// <summary>
    ///  Indicates whether the property, or properties, is not applicable to the objects(s) that the property represents, if the values of objects(s) are not equal, or if the values of the objects(s) are equal.
    /// </summary>
    public enum CompareState {
        /// <summary>
        /// Indicates the objects(s) do not reference values that are equal.
        /// </summary>
        NotEqual = 0,
        /// <summary>
        /// Indicates the objects(s) reference values that are equal.
        /// </summary>
        Equal = 1,
        /// <summary>
        /// Indicates the objects(s) values are present only on a single item.
        /// </summary>
        Present = 2,
        /// <summary>
        /// Indicates the compare state is not applicable.
        /// </summary>
        NotApplicable = 3
    }
    
    
	/// <summary>
	/// Only Include and Include_NoProperties make a member take part in a comparison, as
	/// PropertyUtilities.usedInCompare checks. Proxy, Exclude and InternalUseOnly are all left out.
	/// </summary>
	public enum CompareType {
		Proxy = 0,
		Exclude = 1,
		Include = 2,
		Include_NoProperties = 3,
		InternalUseOnly = 4
	}
}
