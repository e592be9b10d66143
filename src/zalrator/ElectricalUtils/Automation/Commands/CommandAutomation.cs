/*
 * Probes Revit's ribbon through UI Automation as a test. It lists invokable elements matching the
 * power button ids, prints and invokes a switch menu entry, and then invokes the last power button
 * if it is enabled. Each probe runs as its own blocking call on the ribbon dispatcher and searches
 * again from the main application window.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using zalrator.Automation;
using System;
using System.Linq;
using System.Windows.Automation;

namespace zalrator.ElectricalUtils.Automation.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class CommandAutomation : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            RevitDispatcher.Run(() =>
            {
                var root = AutomationElement.FromHandle(ComponentManager.ApplicationWindow);
                foreach (var item in root.GetAllChilds<InvokePattern>())
                {
                    var name = item.AsString(true);
                    // Matches are case-insensitive substring matches on the element's text;
                    // continue keeps an element that matches both ids from printing twice.
                    if (name.IndexOf(Values.ID_Button_Power, StringComparison.InvariantCultureIgnoreCase) != -1)
                    {
                        Console.WriteLine(name ?? string.Empty);
                        continue;
                    }

                    if (name.IndexOf(Values.ID_Button_Power_Menu, StringComparison.InvariantCultureIgnoreCase) != -1)
                    {
                        Console.WriteLine(name ?? string.Empty);
                        continue;
                    }
                }
            });

            RevitDispatcher.Run(() =>
            {
                var root = AutomationElement.FromHandle(ComponentManager.ApplicationWindow);
                var item = root.FindFirstAutomationId(Values.ID_Button_Power_Last);
                Console.WriteLine(item?.AsString(true));
                var itemMenu = root.FindFirstAutomationId(Values.ID_Button_Switch_Menu);
                Console.WriteLine(itemMenu?.AsString(true));
                itemMenu.Invoke();
            });

            RevitDispatcher.Run(() =>
            {
                var root = AutomationElement.FromHandle(ComponentManager.ApplicationWindow);
                var findAll = root.GetAllChilds<InvokePattern>();
                var tryOpen = findAll.FirstOrDefault(i => i.GetAutomationId() == Values.ID_Button_Power_Last);
                // Nothing is invoked when no element has exactly the last-power id, or when the
                // element found is disabled.
                if (tryOpen is null) return false;
                return tryOpen.IsEnabled() && tryOpen.Invoke();
            });

            return Result.Succeeded;
        }

        /// <summary>
        /// Walks the tree depth-first from element, printing each descendant whose text contains
        /// name, prefixed by step. Each level deeper appends Values.Step, so nesting shows as
        /// growing indentation, and children are visited whether or not their parent matched.
        /// </summary>
        public static void ShowChilds(AutomationElement element, string name, string step = null)
        {
            if (element == null) return;
            if (step == null) step = string.Empty;
            var childs = element.FindChilds();
            foreach (var item in childs)
            {
                var value = item.AsString(true);
                if (value.Contains(name))
                    Console.WriteLine(step + value);
                ShowChilds(item, name, step + Values.Step);
            }
        }
    }
}
