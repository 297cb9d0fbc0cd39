/*
 * Runs the host program on typed commands, as a user would, and checks the printed output of
 * drawing, comparing and listing properties, an unknown command, and the final prompt.
 */
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.RalteLix.PropertyManagement;
using Xunit;

namespace AcPropertyManagement.Tests
{
    /// <summary>
    /// The plug-in started by the host and used at its command line, as a user does.
    /// </summary>
    public class HostTests
    {
        [Fact]
        public void TypedCommandsDrawCompareAndListProperties()
        {
            // Without a Point3d descriptor, point properties are listed with no values, as in
            // "*End point:".
            File.Delete(PropertyUtilities.getStorageName(typeof(Point3d)));   // REPORT does not document it
            Descriptors.Write(typeof(Line), typeof(Curve));

            string printed = Drawing.Type(AcadHost.Program.Main,
                "LINE", "0,0,0", "3,4,0", "LINE", "1,1,0", "4,5,0", "LINE", "0,0,0", "1,0,0",
                "compare", "3", "4", "PROPERTIES", "3", "4", "PROPERTIES", "3", "5", "FOO", "QUIT");

            Assert.Contains("Command: Start point: End point: Handle: 5\n", printed);
            Assert.Contains("Line: Length: same.\n", printed);
            Assert.Contains("*Line\n  *End param: 5 | 5\n  *End point:\n  *Length: 5 | 5\n  *Start point:\nEquivalent: yes\n", printed);
            Assert.Contains("  *Length: 5 | 1\n  *Start point:\nEquivalent: no\n", printed);
            Assert.Contains("Command: Unknown command\n", printed);
            // The output ends with the prompt printed just before QUIT is read.
            Assert.EndsWith("Command: ", printed);
        }
    }
}
