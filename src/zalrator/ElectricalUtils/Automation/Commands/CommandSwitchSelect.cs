/*
 * Runs the switch disconnect ribbon command and then the switch select command, in that order,
 * each as a blocking call on the ribbon dispatcher; neither result is checked.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace zalrator.ElectricalUtils.Automation.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class CommandSwitchSelect : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            RevitAutomation.SwitchDisconnectCommand();
            RevitAutomation.SwitchSelectCommand();

            return Result.Succeeded;
        }
    }
}
