/*
 * Ribbon command that tags, in the active view, the selected elements that have piping connectors.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ElectricalSystemCommands;

namespace zalrator.ElectricalUtils.Revit.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class TagCircuitCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            new ConnectedElementTagger(commandData.Application).TagConnectedElements();

            return Result.Succeeded;
        }
    }
}
