/*
 * Builds the add-in's ribbon at startup and removes it at shutdown. BuildRibbon creates two panels
 * on one tab: a main panel holding a single pulldown with every circuit command, gated by
 * AvailableOnProject, and a second panel laying out the same commands as stacked buttons, gated by
 * AvailableOnSelectionModify. The text, tooltips and images for each panel's buttons come from
 * UpdateRibbonSettings, which is applied once the buttons exist. The second panel's enabled state
 * is loaded from Configuration and saved again whenever the shared context-menu toggle changes.
 * RevitTask is initialized only after the ribbon is built.
 */
using Autodesk.Revit.UI;
using ElectricalSystemCommands;
using Resources;
using zalrator.ElectricalUtils.Revit.Availability;
using zalrator.ElectricalUtils.Revit.Commands;
using zalrator.ElectricalUtils.Revit.Extensions;
using zalrator.Revit.Async;
using zalrator.Revit.UI;
using zalrator.Revit.UI.ContextMenu;

namespace zalrator.ElectricalUtils.Revit
{
    public class App : IExternalApplication
    {
        /// <summary>
        /// These fields are set before BuildRibbon runs; helpURL becomes the Help link of every
        /// button through UpdateRibbonDescription.
        /// </summary>
        private readonly string helpURL = StringPool.GetString15();
        private readonly string tabName = StringPool.GetString35();
        private readonly string panelName = StringPool.GetString28();
        /// <summary>
        /// Returns only the main panel. The toggle handler below reads the static RibbonModifyPanel
        /// field directly, so that field must be assigned before any click can happen.
        /// </summary>
        internal RibbonPanel BuildRibbon(UIControlledApplication application)
        {
            RibbonThemedPanel = application.CreatePanel(tabName, panelName);

            // The pulldown title comes from the same pooled string as panelName. Its items list
            // the tag, select and remove commands first, followed by the nine circuit system
            // types.
            var pulldownButton = RibbonThemedPanel.CreatePulldownButton(StringPool.GetString28(),

                RibbonThemedPanel.NewPushButtonData<TagCircuitCommand, AvailableOnProject>(),
                RibbonThemedPanel.NewPushButtonData<SelectCircuitCommand, AvailableOnProject>(),
                RibbonThemedPanel.NewPushButtonData<RemoveCircuitCommand, AvailableOnProject>(),

                RibbonThemedPanel.NewPushButtonData<CommandPower, AvailableOnProject>(),
                RibbonThemedPanel.NewPushButtonData<CommandData, AvailableOnProject>(),
                RibbonThemedPanel.NewPushButtonData<CommandTelephone, AvailableOnProject>(),
                RibbonThemedPanel.NewPushButtonData<CommandSecurity, AvailableOnProject>(),
                RibbonThemedPanel.NewPushButtonData<CommandFireAlarm, AvailableOnProject>(),
                RibbonThemedPanel.NewPushButtonData<CommandNurseCall, AvailableOnProject>(),
                RibbonThemedPanel.NewPushButtonData<CommandControls, AvailableOnProject>(),
                RibbonThemedPanel.NewPushButtonData<CommandCommunication, AvailableOnProject>(),
                RibbonThemedPanel.NewPushButtonData<CommandSwitch, AvailableOnProject>()
            );

            pulldownButton.SetLargeImage(StringPool.GetString29());
            pulldownButton.SetListImageSize(Autodesk.Windows.RibbonImageSize.Standard);

            // Applies UpdateRibbonSettings to the buttons already on the panel, so it has to run
            // after they are created.
            UpdateRibbonPanelDescription(RibbonThemedPanel);

            // Appending a suffix gives the second panel a name distinct from the main panel on the
            // same tab. Resetting Title to panelName right after means both panels show the same
            // caption.
            RibbonModifyPanel = application.CreatePanel(tabName, panelName + StringPool.GetString30());

            RibbonModifyPanel.Title = panelName;
            // The panel starts disabled while its buttons are added; the saved setting applied
            // further down decides its final state.
            RibbonModifyPanel.Enabled = false;
            RibbonModifyPanel.FlowStackedItems(
                RibbonModifyPanel.CreatePushButton<TagCircuitCommand, AvailableOnSelectionModify>(),
                RibbonModifyPanel.CreatePushButton<SelectCircuitCommand, AvailableOnSelectionModify>(),
                RibbonModifyPanel.CreatePushButton<RemoveCircuitCommand, AvailableOnSelectionModify>(),

                RibbonModifyPanel.CreatePushButton<CommandPower, AvailableOnSelectionModify>(),
                RibbonModifyPanel.CreatePushButton<CommandData, AvailableOnSelectionModify>(),
                RibbonModifyPanel.CreatePushButton<CommandTelephone, AvailableOnSelectionModify>(),
                RibbonModifyPanel.CreatePushButton<CommandSecurity, AvailableOnSelectionModify>(),
                RibbonModifyPanel.CreatePushButton<CommandFireAlarm, AvailableOnSelectionModify>(),
                RibbonModifyPanel.CreatePushButton<CommandNurseCall, AvailableOnSelectionModify>(),
                RibbonModifyPanel.CreatePushButton<CommandControls, AvailableOnSelectionModify>(),
                RibbonModifyPanel.CreatePushButton<CommandCommunication, AvailableOnSelectionModify>(),
                RibbonModifyPanel.CreatePushButton<CommandSwitch, AvailableOnSelectionModify>()
                );

            UpdateRibbonPanelDescription(RibbonModifyPanel);

            // Restores the user's last choice, so the panel stays hidden or shown across sessions.
            RibbonModifyPanel.Enabled = Configuration.Get().PanelModifyEnabled;
            RibbonModifyPanel.MoveToRibbonTab().GetRibbonPanel().AutoVisibleWhenAnyRibbonAvailable();

            // A single toggle instance is attached to both panels' context menus, so it has one
            // IsChecked state. The handler copies IsChecked into Enabled and then saves Enabled,
            // so the stored value always matches the panel.
            var toggleMenuItem = new RibbonToggleMenuItem(StringPool.GetString31(), StringPool.GetString32(), (sender, e) =>
            {
                var menuItem = sender as RibbonToggleMenuItem;
                RibbonModifyPanel.Enabled = menuItem.IsChecked;
                Configuration.Update(config => config.PanelModifyEnabled = RibbonModifyPanel.Enabled);
            });
            // The initial check mirrors the restored state so the first click flips it correctly:
            // if the saved value is false, the toggle starts unchecked, a click checks it, the
            // panel is enabled and true is saved.
            toggleMenuItem.IsChecked = RibbonModifyPanel.Enabled;

            RibbonThemedPanel.GetRibbonPanel().CreateContextMenu(toggleMenuItem);
            RibbonModifyPanel.GetRibbonPanel().CreateContextMenu(toggleMenuItem);
            // This extra menu item is added to the main panel only, and ApiHost.ShowInfo runs when
            // it is clicked.
            RibbonThemedPanel.GetRibbonPanel().CreateContextMenu(
                new RibbonMenuItem(StringPool.GetString33(), ApiHost.ShowInfo) { ToolTip = StringPool.GetString34() });

            return RibbonThemedPanel;
        }

        // Settings
        private void UpdateRibbonSettings(RibbonSettings ribbon)
        {
            ribbon.AddDefault(UpdateRibbonDescription);

            ribbon.Add<TagCircuitCommand>(d => { d.Text = StringPool.GetString283(); d.ToolTip = StringPool.GetString284(); d.LargeImage = StringPool.GetString29(); });
            ribbon.Add<SelectCircuitCommand>(d => { d.Text = StringPool.GetString285(); d.ToolTip = StringPool.GetString286(); d.ToolTip += StringPool.GetString287(); d.LargeImage = StringPool.GetString288(); });
            ribbon.Add<RemoveCircuitCommand>(d => { d.Text = StringPool.GetString22(); d.ToolTip = StringPool.GetString289(); d.ToolTip += StringPool.GetString290(); d.LargeImage = StringPool.GetString291(); });

            ribbon.Add<CommandPower>(d => { d.Text = StringPool.GetString292(); d.ToolTip = StringPool.GetString293(); d.LongDescription = StringPool.GetString294(); d.LargeImage = StringPool.GetString295(); });
            ribbon.Add<CommandData>(d => { d.Text = StringPool.GetString296(); d.ToolTip = StringPool.GetString297(); d.LongDescription = StringPool.GetString294(); d.LargeImage = StringPool.GetString298(); });
            ribbon.Add<CommandTelephone>(d => { d.Text = StringPool.GetString299(); d.ToolTip = StringPool.GetString300(); d.LongDescription = StringPool.GetString294(); d.LargeImage = StringPool.GetString301(); });
            ribbon.Add<CommandSecurity>(d => { d.Text = StringPool.GetString302(); d.ToolTip = StringPool.GetString303(); d.LongDescription = StringPool.GetString294(); d.LargeImage = StringPool.GetString304(); });
            ribbon.Add<CommandFireAlarm>(d => { d.Text = StringPool.GetString305(); d.ToolTip = StringPool.GetString306(); d.LongDescription = StringPool.GetString294(); d.LargeImage = StringPool.GetString307(); });
            ribbon.Add<CommandNurseCall>(d => { d.Text = StringPool.GetString308(); d.ToolTip = StringPool.GetString309(); d.LongDescription = StringPool.GetString294(); d.LargeImage = StringPool.GetString310(); });
            ribbon.Add<CommandControls>(d => { d.Text = StringPool.GetString311(); d.ToolTip = StringPool.GetString312(); d.LongDescription = StringPool.GetString294(); d.LargeImage = StringPool.GetString313(); });
            ribbon.Add<CommandCommunication>(d => { d.Text = StringPool.GetString314(); d.ToolTip = StringPool.GetString315(); d.LongDescription = StringPool.GetString294(); d.LargeImage = StringPool.GetString316(); });
            ribbon.Add<CommandSwitch>(d => { d.Text = StringPool.GetString317(); d.ToolTip = StringPool.GetString318(); d.LongDescription = StringPool.GetString319(); d.LargeImage = StringPool.GetString320(); });
        }
        private void UpdateRibbonDescription(RibbonDescription ribbon)
        {
            ribbon.Text = StringPool.GetString28();
            ribbon.ToolTip = StringPool.GetString36();
            ribbon.Help = helpURL;
        }

        private void UpdateRibbonPanelDescription(RibbonPanel ribbonPanel)
        {
            ribbonPanel.UpdateRibbonDescription(UpdateRibbonSettings);
        }

        /// <summary>
        /// Static, so OnShutdown can reach the panels that BuildRibbon created.
        /// </summary>
        private static RibbonPanel RibbonThemedPanel;
        private static RibbonPanel RibbonModifyPanel;

        /// <summary>
        /// Returns Succeeded whenever BuildRibbon does not throw. An exception from it propagates
        /// before RevitTask.Initialize is reached.
        /// </summary>
        public Result OnStartup(UIControlledApplication application)
        {
            BuildRibbon(application);
            RevitTask.Initialize();
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            // The null-conditional calls skip any panel that was never created.
            RibbonThemedPanel?.Remove();
            RibbonModifyPanel?.Remove();
            return Result.Succeeded;
        }
    }
}
