// Stand-in for AutoCAD, not AutoCAD's own code: the COM-side object type the plug-in reads through,
// and the AEC object type whose members REVERSEREPORT excludes.
namespace Autodesk.AutoCAD.Interop.Common
{
    /// <summary>
    /// Empty, unlike AutoCAD's IAcadObject.
    /// </summary>
    public interface IAcadObject
    {
    }
}

namespace Autodesk.Aec.DatabaseServices
{
    public class Geo : Autodesk.AutoCAD.DatabaseServices.Entity
    {
    }
}
