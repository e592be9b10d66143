/*
 * Runs Revit's switch system command from the ribbon, ignoring whether an item was found.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace zalrator.ElectricalUtils.Automation.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class CommandSwitch : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            RevitAutomation.SwitchCommand();

            return Result.Succeeded;
        }
    }
}
