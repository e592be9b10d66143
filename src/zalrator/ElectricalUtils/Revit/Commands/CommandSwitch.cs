/*
 * Ribbon command that creates a switch system for the selection through Revit's own switch command.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.ElectricalUtils.Controllers;

namespace zalrator.ElectricalUtils.Revit.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class CommandSwitch : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            CreateCircuit.Switch();

            return Result.Succeeded;
        }
    }
}
