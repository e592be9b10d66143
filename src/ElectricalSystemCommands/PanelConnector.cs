/*
 * Connects the circuits of the currently selected elements to a panel the user picks.
 * ConnectSystems collects the distinct circuits of the selection, ordered by length. It then asks
 * for a panel among the candidates that suit the system type. It sets that panel on each circuit
 * in its own transaction, inside one transaction group that is assimilated into a single undo
 * step. For power circuits the panel is first given a distribution system if it has none, and the
 * user's selection is put back after the pick.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Resources;
using zalrator.ElectricalUtils.Extensions;
using zalrator.ElectricalUtils.Selections;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElectricalSystemCommands
{
    /// <summary>
    /// Holds only the application handle; each call reads the active document and selection afresh.
    /// </summary>
    internal class PanelConnector
    {
        private readonly UIApplication uiApplication;

        public PanelConnector(UIApplication uiApplication)
        {
            this.uiApplication = uiApplication;
        }

        /// <summary>
        /// Prompts for one element, limited by the selection filter to the panel candidates for the
        /// system type, and returns it as a FamilyInstance; a cancelled pick or any other exception
        /// gives null.
        /// </summary>
        private FamilyInstance PickPanel(ElectricalSystemType systemType)
        {
            UIDocument uiDocument = uiApplication.ActiveUIDocument;
            Document document = uiDocument.Document;
            Selection selection = uiDocument.Selection;
            // Saved because picking replaces the current selection; the finally block restores it
            // whether the pick succeeds or not.
            ICollection<ElementId> selectedIds = selection.GetElementIds();
            ElectricalSystemFactory factory = new ElectricalSystemFactory();
            IEnumerable<FamilyInstance> candidates = factory.GetPanelCandidates(document, systemType);
            try
            {
                ElementId elementId = selection.PickObject(ObjectType.Element, new SelectionElementFilter(candidates.Select(x => x.Id).ToList()), string.Format(StringPool.GetString19(), systemType)).ElementId;
                return document.GetElement(elementId) as FamilyInstance;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                selection.SetElementIds(selectedIds);
            }
        }

        public void ConnectAllSystems()
        {
            this.ConnectSystems(ElectricalSystemType.PowerCircuit);
        }

        /// <summary>
        /// Does nothing when the selection holds no circuit of this type or when the panel pick is
        /// cancelled; otherwise every circuit found is pointed at the picked panel.
        /// </summary>
        public void ConnectSystems(ElectricalSystemType systemType)
        {
            UIDocument uiDocument = uiApplication.ActiveUIDocument;
            Document document = uiDocument.Document;
            ICollection<ElementId> selectedIds = uiDocument.Selection.GetElementIds();
            IEnumerable<ElectricalSystem> electricalSystems = GetElectricalSystems(document, selectedIds, systemType);
            if (!electricalSystems.Any()) return;

            FamilyInstance panel = PickPanel(systemType);
            if (panel == null) return;

            // The per-circuit transactions are merged by Assimilate at the end into one undoable
            // step.
            using (TransactionGroup transactionGroup = new TransactionGroup(document))
            {
                transactionGroup.Start(string.Format(StringPool.GetString20(), systemType));
                foreach (ElectricalSystem electricalSystem in electricalSystems)
                {
                    using (Transaction transaction = new Transaction(document))
                    {
                        transaction.Start(StringPool.GetString21());
                        // Runs in every circuit's transaction, but once the first pass has set a
                        // distribution system the later calls return at once.
                        if (systemType == ElectricalSystemType.PowerCircuit)
                        {
                            EnsureDistributionSystem(panel);
                        }
                        // A circuit the API refuses to attach is skipped silently, and its
                        // transaction still commits.
                        try
                        {
                            electricalSystem.SelectPanel(panel);
                        }
                        catch { }

                        TransactionExtensions.CommitSuppressingWarnings(transaction);
                    }
                }
                transactionGroup.Assimilate();
            }
        }

        /// <summary>
        /// Gives the panel's equipment the first distribution system type from the document's
        /// electrical settings that can be assigned, trying each in turn. A panel that already has
        /// one, or whose MEP model isn't ElectricalEquipment, is left as is. If every assignment
        /// throws, the panel stays without one.
        /// </summary>
        private void EnsureDistributionSystem(FamilyInstance panel)
        {
            ElectricalEquipment equipment = panel.MEPModel as ElectricalEquipment;
            if (equipment != null)
            {
                if (equipment.DistributionSystem != null)
                {
                    return;
                }

                foreach (DistributionSysType distributionSysType in panel.Document.Settings.ElectricalSetting.DistributionSysTypes.OfType<DistributionSysType>().ToList())
                {
                    try
                    {
                        equipment.DistributionSystem = distributionSysType;
                        break;
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Maps the selected elements to their circuits of the given type and drops null results
        /// with OfType. It then removes duplicates by id and sorts by circuit length, shortest
        /// first.
        /// </summary>
        private static IEnumerable<ElectricalSystem> GetElectricalSystems(Document document, ICollection<ElementId> elementIds, ElectricalSystemType systemType)
        {
            ElectricalSystemCollector collector = new ElectricalSystemCollector();
            IEnumerable<ElectricalSystem> electricalSystems = collector.GetOrderedUnsystemedInstances(document, elementIds, systemType, false, true).Select(x =>
            {
                ElectricalSystem electricalSystem;
                collector.TryGetElectricalSystem(x, out electricalSystem, systemType);
                return electricalSystem;
            }).OfType<ElectricalSystem>();
            // Two selected devices on the same circuit would otherwise yield that circuit twice
            // and connect it twice.
            return DistinctByHelpers.DistinctBy(electricalSystems, x => x.Id).OrderBy(x => x.GetLength());
        }
    }
}
