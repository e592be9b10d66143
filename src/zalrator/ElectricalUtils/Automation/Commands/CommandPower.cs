/*
 * Creates a power circuit for each electrical item the user picks, one at a time, by selecting it
 * alone and running Revit's power command while an interceptor fills in the circuit dialog. The
 * voltage and poles of each circuit created are passed to the interceptor for the next one, and
 * the original selection is restored at the end.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using ElectricalSystemCommands;
using zalrator.Revit.Async;
using zalrator.Revit.Async.Timeout;
using zalrator.Revit.Async.Timeout.Events;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.ElectricalUtils.Automation.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class CommandPower : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            // The work is started and not awaited, so Execute returns Succeeded at once while the
            // loop continues on the dispatcher.
            _ = RevitDispatcher.RunAsync(async () =>
            {
                string voltage = null;
                string poles = null;

                List<ElementId> selectedIds = await RevitTaskUtils.GetElementIds();
                IList<ElementId> instanceIds = await RevitTask.Run<IList<ElementId>>(ElectricalSystemSelector.SelectElectricalSystems);

                while (instanceIds.Any())
                {
                    var elementId = instanceIds.FirstOrDefault();

                    instanceIds.Remove(elementId);
                    await RevitTaskUtils.SetElementIds(elementId);

                    try
                    {
                        // The first pass has null labels, so the interceptor leaves the dialog to
                        // the user. If that circuit then reads voltage "120 V" and poles "1", each
                        // later pass fills in those strings and presses add.
                        using (var interceptor = new RevitAutomationElectricalInterceptor(voltage, poles))
                        {
                            // The returned events are read below for the ids of the elements the
                            // command added.
                            var events = await RevitTaskTimeout.RunAsync(application => { RevitAutomation.PowerCommand(); });

                            await RevitTask.Run(application =>
                            {
                                var activeDocument = application.ActiveUIDocument.Document;
                                var systems = events.GetAddedElementIds()
                                                    .Select(d => activeDocument.GetElement(d))
                                                    .OfType<ElectricalSystem>();
                                // With several new systems the last one's values win; with none,
                                // the previous values are kept.
                                foreach (var system in systems)
                                {
                                    voltage = system.get_Parameter(BuiltInParameter.RBS_ELEC_VOLTAGE).AsValueString();
                                    poles = system.get_Parameter(BuiltInParameter.RBS_ELEC_NUMBER_OF_POLES).AsValueString();
                                }
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                        // Any failure ends the loop, but the saved selection is still restored
                        // afterwards.
                        break;
                    }
                }

                await RevitTaskUtils.SetElementIds(selectedIds);
            });

            return Result.Succeeded;
        }
    }
}
