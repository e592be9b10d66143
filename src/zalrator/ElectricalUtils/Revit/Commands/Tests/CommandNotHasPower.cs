/*
 * Selects, among the instances found at the last CommandHasPower availability check, those whose
 * electrical connector count does not match their unassigned circuits. Both its availability check
 * and its selection read CommandHasPower.UnusedSystemIds, so they depend on that check having run
 * first.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Linq;

namespace zalrator.ElectricalUtils.Revit.Commands.Tests
{
    [Transaction(TransactionMode.Manual)]
    public class CommandNotHasPower : IExternalCommand, IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication uiapp, CategorySet selectedCategories)
        {
            if (uiapp.ActiveUIDocument == null) return false;
            if (uiapp.ActiveUIDocument.Document == null) return false;
            if (uiapp.ActiveUIDocument.Document.IsFamilyDocument) return false;

            // UnusedSystemIds is null until CommandHasPower.IsCommandAvailable has run at least
            // once, so this command stays unavailable until then.
            if (CommandHasPower.UnusedSystemIds is null)
                return false;

            return CommandHasPower.UnusedSystemIds.Any();
        }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            var uidoc = commandData.Application.ActiveUIDocument;
            var selection = uidoc.Selection;

            // ToList enumerates the stored query again, so circuits are recounted now, over the
            // instances captured at the last check.
            selection.SetElementIds(CommandHasPower.UnusedSystemIds.ToList());

            return Result.Succeeded;
        }
    }
}
