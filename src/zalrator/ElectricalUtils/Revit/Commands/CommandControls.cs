/*
 * Ribbon command that creates controls circuits for the selection.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.ElectricalUtils.Controllers;

namespace zalrator.ElectricalUtils.Revit.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class CommandControls : IExternalCommand
    {
        /// <summary>
        /// None of the three arguments is read, and message is never assigned, so no failure text
        /// can reach Revit from here.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            CreateCircuit.Controls();

            // The command reports success unconditionally once Controls returns normally.
            return Result.Succeeded;
        }
    }
}
