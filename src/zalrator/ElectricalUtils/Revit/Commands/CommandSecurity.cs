/*
 * Ribbon command that creates security circuits for the selection.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.ElectricalUtils.Controllers;

namespace zalrator.ElectricalUtils.Revit.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class CommandSecurity : IExternalCommand
    {
        /// <summary>
        /// The arguments are ignored, and message stays empty, so Revit gets no explanatory text
        /// from this command.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            CreateCircuit.Security();

            // Succeeded is returned whenever Security returns normally.
            return Result.Succeeded;
        }
    }
}
