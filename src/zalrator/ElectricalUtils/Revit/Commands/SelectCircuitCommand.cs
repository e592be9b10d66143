/*
 * Ribbon command that adds to the selection the elements connected to the selected ones; with
 * Shift or Ctrl it goes on to reconnect their circuits by picked points.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ElectricalSystemCommands;

namespace zalrator.ElectricalUtils.Revit.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class SelectCircuitCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            new CircuitPanelCommand(commandData.Application).SelectConnectedElements();

            return Result.Succeeded;
        }
    }
}
