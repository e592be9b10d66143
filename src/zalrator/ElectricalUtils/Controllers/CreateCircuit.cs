/*
 * Runs circuit commands on the Revit thread through the async dispatcher. Power saves the current
 * selection, gathers electrical ids from ElectricalSystemSelector, fills any missing voltage and
 * pole values from that selection, then runs the automated power command once for all ids or once
 * per id, and finally puts the saved selection back. When no ids are found it hands over to
 * PanelConnector. The voltage, poles and pressOk parameters are captured by the local functions,
 * so values read from one created circuit carry into the next. Switch follows the same select-then-automate path,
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
        /// The voltage and poles passed by the caller win over values read from the selection,
        /// because those are only copied in when the parameter is null or empty.
        /// </summary>
        public static Task Power(bool isShiftForEachCircuit, string voltage = null, string poles = null, bool pressOk = false)
        {
            return RevitDispatcher.RunAsync(async () =>
            {
                List<ElementId> elementIds = null;
                try
                {
                    elementIds = await RevitTaskUtils.GetElementIdsByRectangle();
                    var instanceIds = await RevitTask.Run(uiapp => ElectricalSystemSelector.GetElectricalSystems(uiapp));
                    if (instanceIds.Any())
                    {
                        // The ids must be selected before ReadSelectionParametersAsync runs,
                        // because it reads its input from uidoc.Selection.
                        await RevitTaskUtils.SetElementIds(instanceIds);
                        await ReadSelectionParametersAsync();
                        if (isShiftForEachCircuit)
                        {
                            while (instanceIds.Any())
                            {
                                // Each id is taken from the front and removed before it is used,
                                // so the loop ends after one pass per id. For ids [A, B], A is
                                // selected and powered, then B.
                                var nextId = instanceIds.FirstOrDefault();
                                instanceIds.Remove(nextId);

                                // Only the current id is selected, so the automated command sees a
                                // single element.
                                await RevitTaskUtils.SetElementIds(nextId);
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
                        // voltage already "120 V" and a selection maximum of "208 V", voltage
                        // stays "120 V", while a null poles takes the found value.
                        if (new ElectricalSystemCollector().TryGetMaxParameterValues(document, selection, out var maxVoltage, out var maxPoles))
                        {
                            if (!string.IsNullOrEmpty(maxVoltage) && string.IsNullOrEmpty(voltage))
                            {
                                voltage = maxVoltage;
                            }
                            if (!string.IsNullOrEmpty(maxPoles) && string.IsNullOrEmpty(poles))
                            {
                                poles = maxPoles;
                            }
                        }
                    });
                }

                async Task CreateCircuitAsync()
                {
                    // The interceptor is built from voltage, poles and pressOk as they stand for
                    // this pass and is disposed after the command, so each pass uses the latest
                    // values.
                    using (var electricalInterceptor = new RevitAutomationElectricalInterceptor(voltage, poles, pressOk))
                    {
                        DocumentChangedTimeoutEvents documentChanged = await RevitTaskTimeout.RunAsync(uiapp => RevitAutomation.PowerCommand());

                        var circuitIds = documentChanged.GetAddedElementIds(new ElementCategoryFilter(BuiltInCategory.OST_ElectricalCircuit));
                        // A command that adds no circuit element throws here with a localized
                        // message.
                        if (circuitIds.Count == 0)
                            throw new Exception(global::Resources.StringPool.GetString334());

                        await RevitTask.Run(uiapp =>
                        {
                            var electricalSystems = documentChanged.GetAddedElementIds()
                            .Select(elementId => uiapp.ActiveUIDocument.Document.GetElement(elementId))
                            .OfType<ElectricalSystem>();

                            // If several systems were added, the last one's values are kept. After
                            // the first pass pressOk is true, so later per-id passes reuse the
                            // voltage and poles of the circuit just made.
                            foreach (var electricalSystem in electricalSystems)
                            {
                                // AsValueString gives the formatted display text, and that text is
                                // what is passed to the next interceptor.
                                voltage = electricalSystem.get_Parameter(BuiltInParameter.RBS_ELEC_VOLTAGE).AsValueString();
                                poles = electricalSystem.get_Parameter(BuiltInParameter.RBS_ELEC_NUMBER_OF_POLES).AsValueString();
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
        static void SelectSwitchSystems(UIApplication uiapp)
        {
            var collector = new ElectricalSystemCollector();
            var uidoc = uiapp.ActiveUIDocument;
            var document = uidoc.Document;
            var selection = uidoc.Selection;

            var elements = selection.GetElementIds().Select(document.GetElement).OfType<FamilyInstance>();
            var systemIds = new List<ElementId>();
            foreach (var element in elements)
            {
                if (collector.TryGetMepSystem(element, out MEPSystem system, ElectricalSystemType.UndefinedSystemType) && system is object)
                {
                    systemIds.Add(system.Id);
                }
                if (collector.TryGetMepSystemByCategory(element, out MEPSystem systemByCategory, ElectricalSystemType.UndefinedSystemType) && systemByCategory is object)
                {
                    systemIds.Add(systemByCategory.Id);
                }
            }
            if (systemIds.Any())
            {
                selection.SetElementIds(systemIds);
            }
        }

        public static Task Switch()
        {
            return RevitDispatcher.RunAsync(async () =>
            {
                // The returned ids are discarded, so unlike Power this command does not restore
                // the earlier selection.
                await RevitTaskUtils.GetElementIdsByRectangle();
                var instanceIds = await RevitTask.Run(uiapp => ElectricalSystemSelector.GetElectricalSystemsIncludingHidden(uiapp));
                if (instanceIds.Any())
                {
                    await RevitTaskUtils.SetElementIds(instanceIds);
                    await RevitTask.Run(() => RevitAutomation.SwitchCommand());
                }
                else
                {
                    // When no ids are found, SelectSwitchSystems selects the systems of the
                    // selected family instances instead.
                    await RevitTask.Run(uiapp => SelectSwitchSystems(uiapp));
                }
            });
        }
    }
}
