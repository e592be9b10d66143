/*
 * Checks the current selection, plus the nested subcomponents of each selected family instance,
 * for electrical circuits. It keeps two id queries in static fields: instances with any electrical
 * system, and instances whose circuit counts don't match their electrical connectors. The
 * availability check fills both fields. Execute here selects the first set and CommandNotHasPower
 * selects the second. The ribbon button is enabled only while some checked instance has a circuit.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.ElectricalUtils.Revit.Commands.Tests
{
    [Transaction(TransactionMode.Manual)]
    public class CommandHasPower : IExternalCommand, IExternalCommandAvailability
    {
        static IEnumerable<ElementId> ElementSelected;
        /// <summary>
        /// A deferred LINQ query over the instance list built at the last availability check, so
        /// each enumeration runs HasElectricalSystems again.
        /// </summary>
        internal static IEnumerable<ElementId> ConnectedElementIds;
        /// <summary>
        /// The same deferred form, filtered by HasUnusedElectricalSystems; it is null until the
        /// first availability check.
        /// </summary>
        internal static IEnumerable<ElementId> UnusedSystemIds;

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var uidoc = commandData.Application.ActiveUIDocument;
            var selection = uidoc.Selection;

            selection.SetElementIds(ConnectedElementIds.ToList());

            return Result.Succeeded;
        }

        public bool IsCommandAvailable(UIApplication uiapp, CategorySet selectedCategories)
        {
            if (uiapp.ActiveUIDocument == null) return false;
            if (uiapp.ActiveUIDocument.Document == null) return false;
            if (uiapp.ActiveUIDocument.Document.IsFamilyDocument) return false;

            var uidoc = uiapp.ActiveUIDocument;
            var doc = uidoc.Document;
            var selection = uidoc.Selection;

            ElementSelected = selection.GetElementIds();

            List<FamilyInstance> familyInstances = selection.GetElementIds()
                .Select(e => doc.GetElement(e))
                .OfType<FamilyInstance>()
                .ToList();

            // Only one level of nesting is added, so subcomponents of subcomponents are not
            // visited.
            List<FamilyInstance> familyInstanceSubComponent = familyInstances
                .SelectMany(f => f.GetSubComponentIds())
                .Select(e => doc.GetElement(e))
                .OfType<FamilyInstance>()
                .ToList();

            familyInstances.AddRange(familyInstanceSubComponent);

            // Both queries are deferred, so the Any below and any later ToList run the predicates
            // again against the document as it is at that moment.
            UnusedSystemIds = familyInstances.Where(HasUnusedElectricalSystems).Select(e => e.Id);
            ConnectedElementIds = familyInstances.Where(HasElectricalSystems).Select(e => e.Id);

            return ConnectedElementIds.Any();
        }

        public bool HasElectricalSystems(FamilyInstance familyInstance)
        {
            var mepModel = familyInstance.MEPModel;
            if (mepModel != null)
            {
                return mepModel.GetElectricalSystems().Any();
            }
            return false;
        }

        /// <summary>
        /// Returns an empty list when there is no MEP model or connector manager, so the caller
        /// counts 0 connectors instead of meeting a null.
        /// </summary>
        private IEnumerable<Connector> GetConnectors(FamilyInstance familyInstance)
        {
            var mepModel = familyInstance.MEPModel;
            if (mepModel is not null)
            {
                var connectorManager = mepModel.ConnectorManager;
                if (connectorManager is not null)
                    return connectorManager.Connectors.OfType<Connector>().Where(c => c.Domain == Domain.DomainElectrical);
            }
            return new List<Connector>();
        }

        public bool HasUnusedElectricalSystems(FamilyInstance familyInstance)
        {
            var mepModel = familyInstance.MEPModel;
            if (mepModel != null)
            {
                var connectors = GetConnectors(familyInstance);
                var assignedElectricalSystems = mepModel.GetAssignedElectricalSystems();
                // True unless the number of all systems minus assigned systems equals the number
                // of electrical connectors. For example, 3 systems, 1 assigned and 2 connectors
                // gives 2 == 2, so false. One system, none assigned and 2 connectors gives 1 != 2,
                // so true.
                return !(mepModel.GetElectricalSystems().Count - assignedElectricalSystems.Count == connectors.Count());
            }
            return false;
        }
    }
}
