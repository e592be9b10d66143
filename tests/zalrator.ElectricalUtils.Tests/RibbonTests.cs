/*
 * The start and stop of the add-in's modules, the ribbon they build, and the two context-menu
 * items: the Modify-panel toggle saved through Configuration, and the info item.
 */
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using ElectricalSystemCommands;
using Resources;
using Xunit;
using zalrator.Revit.UI;
using zalrator.Revit.UI.ContextMenu;
using RibbonPanel = Autodesk.Windows.RibbonPanel;

namespace zalrator.ElectricalUtils.Tests
{
    /// <summary>
    /// Starts and stops Revit.App against the shared UIControlledApplication and reads the
    /// resulting ribbon through ComponentManager and the Revit UI API. Every test calls OnShutdown
    /// in a finally block, so cleanup runs even when an assertion fails. Tests that depend on the
    /// Modify-panel flag first set Configuration before startup. The commands array gives the
    /// expected item order for both the main pulldown and the Modify flow panel. One test drives
    /// ApplicationStartup on its own to check the API controller's lifecycle.
    /// </summary>
    public class RibbonTests
    {
        /// <summary>
        /// Short names of the command classes, in the order both panels show them. The startup test
        /// compares each item Id by its text after the last '%', and the binding test prefixes each
        /// name with the Commands namespace.
        /// </summary>
        private static readonly string[] commands =
        {
            "TagCircuitCommand", "SelectCircuitCommand", "RemoveCircuitCommand", "CommandPower", "CommandData", "CommandTelephone",
            "CommandSecurity", "CommandFireAlarm", "CommandNurseCall", "CommandControls", "CommandCommunication", "CommandSwitch",
        };

        /// <summary>
        /// Returns null when either the tab or a panel with that source name is missing; the
        /// assertions after shutdown rely on this.
        /// </summary>
        private static RibbonPanel FindPanel(string tab, string name) =>
            ComponentManager.Ribbon.FindTab(tab)?.Panels.FirstOrDefault(p => p.Source.Name == name);

        private static RibbonPanel MainPanel => FindPanel(StringPool.GetString35(), StringPool.GetString28());
        /// <summary>
        /// The Modify panel's source name is the main name with a second pooled string appended.
        /// </summary>
        private static RibbonPanel ModifyPanel => FindPanel("Modify", StringPool.GetString28() + StringPool.GetString30());

        [Fact]
        public void StartupBuildsBothPanelsAndShutdownRemovesThem()
        {
            var application = RevitApplication.UIControlledApplication;
            var app = new Revit.App();
            // Fresh settings give the default flag, so the later IsEnabled check expects the
            // Modify panel to be enabled.
            Configuration.Set(new ConfigurationData());
            app.OnStartup(application);
            try
            {
                // Single throws unless the main panel holds exactly one item, and the cast
                // requires that item to be a list button.
                var pulldown = (RibbonListButton)MainPanel.Source.Items.Single();
                Assert.Equal(StringPool.GetString28(), pulldown.Text);
                Assert.Equal(RibbonImageSize.Standard, pulldown.ListImageSize);
                // Split('%').Last() keeps the text after the last '%', or the whole Id when there
                // is no '%'.
                Assert.Equal(commands, pulldown.Items.Select(i => i.Id.Split('%').Last()));
                Assert.Equal(StringPool.GetString283(), pulldown.Items[0].Text);
                // Index 11 is the last of the twelve entries, CommandSwitch.
                Assert.Equal(StringPool.GetString319(), pulldown.Items[11].Description);

                Assert.Equal(StringPool.GetString28(), ModifyPanel.Source.Title);
                Assert.True(ModifyPanel.IsEnabled);
                var flow = (RibbonFlowPanel)ModifyPanel.Source.Items.Single();
                Assert.Equal(commands, flow.Items.Select(i => i.Id.Split('%').Last()));
                Assert.All(flow.Items, i => Assert.Equal(RibbonItemSize.Standard, i.Size));
                // A panel with the Modify panel's name must not also be placed on the add-in's own
                // tab.
                Assert.Null(FindPanel(StringPool.GetString35(), ModifyPanel.Source.Name));
            }
            finally
            {
                app.OnShutdown(application);
            }
            // After shutdown, both lookups must return null, so the panels are gone from both
            // tabs.
            Assert.Null(MainPanel);
            Assert.Null(ModifyPanel);
        }

        [Fact]
        public void ButtonsAreBoundToTheirCommandAndAvailabilityClasses()
        {
            var application = RevitApplication.UIControlledApplication;
            var app = new Revit.App();
            // BuildRibbon is called directly, without OnStartup, and returns the Revit API panel,
            // so the buttons are read through the Revit UI API and not through Autodesk.Windows.
            var main = app.BuildRibbon(application);
            try
            {
                var buttons = ((PulldownButton)main.GetItems().Single()).GetItems();
                // Each button's ClassName is the short command name under the Revit.Commands
                // namespace, in commands order.
                Assert.Equal(commands.Select(c => "zalrator.ElectricalUtils.Revit.Commands." + c), buttons.Select(b => b.ClassName));
                Assert.All(buttons, b => Assert.Equal(typeof(Revit.Availability.AvailableOnProject).FullName, b.AvailabilityClassName));
                Assert.All(buttons, b => Assert.Equal(StringPool.GetString15(), b.GetContextualHelp().HelpPath));
                // Every button's AssemblyName is the file path of the assembly that holds
                // Revit.App.
                Assert.All(buttons, b => Assert.Equal(typeof(Revit.App).Assembly.Location, b.AssemblyName));
            }
            finally
            {
                app.OnShutdown(application);
            }
        }

        [Fact]
        public void ModifyPanelToggleIsSavedAndRestored()
        {
            var application = RevitApplication.UIControlledApplication;
            var app = new Revit.App();
            // The flag is saved as false before startup, so the Modify panel must start disabled.
            Configuration.Set(new ConfigurationData { PanelModifyEnabled = false });
            app.OnStartup(application);
            try
            {
                Assert.False(ModifyPanel.IsEnabled);
                // The main panel's menu has exactly one toggle, and the Modify panel's menu holds
                // that same instance. One click therefore changes the state seen from both menus.
                var toggle = MainPanel.GetContextMenu().OfType<RibbonToggleMenuItem>().Single();
                Assert.Same(toggle, ModifyPanel.GetContextMenu().Single());
                Assert.False(toggle.IsChecked);
                // Clicking the unchecked toggle enables the Modify panel and stores
                // PanelModifyEnabled = true through Configuration.
                toggle.Click();
                Assert.True(ModifyPanel.IsEnabled);
                Assert.True(Configuration.Get().PanelModifyEnabled);
            }
            finally
            {
                app.OnShutdown(application);
            }
            // A second startup and shutdown must keep the stored true value, so the choice
            // survives a restart.
            app.OnStartup(application);
            app.OnShutdown(application);
            Assert.True(Configuration.Get().PanelModifyEnabled);
        }

        [Fact]
        public void InfoItemShowsNameAndVersion()
        {
            var application = RevitApplication.UIControlledApplication;
            var app = new Revit.App();
            app.OnStartup(application);
            try
            {
                // The info item is the menu entry that is not a toggle; Single throws unless there
                // is exactly one such entry.
                var info = MainPanel.GetContextMenu().Single(i => !(i is RibbonToggleMenuItem));
                Assert.Equal(StringPool.GetString34(), info.ToolTip);
                info.Click();
            }
            finally
            {
                app.OnShutdown(application);
            }
            // The click is checked only after shutdown, by reading the last message recorded on
            // the API controller.
            var shown = ((zalrator.Revit.Api.ApiController)ApiHost.GetApiController()).Messages.Last();
            // The expected text is the assembly name and the version on two lines, joined by the
            // platform's newline.
            Assert.Equal("zalrator.ElectricalUtils" + System.Environment.NewLine + "1.8.0", shown);
        }

        [Fact]
        public void ModifyPanelShowsOnlyWhileAnItemIsEnabled()
        {
            var application = RevitApplication.UIControlledApplication;
            var app = new Revit.App();
            app.OnStartup(application);
            try
            {
                var items = ((RibbonFlowPanel)ModifyPanel.Source.Items.Single()).Items;
                // Disabling every flow-panel item hides the whole Modify panel, and enabling one
                // of them again (here the fourth) makes it visible.
                foreach (var item in items) item.IsEnabled = false;
                Assert.False(ModifyPanel.IsVisible);
                items[3].IsEnabled = true;
                Assert.True(ModifyPanel.IsVisible);
            }
            finally
            {
                app.OnShutdown(application);
            }
        }

        [Fact]
        public void StartupModuleStartsAndFinishesTheApiController()
        {
            var application = RevitApplication.UIControlledApplication;
            // ApplicationStartup runs without Revit.App, against the controller that ApiHost hands
            // out.
            var module = new ApplicationStartup();
            var controller = (zalrator.Revit.Api.ApiController)ApiHost.GetApiController();
            // Startup must succeed, initialize the Aps instance and set the controller's Uri to
            // the same pooled string the buttons use as their help path.
            Assert.Equal(Result.Succeeded, module.OnStartup(application));
            Assert.True(zalrator.Revit.Aps.Instance.IsInitialized);
            Assert.Equal(StringPool.GetString15(), controller.Uri);
            // Shutdown must finish the controller, after which ApiHost reports both IsUnlicensed
            // and IsNotFull.
            module.OnShutdown(application);
            Assert.True(controller.IsFinished);
            Assert.True(ApiHost.IsUnlicensed());
            Assert.True(ApiHost.IsNotFull());
        }
    }
}
