/*
 * Drives Revit's own ribbon commands and circuit dialog through UI Automation. The command helpers
 * look up a ribbon item by a primary id, fall back to menu ids, and invoke it. The interceptor
 * fills a dialog's poles and voltage and can press its add button. Every UI call goes through
 * RevitDispatcher.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using ElectricalSystemCommands;
using zalrator.Automation;
using zalrator.Revit.Async;
using zalrator.Revit.Async.Timeout;
using zalrator.Revit.Async.Timeout.Events;
using System;
using System.Linq;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using System.Windows.Automation;

namespace zalrator.ElectricalUtils.Automation
{
    public static class RevitAutomation
    {
        /// <summary>
        /// Power Command
        /// </summary>
        public static bool PowerCommand()
        {
            return RevitDispatcher.Run(() =>
            {
                // The primary button id is tried first and the menu id only when the first lookup
                // finds nothing; when neither is found, the method returns false without invoking
                // anything.
                var item = RibbonCommands.FindRibbonItem(Values.ID_Button_Power)
                        ?? RibbonCommands.FindRibbonItem(Values.ID_Button_Power_Menu);
                if (item is null) return false;
                return RibbonCommands.TryInvoke(item);
            });
        }

        public static bool SwitchCommand()
        {
            return RevitDispatcher.Run(() =>
            {
                var item = RibbonCommands.FindRibbonItem(Values.ID_Button_Switch)
                        ?? RibbonCommands.FindRibbonItem(Values.ID_Button_Switch_Menu)
                        ?? RibbonCommands.FindRibbonItem(Values.ID_Button_Switch_Pull_Down);
                if (item is null) return false;
                return RibbonCommands.TryInvoke(item);
            });
        }

        public static bool SwitchSelectCommand()
        {
            return RevitDispatcher.Run(() =>
            {
                var item = RibbonCommands.FindRibbonItem(Values.ID_Button_Switch_Select)
                        ?? RibbonCommands.FindRibbonItem(Values.ID_Button_Switch_Select_Menu);
                if (item is null) return false;
                return RibbonCommands.TryInvoke(item);
            });
        }

        public static bool SwitchDisconnectCommand()
        {
            return RevitDispatcher.Run(() =>
            {
                var item = RibbonCommands.FindRibbonItem(Values.ID_Button_Switch_Disconnect)
                        ?? RibbonCommands.FindRibbonItem(Values.ID_Button_Switch_Disconnect_Menu);
                if (item is null) return false;
                return RibbonCommands.TryInvoke(item);
            });
        }
    }

    public class RevitAutomationElectricalInterceptor : WindowAutomationInterceptor
    {
        public string Poles { get; private set; }
        public string Voltage { get; private set; }
        public bool PressOk { get; private set; } = true;

        public RevitAutomationElectricalInterceptor(string voltage = null, string poles = null, bool pressOk = true)
        {
            Voltage = voltage;
            Poles = poles;
            PressOk = pressOk;

            // Initialize receives the main application window and ProcessWindow, so the instance
            // is active from the moment it is constructed.
            Initialize(ComponentManager.ApplicationWindow, ProcessWindow);
        }

        private void ProcessWindow(AutomationElement electricalWindow)
        {
            // Disposal comes first so that it still happens when the method returns early or
            // throws.
            this.Dispose();

            // With no voltage, the dialog is left untouched for the user to fill in; with a
            // voltage but no poles, poles fall back to Values.Electrical_Number_Poles_3.
            if (string.IsNullOrEmpty(Voltage)) return;

            if (string.IsNullOrEmpty(Poles))
                Poles = Values.Electrical_Number_Poles_3;

            // Any exception while finding or setting controls is caught and ignored, leaving the
            // dialog in whatever state it had reached.
            try
            {
                var childs = electricalWindow.GetAllChilds();

                var elementPoles = childs.FindFirstAutomationId(Values.Electrical_ComboBox_Poles);
                var elementVoltage = childs.FindFirstAutomationId(Values.Electrical_ComboBox_Voltage);

                var elementOk = childs.FindFirstAutomationId(Values.Electrical_Button_Add);

                // A false result still counts when the combo box already shows the wanted value;
                // voltage below is checked the same way.
                bool polesSelected = elementPoles.Invoke(Poles);
                if (!polesSelected)
                {
                    if (elementPoles.GetValue() == Poles)
                        polesSelected = true;
                }

                bool voltageSelected = elementVoltage.Invoke(Voltage);
                if (!voltageSelected)
                {
                    if (elementVoltage.GetValue() == Voltage)
                        voltageSelected = true;
                }

                // The add button is pressed only when both combo boxes hold the wanted values and
                // PressOk is true; otherwise the dialog stays open.
                if (voltageSelected && polesSelected)
                {
                    if (PressOk)
                        elementOk.Invoke();
                }
            }
            catch (Exception)
            {
            }
        }
    }

    public static class RevitDispatcher
    {
        /// <summary>
        /// Every call is marshalled onto the ribbon control's dispatcher, the WPF thread that owns
        /// Revit's UI. Run blocks until the callback finishes and returns its value. The
        /// Func&lt;Task&gt; overload unwraps, so the returned task completes only when the inner
        /// async work ends, not when it first yields.
        /// </summary>
        public static System.Windows.Threading.Dispatcher Dispatcher => UIFramework.RevitRibbonControl.RibbonControl.Dispatcher;

        public static Task RunAsync(Action callback) => Dispatcher.InvokeAsync(callback).Task;
        public static Task RunAsync(Func<Task> callback) => Dispatcher.InvokeAsync(callback).Task.Unwrap();
        public static void Run(Action callback) => Dispatcher.Invoke(callback);
        public static T Run<T>(Func<T> callback) => Dispatcher.Invoke(callback);
    }

    public static class RevitVersion
    {
        private const string RevitAPIAssemblyName = "RevitAPI";
        public static int VersionNumber => GetVersionNumber();

        private static int GetVersionNumber()
        {
            int baseVersion = 2000;
            // Takes the first loaded assembly whose name contains the text and adds its major
            // version to 2000: a major version of 24 gives 2024, and with no match the result
            // stays 2000.
            var revitAPI = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name.Contains(RevitAPIAssemblyName));
            if (revitAPI != null)
                baseVersion += revitAPI.GetName().Version.Major;
            return baseVersion;
        }
    }
}
