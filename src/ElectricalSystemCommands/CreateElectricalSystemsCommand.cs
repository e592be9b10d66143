/*
 * Creates circuits of one fixed electrical system type for the current pick set. Each static entry
 * point builds a new command object and passes its own ElectricalSystemType to CreateSystems.
 * CreateSystems gets the picked ids and asks ElectricalSystemCollector for the family instances
 * that carry a connector of that type but have no circuit of it yet. It then hands them to
 * ElectricalSystemFactory inside one transaction, and every created circuit goes to AssignPanel
 * before the single Commit. When no instance qualifies, ConnectSystems is run instead and no
 * transaction is opened.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using zalrator.ElectricalUtils.Extensions;
using zalrator.ElectricalUtils.Revit.Extensions;
using zalrator.ElectricalUtils.Views;
using Resources;
using System.Linq;

namespace ElectricalSystemCommands
{
    internal class CreateElectricalSystemsCommand
    {
        public static void CreateDataSystems(UIApplication application)
        {
            new CreateElectricalSystemsCommand().CreateSystems(application, ElectricalSystemType.Data);
        }

        public static void CreateTelephoneSystems(UIApplication application)
        {
            new CreateElectricalSystemsCommand().CreateSystems(application, ElectricalSystemType.Telephone);
        }

        public static void CreateSecuritySystems(UIApplication application)
        {
            new CreateElectricalSystemsCommand().CreateSystems(application, ElectricalSystemType.Security);
        }

        public static void CreateFireAlarmSystems(UIApplication application)
        {
            new CreateElectricalSystemsCommand().CreateSystems(application, ElectricalSystemType.FireAlarm);
        }

        public static void CreateNurseCallSystems(UIApplication application)
        {
            new CreateElectricalSystemsCommand().CreateSystems(application, ElectricalSystemType.NurseCall);
        }

        public static void CreateControlsSystems(UIApplication application)
        {
            new CreateElectricalSystemsCommand().CreateSystems(application, ElectricalSystemType.Controls);
        }

        public static void CreateCommunicationSystems(UIApplication application)
        {
            new CreateElectricalSystemsCommand().CreateSystems(application, ElectricalSystemType.Communication);
        }

        private void CreateSystems(UIApplication application, ElectricalSystemType systemType)
        {
            UIDocument uiDocument = application.ActiveUIDocument;
            Document document = uiDocument.Document;

            ElectricalSystemCollector electricalSystemCollector = new ElectricalSystemCollector();
            ElectricalSystemFactory creator = new ElectricalSystemFactory();
            var selections = new ElementSelector().GetElementIds(uiDocument, false);

            // Both flags are false, so instances are judged by their connectors' system type
            // rather than by a connected MEP system, and instances already on a circuit of this
            // type are left out.
            var familyInstances = electricalSystemCollector.GetOrderedUnsystemedInstances(document, selections, systemType, false, false);
            // Nothing is left to circuit, for example when every picked device is already on a
            // circuit of this type. ConnectSystems runs for the same type instead, and the method
            // returns before any transaction starts.
            if (!familyInstances.Any())
            {
                new PanelConnector(application).ConnectSystems(systemType);
                return;
            }

            using (Transaction transaction = new Transaction(document))
            {
                // The same formatted text names the transaction and titles the progress view.
                string text = string.Format(StringPool.GetString26(), systemType);
                transaction.Start(text);

                // With Shift or Ctrl held, every instance gets its own circuit, ordered by
                // OriginUtils.GetLength instead of the collector's category-and-name order.
                if (KeyboardUtils.IsShiftOrCtrlDown())
                {
                    using (ProgressBarView progressBarView = new ProgressBarView(text))
                    {
                        var orderedInstances = familyInstances.OrderBy((FamilyInstance i) => OriginUtils.GetLength(i));
                        progressBarView.Run(orderedInstances, delegate (FamilyInstance familyInstance)
                        {
                            var electricalSystem = creator.CreateSystem(document, new FamilyInstance[] { familyInstance }, systemType);
                            creator.AssignPanel(electricalSystem);
                        });
                    }
                }
                else
                {
                    // Without a modifier, all qualifying instances become members of a single
                    // circuit.
                    ElectricalSystem electricalSystem = creator.CreateSystem(document, familyInstances, systemType);
                    creator.AssignPanel(electricalSystem);
                }
                // Commit runs only after every circuit and panel assignment. If an exception
                // leaves the using block first, the transaction is disposed uncommitted and Revit
                // rolls it back.
                transaction.Commit();
            }
        }
    }
}
