/*
 * Runs the plug-in's commands the way a user would type them, against a drawing built in the test.
 * Drawing.Type feeds the listed inputs to a command and returns everything the command printed.
 * Some commands also write files, either beside the plug-in or at a fixed path. Those tests delete
 * the files first, so that each assertion can only pass on output from the current run.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.RalteLix.PropertyManagement;
using AcPropertyManagement.Tests.DatabaseServices;
using Xunit;

namespace AcPropertyManagement.Tests
{
    /// <summary>
    /// The plug-in's typed commands, on a stand-in drawing.
    /// </summary>
    public class PluginCommandTests
    {
        /// <summary>
        /// A fresh plug-in instance per test, as xUnit creates a new test class instance for each
        /// fact.
        /// </summary>
        private readonly AecObjCompareTest m_plugin = new AecObjCompareTest();
        /// <summary>
        /// The folder holding the plug-in assembly, where it looks for extra providers and writes
        /// reverse descriptors.
        /// </summary>
        private static readonly string s_installFolder = Path.GetDirectoryName(typeof(AecObjCompareTest).Assembly.Location);

        [Fact]
        public void InitializeLoadsTheCustomProvidersBesideThePlugin()
        {
            m_plugin.Initialize();

            string expected = Path.Combine(s_installFolder, "AcCustomPropertyManagement.dll");
            // The custom providers must be loaded from the plug-in's own folder, not merely by
            // name from elsewhere.
            Assert.Contains(AppDomain.CurrentDomain.GetAssemblies(), a => a.GetName().Name == "AcCustomPropertyManagement" && a.Location == expected);
        }

        [Fact]
        public void ReportDocumentsEachExportableTypeOfThePickedObjectsAssembly()
        {
            Database db = Drawing.New();
            ObjectId line = Drawing.AddLine(db, 0, 0, 3, 4);
            // Removing the stored descriptor forces Report to write it anew, so the later read
            // proves the command produced it.
            File.Delete(PropertyUtilities.getStorageName(typeof(Line)));

            string printed = Drawing.Type(m_plugin.Report, line);

            // Each printed line ends with "\n", so the expected texts include it.
            Assert.Contains("Documenting Line...\n", printed);
            // Types outside the allowed namespaces are named and skipped rather than documented.
            Assert.Contains("Skipping Point3d - not allowed for namespace Geometry\n", printed);
            Assert.Contains("Skipping Editor - invalid namespace\n", printed);
            // Clearing the caches makes the following read load the descriptor from what Report
            // stored, not from memory.
            CacheManager.clearAll();
            ClassDescriptor cd = ClassDescriptor.read(typeof(Line));
            Assert.Contains(cd.LocalizableProperties.Cast<PropertyDescriptor>(), pd => pd.Name == "Length");
        }

        [Fact]
        public void ReportByAssemblyDocumentsTheTypedAssembly()
        {
            Drawing.New();
            // OpenMode's stored descriptor is deleted so the assembly report must recreate it.
            File.Delete(PropertyUtilities.getStorageName(typeof(OpenMode)));

            // ReportByAssembly takes an assembly path as input instead of a picked object.
            string printed = Drawing.Type(m_plugin.ReportByAssembly, Path.Combine(s_installFolder, "acdbmgd.dll"));

            Assert.Contains("Documenting OpenMode...\n", printed);
            // The rewritten enum descriptor is expected to hold two enumerations.
            Assert.Equal(2, EnumerationDescriptor.read(typeof(OpenMode)).Enumerations.Count);
            // With no path typed, the command ends by printing "Invalid input".
            Assert.EndsWith("Invalid input", Drawing.Type(m_plugin.ReportByAssembly));
            Type[] types = typeof(InteropMarker).Assembly.GetTypes();
            // The last type in the test assembly is expected among the skipped ones when that
            // assembly is reported.
            Assert.Contains("Skipping " + types[types.Length - 1].Name, Drawing.Type(m_plugin.ReportByAssembly, types[0].Assembly.Location));
        }

        [Fact]
        public void ReverseReportWritesTheValidatorAndReverseDescriptors()
        {
            Database db = Drawing.New();
            ObjectId line = Drawing.AddLine(db, 0, 0, 3, 4);
            string folder = Path.Combine(s_installFolder, "Reverse_Properties");
            // Emptying the folder ensures the files checked below come from this run.
            foreach (string file in Directory.GetFiles(folder))
                File.Delete(file);

            Assert.Contains("Reverse Documenting assembly", Drawing.Type(m_plugin.ReverseReport, line));

            string validator = File.ReadAllText(Path.Combine(folder, "AcClassValidator.xml"));
            // The validator must list the GeometricExtents method and a Modeler namespace entry.
            Assert.Contains("Method=\"GeometricExtents\"", validator);
            Assert.Contains("<NamespaceDescriptor Namespace=\"Modeler\">", validator);
            // Each reverse-documented class gets a file named after its full type name with a
            // ".reverse.xml" suffix.
            Assert.True(File.Exists(Path.Combine(folder, "Autodesk.AutoCAD.DatabaseServices.Line.reverse.xml")));
        }

        [Fact]
        public void CompareTellsWhetherEachPropertyIsTheSame()
        {
            Descriptors.Write(typeof(Line), typeof(Curve));
            Database db = Drawing.New();
            ObjectId first = Drawing.AddLine(db, 0, 0, 3, 4);
            // From (1,1) to (4,5) the sides are 3 and 4, giving length 5, equal to the first line,
            // although the position differs.
            ObjectId sameLength = Drawing.AddLine(db, 1, 1, 4, 5);
            // From (0,0) to (1,0) the length is 1, unlike the first line's 5.
            ObjectId shorter = Drawing.AddLine(db, 0, 0, 1, 0);

            Assert.Contains("Line: Length: same.\n", Drawing.Type(m_plugin.Compare, first, sameLength));
            Assert.Contains("Line: Length: different.\n", Drawing.Type(m_plugin.Compare, first, shorter));
            Descriptors.Write(typeof(Note));
            // Both notes have null Text, and the first has Parts 0, so reading its Share divides
            // 12 by zero.
            string notes = Drawing.Type(m_plugin.Compare, Drawing.Add(db, new Note()), Drawing.Add(db, new Note { Parts = 1 }));
            Assert.Contains("Note: Text: same.\n", notes);
            // A property that throws on either object is reported as "exception" instead of
            // failing the command.
            Assert.Contains("Note: Share: exception.\n", notes);
            // Empty input at the first prompt ends the command without a second prompt.
            Assert.Equal("First object to compare: ", Drawing.Type(m_plugin.Compare, ""));
            // An input that picks no second object stops the command right after its second
            // prompt.
            Assert.Equal("First object to compare: Second object to compare: ", Drawing.Type(m_plugin.Compare, first, "FFFF"));
        }

        [Fact]
        public void GeneratePropertyXlsWritesTheDocumentedProperties()
        {
            Descriptors.Write(typeof(Line), typeof(Curve), typeof(OpenMode));
            Drawing.New();
            // The command writes to this fixed path, so an old file would let the assertions pass
            // without a new run.
            File.Delete(@"C:\GeneratePropertyXLS.txt");

            Drawing.Type(m_plugin.GeneratePropertyXLS);

            string[] rows = File.ReadAllLines(@"C:\GeneratePropertyXLS.txt");
            // The first row is the tab-separated header.
            Assert.StartsWith("Type\tFullClass\t", rows[0]);
            // A class row carries the type, display names, descriptor fields and the property's
            // CLR type, all tab-separated.
            Assert.Contains("Class\tAutodesk.AutoCAD.DatabaseServices.Line\t*Line\t\t0\tLength\t**Length\t*Length\t\t0\tInclude\tLength\tSystem.Double\tLength\tTrue", rows);
            // Enum members are written as rows starting with "Enum" and their type's full name.
            Assert.Contains(rows, row => row.StartsWith("Enum\tAutodesk.AutoCAD.DatabaseServices.OpenMode\t") && row.Contains("\tForWrite\t"));
        }

        [Fact]
        public void PerformanceTuneDrawingCompareTimesBothWaysOfOpening()
        {
            Database db = Drawing.New();
            Drawing.AddLine(db, 0, 0, 3, 4);
            // Two lines give the comparison something to open in both ways being timed.
            Drawing.AddLine(db, 0, 0, 1, 0);

            // The printed text must be a single line with both timings as whole milliseconds.
            Assert.Matches(new Regex("^\nMilliseconds: Old [0-9]+ \tNew [0-9]+$"), Drawing.Type(m_plugin.PerformanceTuneDrawingCompare));
        }
    }
}
