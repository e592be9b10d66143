/*
 * Ribbon command that creates power circuits for the selection through Revit's own power
 * command, or connects existing circuits to a picked panel.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.ElectricalUtils.Controllers;

namespace zalrator.ElectricalUtils.Revit.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class CommandPower : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            CreateCircuit.Power();

            return Result.Succeeded;
        }
    }
}
