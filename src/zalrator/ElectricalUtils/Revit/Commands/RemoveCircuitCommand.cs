/*
 * Ribbon command that takes the selected elements out of their circuits; with Shift or Ctrl it
 * only detaches the circuits from their panels.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ElectricalSystemCommands;

namespace zalrator.ElectricalUtils.Revit.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class RemoveCircuitCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            new CircuitPanelCommand(commandData.Application).ResetPanels();

            return Result.Succeeded;
        }
    }
}
