/*
 * Compares doubles with fixed absolute tolerances: 1e-6 for distances, areas and volumes, and 1e-8
 * for angles.
 */
using System;

namespace Autodesk.RalteLix.PropertyManagement
{
    class EqualityUtility
    {
        public static double DistanceTolerance
        {
            get { return 1e-6; }
        }

        public static double AngleTolerance
        {
            get { return 1e-8; }
        }

        public static bool FuzzyEqualDistances(double value1, double value2)
        {
            return FuzzyEqualValues(value1, value2, DistanceTolerance);
        }

        public static bool FuzzyEqualAngles(double value1, double value2)
        {
            return FuzzyEqualValues(value1, value2, AngleTolerance);
        }

        public static bool FuzzyEqualAreas(double value1, double value2)
        {
            return FuzzyEqualDistances(value1, value2);
        }

        public static bool FuzzyEqualVolumes(double value1, double value2)
        {
            return FuzzyEqualDistances(value1, value2);
        }

        /// <summary>
        /// The tolerance is inclusive and absolute, not relative. For example, 1.0 and 1.0000005
        /// differ by 5e-7, which is within 1e-6, so they count as equal. A NaN on either side gives
        /// false.
        /// </summary>
        public static bool FuzzyEqualValues(double value1, double value2, double tolerance)
        {
            return (Math.Abs(value1 - value2) <= tolerance);
        }
    }
}
