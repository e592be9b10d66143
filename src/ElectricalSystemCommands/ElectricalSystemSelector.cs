/*
 * Finds electrical systems of one ElectricalSystemType through ElectricalSystemCollector, orders
 * them by OriginUtils.GetLength and returns their ids. The fixed-argument wrappers only set a
 * system type and the onlySelected flag. Each forwards either to FindSystems, which leaves the
 * user's selection as it is, or to SelectSystems, which also replaces the selection with the
 * result. Both read the active document and selection of the passed UIApplication, so a document
 * must be open.
 */
using Autodesk.Revit.DB.Electrical;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using zalrator.ElectricalUtils.Extensions;
using ElementId = Autodesk.Revit.DB.ElementId;

namespace ElectricalSystemCommands
{
    class ElectricalSystemSelector
    {
        public static IList<ElementId> GetElectricalSystems(UIApplication uiapp) => FindSystems(uiapp, ElectricalSystemType.PowerCircuit, false);

        public static IList<ElementId> SelectElectricalSystems(UIApplication uiapp) => SelectSystems(uiapp, ElectricalSystemType.PowerCircuit, false);

        public static IList<ElementId> SelectDataSystems(UIApplication uiapp) => SelectSystems(uiapp, ElectricalSystemType.Data, false);

        public static IList<ElementId> SelectTelephoneSystems(UIApplication uiapp) => SelectSystems(uiapp, ElectricalSystemType.Telephone, false);

        public static IList<ElementId> SelectSecuritySystems(UIApplication uiapp) => SelectSystems(uiapp, ElectricalSystemType.Security, false);

        public static IList<ElementId> SelectFireAlarmSystems(UIApplication uiapp) => SelectSystems(uiapp, ElectricalSystemType.FireAlarm, false);

        public static IList<ElementId> SelectNurseCallSystems(UIApplication uiapp) => SelectSystems(uiapp, ElectricalSystemType.NurseCall, false);

        public static IList<ElementId> SelectControlsSystems(UIApplication uiapp) => SelectSystems(uiapp, ElectricalSystemType.Controls, false);

        public static IList<ElementId> SelectCommunicationSystems(UIApplication uiapp) => SelectSystems(uiapp, ElectricalSystemType.Communication, false);

        /// <summary>
        /// These two wrappers differ from the ones above only in passing true for onlySelected.
        /// </summary>
        public static IList<ElementId> GetElectricalSystemsIncludingHidden(UIApplication uiapp) => FindSystems(uiapp, ElectricalSystemType.PowerCircuit, true);

        public static IList<ElementId> SelectElectricalSystemsIncludingHidden(UIApplication uiapp) => SelectSystems(uiapp, ElectricalSystemType.PowerCircuit, true);

        public static IList<ElementId> SelectSystems(UIApplication uiapp, ElectricalSystemType electricalSystemType, bool onlySelected = false)
        {
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Selection selection = uidoc.Selection;

            // The search runs before SetElementIds, so the collector sees the selection the user
            // had, not the result. An empty result clears the selection.
            var ids = FindSystems(uiapp, electricalSystemType, onlySelected);
            selection.SetElementIds(ids);

            return ids;
        }

        public static IList<ElementId> FindSystems(UIApplication uiapp, ElectricalSystemType electricalSystemType, bool onlySelected = false)
        {
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;
            Selection selection = uidoc.Selection;

            ElectricalSystemCollector collector = new ElectricalSystemCollector();
            // The current selection ids are always passed, whatever onlySelected is, and the last
            // argument is always false.
            var familyInstances = collector.GetOrderedUnsystemedInstances(doc, selection.GetElementIds(), electricalSystemType, onlySelected, false);

            // Systems with equal GetLength values keep the collector's order, because OrderBy is a
            // stable sort.
            return familyInstances.OrderBy(OriginUtils.GetLength).Select(e => e.Id).ToList();
        }
    }
}
