// Compile stand-in for Revit's RevitAPIUI.dll (Revit 2025 and later), which can't be had outside
// Revit: only what Bridge calls, under the host's names. Bodies do nothing; Revit loads the real one.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI;

public class UIApplication
{
    public UIDocument ActiveUIDocument { get; }
    public ApplicationServices.Application Application { get; }
}

public class UIDocument
{
    public Document Document { get; }
}
