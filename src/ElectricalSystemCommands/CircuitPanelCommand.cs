/*
 * Commands that start from the elements the user has selected. SelectConnectedElements adds to the
 * selection every element reached through the electrical or undefined connectors of the selected
 * ones. With Shift or Ctrl held, it goes on to ReconnectByOrigin, which reads that enlarged
 * selection. ResetPanels either detaches circuits from their panels or takes the elements out of
 * their circuits, all in one transaction. ReconnectByOrigin groups the selected circuits by panel,
 * disconnects them, and reconnects them one at a time in an order set by their weighted distance
 * to one or two picked points.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Resources;
using zalrator.ElectricalUtils.Extensions;
using zalrator.ElectricalUtils.Revit.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace ElectricalSystemCommands
{
    internal class CircuitPanelCommand
    {
        private readonly UIApplication uiApplication;

        public CircuitPanelCommand(UIApplication uiApplication)
        {
            this.uiApplication = uiApplication;
        }

        public void SelectConnectedElements()
        {
            UIDocument uiDocument = uiApplication.ActiveUIDocument;
            Selection selection = uiDocument.Selection;

            ConnectorHelper connectorHelper = new ConnectorHelper();
            ElementSelector elementSelector = new ElementSelector();
            IEnumerable<Element> elements = elementSelector.GetElements(uiDocument, true);
            List<Element> connectedElements = new List<Element>();
            foreach (Element element in elements)
            {
                // Both the electrical and the undefined connector domains are followed; connectors
                // of any other domain are ignored.
                List<Element> electricalElements = connectorHelper.GetConnectedElements(element, Domain.DomainElectrical);
                if (electricalElements.Any())
                {
                    connectedElements.AddRange(electricalElements);
                }
                List<Element> undefinedElements = connectorHelper.GetConnectedElements(element, Domain.DomainUndefined);
                if (undefinedElements.Any())
                {
                    connectedElements.AddRange(undefinedElements);
                }
            }

            if (connectedElements.Any())
            {
                // Distinct removes repeats when several selected elements share a circuit; the ids
                // are appended to the current selection rather than replacing it.
                List<ElementId> connectedIds = connectedElements.Select(x => x.Id).Distinct().ToList();

                List<ElementId> selectedIds = selection.GetElementIds().ToList();
                selectedIds.AddRange(connectedIds);
                selection.SetElementIds(selectedIds);

                // Checked after the selection is set, so ReconnectByOrigin sees the circuits just
                // added.
                if(zalrator.ElectricalUtils.Revit.Extensions.KeyboardUtils.IsShiftOrCtrlDown())
                {
                    ReconnectByOrigin();
                }
            }
        }

        /// <summary>
        /// Acts on every selected element within a single transaction.
        /// </summary>
        public void ResetPanels()
        {
            UIDocument uiDocument = uiApplication.ActiveUIDocument;
            Document document = uiDocument.Document;

            ConnectorHelper connectorHelper = new ConnectorHelper();
            ElementSelector elementSelector = new ElementSelector();
            ElectricalSystemFactory factory = new ElectricalSystemFactory();
            IEnumerable<Element> elements = elementSelector.GetElements(uiDocument, true);

            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start(StringPool.GetString22());
                // Read once before the loop, so every element gets the same treatment.
                bool isShiftOrCtrlDown = zalrator.ElectricalUtils.Revit.Extensions.KeyboardUtils.IsShiftOrCtrlDown();
                foreach (Element element in elements)
                {
                    // With Shift or Ctrl held, only the panels are detached and circuits keep
                    // their members; otherwise each element is taken out of its circuits and other
                    // MEP systems.
                    if (isShiftOrCtrlDown)
                    {
                        DisconnectPanels(connectorHelper, factory, document, element);
                    }
                    else
                    {
                        RemoveConnections(connectorHelper, factory, document, element);
                    }
                }
                TransactionExtensions.CommitSuppressingWarnings(transaction);
            }
        }

        /// <summary>
        /// Only selected elements that are ElectricalSystem instances count. Circuits with no panel
        /// are grouped under InvalidElementId and skipped later.
        /// </summary>
        public void ReconnectByOrigin()
        {
            UIDocument uiDocument = uiApplication.ActiveUIDocument;
            Document document = uiDocument.Document;

            Selection selection = uiDocument.Selection;
            IEnumerable<ElectricalSystem> electricalSystems = selection.GetElementIds().Select(document.GetElement).OfType<ElectricalSystem>();

            if (!electricalSystems.Any()) return;

            var systemsByPanel = electricalSystems.GroupBy(x => x.BaseEquipment?.Id ?? ElementId.InvalidElementId).ToDictionary(x => x.Key, x => x.ToList());

            List<XYZ> origins = new List<XYZ>();
            // Asks for up to two points. Cancelling the first prompt ends the command with no
            // change; cancelling the second goes on with one point.
            while (true)
            {
                if (!TryPickPoint(selection, out XYZ point))
                {
                    break;
                }
                origins.Add(point);
                if (origins.Count == 2) break;
            }

            if (!origins.Any()) return;

            using (TransactionGroup transactionGroup = new TransactionGroup(document))
            {
                transactionGroup.Start(StringPool.GetString23());

                foreach (var panelSystems in systemsByPanel)
                {
                    ElementId panelId = panelSystems.Key;
                    if (panelId == ElementId.InvalidElementId)
                        continue;

                    FamilyInstance panel = document.GetElement(panelId) as FamilyInstance;
                    // The second point dominates the score. With two origins, a circuit 3 from the
                    // first and 2 from the second scores 3 + 2×10 = 23, while one 1 and 4 away
                    // scores 1 + 4×10 = 41, so the latter comes first in the descending list. With
                    // one origin the score is the plain distance, and the reverse puts the nearest
                    // circuit first.
                    List<ElectricalSystem> orderedSystems = panelSystems.Value.OrderByDescending(x => CalculateWeightedDistance(x.GetCenter(), origins)).ToList();
                    if (origins.Count == 1) orderedSystems.Reverse();

                    // All of the panel's circuits are disconnected in one transaction before any
                    // is reconnected, so the loop below re-attaches them in list order.
                    using (Transaction disconnectTransaction = new Transaction(document))
                    {
                        disconnectTransaction.Start(StringPool.GetString24());
                        foreach (ElectricalSystem electricalSystem in orderedSystems)
                        {
                            electricalSystem.DisconnectPanel();
                        }
                        disconnectTransaction.Commit();
                    }

                    // Each reconnection has its own transaction; a circuit the API rejects is
                    // skipped and stays without a panel.
                    foreach (ElectricalSystem electricalSystem in orderedSystems)
                    {
                        using (Transaction connectTransaction = new Transaction(document))
                        {
                            connectTransaction.Start(StringPool.GetString21());
                            try
                            {
                                electricalSystem.SelectPanel(panel);
                            }
                            catch { }
                            connectTransaction.Commit();
                        }
                    }
                }

                // Folds every disconnect and connect transaction into one undoable step.
                transactionGroup.Assimilate();
            }
        }

        /// <summary>
        /// Takes the element out of each circuit reached through its electrical connectors, and
        /// deletes any other MEP system it belongs to, including systems reached through undefined
        /// connectors.
        /// </summary>
        private static void RemoveConnections(ConnectorHelper connectorHelper, ElectricalSystemFactory factory, Document document, Element element)
        {
            List<Element> electricalElements = connectorHelper.GetConnectedElements(element, Domain.DomainElectrical);
            foreach (Element connected in electricalElements)
            {
                ElectricalSystem electricalSystem = connected as ElectricalSystem;
                if (electricalSystem != null)
                {
                    factory.RemoveFromSystem(document, element, electricalSystem);
                }
                else
                {
                    MEPSystem mepSystem = connected as MEPSystem;
                    if (mepSystem != null)
                    {
                        factory.RemoveFromMepSystem(document, element, mepSystem);
                    }
                }
            }
            List<Element> undefinedElements = connectorHelper.GetConnectedElements(element, Domain.DomainUndefined);
            foreach (Element connected in undefinedElements)
            {
                MEPSystem mepSystem = connected as MEPSystem;
                if (mepSystem != null)
                {
                    factory.RemoveFromMepSystem(document, element, mepSystem);
                }
            }
        }

        /// <summary>
        /// Detaches only circuits that currently have a panel; what the circuits contain is
        /// unchanged.
        /// </summary>
        private static void DisconnectPanels(ConnectorHelper connectorHelper, ElectricalSystemFactory factory, Document document, Element element)
        {
            List<Element> electricalElements = connectorHelper.GetConnectedElements(element, Domain.DomainElectrical);
            foreach (Element connected in electricalElements)
            {
                ElectricalSystem electricalSystem = connected as ElectricalSystem;
                if (electricalSystem != null && electricalSystem.BaseEquipment != null)
                {
                    electricalSystem.DisconnectPanel();
                }
            }
        }

        /// <summary>
        /// A cancelled or failed pick returns false, with point set to XYZ.Zero.
        /// </summary>
        internal static bool TryPickPoint(Selection selection, out XYZ point)
        {
            try
            {
                point = selection.PickPoint(StringPool.GetString25());
                return true;
            }
            catch { }
            point = XYZ.Zero;
            return false;
        }

        /// <summary>
        /// Sums the distances to the origins with weights 1, factor, factor² and so on, so each
        /// later origin counts factor times more than the one before; an empty list gives 0. For
        /// example, distances 2 and 5 with factor 10 give 2 + 5×10 = 52.
        /// </summary>
        internal static double CalculateWeightedDistance(XYZ point, List<XYZ> origins, double factor = 10)
        {
            double total = 0;
            double weight = 1;
            foreach (XYZ origin in origins)
            {
                double distance = (point - origin).GetLength();
                total += distance * weight;
                weight *= factor;
            }
            return total;
        }
    }
}
