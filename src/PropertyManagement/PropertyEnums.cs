using System;
using System.Runtime.CompilerServices;

[assembly: CLSCompliant(true)]
namespace Autodesk.RalteLix {
	/// <summary>
	/// valuesAreEqual chooses its double tolerance from this. Angle, Area, Length and Volume each
	/// have their own fuzzy test. Every other member, Unitless included, uses the general fuzzy
	/// comparison with the distance tolerance.
	/// </summary>
	public enum BuiltinType {
		Unitless = 0,
		Weight = 1,
		Length = 2,
		Time = 3,
		Temperature = 4,
		ElectricalCurrent = 5,
		Substance = 6,
		LuminousIntensity = 7,
		Angle = 8,
		SolidAngle = 9,
		Force = 10,
		LuminousFlux = 11,
		Energy = 12,
		Pressure = 13,
		Power = 14,
		ElectricalPotential = 15,
		Illuminance = 16,
		Area = 17,
		Volume = 18,
		ElectricalFrequency = 19,
		MomentOfForce = 20
	}
    
	public enum PropertyCollectionBehaviorType {
		Default = 0,
		Append = 1,
		Override = 2
	}

    /// <summary>
    /// Defines the UI editor used for editing the properties of domain objects.
    /// </summary>
	public enum UserInterfaceEditorType {
        /// <summary>
        /// Unspecified type.
        /// </summary>
        Unspecified = 0,
        /// <summary>
        /// String type.
        /// </summary>
        String = 1,
        /// <summary>
        /// Boolean type.
        /// </summary>
        Boolean = 2,
        /// <summary>
        /// Integer type.
        /// </summary>
        Integer = 3,
        /// <summary>
        /// Unsigned integer type.
        /// </summary>
        UnsignedInteger = 4,
        /// <summary>
        /// List combo editor type.
        /// </summary>
		ComboList = 5,
        /// <summary>
        /// Modifiable combobox editor type.
        /// </summary>
		ComboEdit = 6,
        /// <summary>
        /// Real number editor type.
        /// </summary>
		Real = 7,
        /// <summary>
        /// Length editor type.
        /// </summary>
		Length = 8,
        /// <summary>
        /// Angle editor type.
        /// </summary>
		Angle = 9,
        /// <summary>
        /// Area editor type.
        /// </summary>
		Area = 10,
        /// <summary>
        /// Volume editor type.
        /// </summary>
		Volume = 11
    }
}
