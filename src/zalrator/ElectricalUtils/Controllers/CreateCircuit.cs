/*
 * Runs circuit commands on the Revit thread through the async dispatcher. Power saves the current
 * selection, gathers electrical ids from ElectricalSystemSelector, fills any missing voltage and
 * pole values from that selection, then runs the automated power command once for all ids or once
 * per id, and finally puts the saved selection back. When no ids are found it hands over to
 * PanelConnector. Voltage, Poles and pressOk are captured by the local functions, so values read
 * from one created circuit carry into the next. Switch follows the same select-then-automate path,
 * and the other public methods each run one system-creation command.
 */
namespace zalrator.ElectricalUtils.Controllers
{
    using zalrator.ElectricalUtils.Automation;
    using zalrator.Revit.Async;
    using System.Linq;
    using System.Threading.Tasks;
    using zalrator.ElectricalUtils.Revit.Extensions;
    using Autodesk.Revit.DB;
    using System;
    using Autodesk.Revit.UI;
    using System.Collections.Generic;
    using Autodesk.Revit.DB.Electrical;
    using zalrator.Revit.Async.Timeout;
    using zalrator.Revit.Async.Timeout.Events;
    using ElectricalSystemCommands;

    public class CreateCircuit
    {
        public static Task Power()
        {
            // The modifier-key state is read on the Revit side and becomes the per-circuit flag,
            // so holding Shift or Ctrl gives one circuit per element.
            return Power(RevitDispatcher.Run(() => zalrator.ElectricalUtils.Revit.Extensions.KeyboardUtils.IsShiftOrCtrlDown()));
        }
        /// <summary>
        /// Voltage and Poles passed by the caller win over values read from the selection, because
        /// those are only copied in when the parameter is null or empty.
        /// </summary>
        public static Task Power(bool isShiftForEachCircuit, string Voltage = null, string Poles = null, bool pressOk = false)
        {
            return RevitDispatcher.RunAsync(async () =>
            {
                List<ElementId> elementIds = null;
                try
                {
                    elementIds = await RevitTaskUtils.GetElementIdsByRectangle();
                    var faceIds = await RevitTask.Run(uiapp => ElectricalSystemSelector.GetElectricalSystems(uiapp));
                    if (faceIds.Any())
                    {
                        // The ids must be selected before ReadSelectionParametersAsync runs,
                        // because it reads its input from uidoc.Selection.
                        await RevitTaskUtils.SetElementIds(faceIds);
                        await ReadSelectionParametersAsync();
                        if (isShiftForEachCircuit)
                        {
                            while (faceIds.Any())
                            {
                                // Each id is taken from the front and removed before it is used,
                                // so the loop ends after one pass per id. For ids [A, B], A is
                                // selected and powered, then B.
                                var nextFace = faceIds.FirstOrDefault();
                                faceIds.Remove(nextFace);

                                // Only the current id is selected, so the automated command sees a
                                // single element.
                                await RevitTaskUtils.SetElementIds(nextFace);
                                await CreateCircuitAsync();
                            }
                        }
                        else
                        {
                            await CreateCircuitAsync();
                        }
                    }
                    else
                    {
                        await RevitTask.Run(uiapp => new PanelConnector(uiapp).ConnectAllSystems());
                    }
                    await RevitTaskUtils.SetElementIds(elementIds);
                }
                catch (Exception) { await RevitTaskUtils.SetElementIds(elementIds); throw; }

                async Task ReadSelectionParametersAsync()
                {
                    await RevitTask.Run(uiapp =>
                    {
                        var uidoc = uiapp.ActiveUIDocument;
                        var document = uidoc.Document;
                        var selection = uidoc.Selection.GetElementIds();

                        // Values are copied only when the lookup succeeds. For example, with
                        // Voltage already "120 V" and a selection maximum of "208 V", Voltage
                        // stays "120 V", while a null Poles takes the found value.
                        if (new ElectricalSystemCollector().TryGetMaxParameterValues(document, selection, out var Voltage2, out var Poles2))
                        {
                            if (!string.IsNullOrEmpty(Voltage2) && string.IsNullOrEmpty(Voltage))
                            {
                                Voltage = Voltage2;
                            }
                            if (!string.IsNullOrEmpty(Poles2) && string.IsNullOrEmpty(Poles))
                            {
                                Poles = Poles2;
                            }
                        }
                    });
                }

                async Task CreateCircuitAsync()
                {
                    // The interceptor is built from Voltage, Poles and pressOk as they stand for
                    // this pass and is disposed after the command, so each pass uses the latest
                    // values.
                    using (var electricalInterceptor = new RevitAutomationElectricalInterceptor(Voltage, Poles, pressOk))
                    {
                        DocumentChangedTimeoutEvents documentChanged = await RevitTaskTimeout.RunAsync(uiapp => RevitAutomation.PowerCommand());

                        var elementItem = documentChanged.GetAddedElementIds(new ElementCategoryFilter(BuiltInCategory.OST_ElectricalCircuit));
                        // A command that adds no circuit element throws here with a localized
                        // message.
                        if (elementItem.Count == 0)
                            throw new Exception(global::Resources.StringPool.GetString334());

                        await RevitTask.Run(uiapp =>
                        {
                            var electricalSystem = documentChanged.GetAddedElementIds()
                            .Select(elementId => uiapp.ActiveUIDocument.Document.GetElement(elementId))
                            .OfType<ElectricalSystem>();

                            // If several systems were added, the last one's values are kept. After
                            // the first pass pressOk is true, so later per-id passes reuse the
                            // voltage and poles of the circuit just made.
                            foreach (var item in electricalSystem)
                            {
                                // AsValueString gives the formatted display text, and that text is
                                // what is passed to the next interceptor.
                                Voltage = item.get_Parameter(BuiltInParameter.RBS_ELEC_VOLTAGE).AsValueString();
                                Poles = item.get_Parameter(BuiltInParameter.RBS_ELEC_NUMBER_OF_POLES).AsValueString();
                                pressOk = true;
                            }
                        });
                    }
                }
            });
        }

        public static Task Data()
        {
            // This method and the six below each run one system-creation command on the current
            // state, with no selection handling.
            return RevitTask.Run(uiapp => CreateElectricalSystemsCommand.CreateDataSystems(uiapp));
        }

        public static Task Telephone()
        {
            return RevitTask.Run(uiapp => CreateElectricalSystemsCommand.CreateTelephoneSystems(uiapp));
        }

        public static Task Security()
        {
            return RevitTask.Run(uiapp => CreateElectricalSystemsCommand.CreateSecuritySystems(uiapp));
        }

        public static Task FireAlarm()
        {
            return RevitTask.Run(uiapp => CreateElectricalSystemsCommand.CreateFireAlarmSystems(uiapp));
        }

        public static Task NurseCall()
        {
            return RevitTask.Run(uiapp => CreateElectricalSystemsCommand.CreateNurseCallSystems(uiapp));
        }

        public static Task Controls()
        {
            return RevitTask.Run(uiapp => CreateElectricalSystemsCommand.CreateControlsSystems(uiapp));
        }

        public static Task Communication()
        {
            return RevitTask.Run(uiapp => CreateElectricalSystemsCommand.CreateCommunicationSystems(uiapp));
        }

        /// <summary>
        /// Collects the MEP system ids of the selected family instances using two separate lookups,
        /// and replaces the selection only when at least one id was found. An empty result leaves
        /// the selection unchanged.
        /// </summary>
        static void Test(UIApplication uiapp)
        {
            var collector = new ElectricalSystemCollector();
            var uidoc = uiapp.ActiveUIDocument;
            var Document = uidoc.Document;
            var selection = uidoc.Selection;

            var list = selection.GetElementIds().Select(Document.GetElement);
            var elements = list.OfType<FamilyInstance>();
            var services = new List<ElementId>();
            foreach (var element in elements)
            {
                if (collector.TryGetMepSystem(element, out MEPSystem system, ElectricalSystemType.UndefinedSystemType) && system is object)
                {
                    services.Add(system.Id);
                }
                if (collector.TryGetMepSystemByCategory(element, out MEPSystem system2, ElectricalSystemType.UndefinedSystemType) && system2 is object)
                {
                    services.Add(system2.Id);
                }
            }
            if (services.Any())
            {
                selection.SetElementIds(services);
            }
        }

        public static Task Switch()
        {
            return RevitDispatcher.RunAsync(async () =>
            {
                // The returned ids are discarded, so unlike Power this command does not restore
                // the earlier selection.
                await RevitTaskUtils.GetElementIdsByRectangle();
                var faceIds = await RevitTask.Run(uiapp => ElectricalSystemSelector.GetElectricalSystemsIncludingHidden(uiapp));
                if (faceIds.Any())
                {
                    await RevitTaskUtils.SetElementIds(faceIds);
                    await RevitTask.Run(() => RevitAutomation.SwitchCommand());
                }
                else
                {
                    // When no ids are found, the Test lookup selects the systems of the selected
                    // family instances instead.
                    await RevitTask.Run(uiapp => Test(uiapp));
                }
            });
        }
    }
}
