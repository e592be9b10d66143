/*
 * Toggles the Revit UI theme: Dark becomes Light, and any other current theme becomes Dark. The
 * command reads no document and makes no model change.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace zalrator.ElectricalUtils.Revit.Commands.Tests
{
    [Transaction(TransactionMode.Manual)]
    public class CommandTheme : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIThemeManager.CurrentTheme = UIThemeManager.CurrentTheme == UITheme.Dark
                ? UITheme.Light
                : UITheme.Dark;

            return Result.Succeeded;
        }
    }
}
