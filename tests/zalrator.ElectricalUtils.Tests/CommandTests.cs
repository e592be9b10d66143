/*
 * The commands that run here, each through its own entry point against a model in the stand-in:
 * tagging, connecting circuits to a picked panel, reconnecting by picked points, selecting
 * connected elements, the availability classes and the developer commands.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using ElectricalSystemCommands;
using Resources;
using Xunit;
using zalrator.ElectricalUtils.Revit.Availability;
using zalrator.ElectricalUtils.Revit.Commands;
using zalrator.ElectricalUtils.Revit.Commands.Tests;
using zalrator.Revit.UI;

namespace zalrator.ElectricalUtils.Tests
{
    /// <summary>
    /// Each test builds its own Document and session through Model and queues clicks and picks on
    /// the selection before a command runs. It then checks the model that the command left behind.
    /// UIThemeManager.CurrentTheme is static and shared, so the theme test sets it itself before
    /// toggling.
    /// </summary>
    public class CommandTests
    {
        /// <summary>
        /// Calls IExternalCommand.Execute with data from Model.CommandData and an empty ElementSet;
        /// any message the command sets is dropped, and only the Result is returned.
        /// </summary>
        private static Result Run(IExternalCommand command, UIApplication uiapp)
        {
            string message = null;
            return command.Execute(Model.CommandData(uiapp), ref message, new ElementSet());
        }

        /// <summary>
        /// Builds mechanical equipment with one piping-domain connector, the kind of element the
        /// tag command is expected to tag; x is handed to Model.Box.
        /// </summary>
        private static FamilyInstance PipedElement(Document document, double x)
        {
            var element = new FamilyInstance(document, BuiltInCategory.OST_MechanicalEquipment, new MEPModel());
            new Connector(element, Domain.DomainPiping);
            Model.Box(element, x);
            return element;
        }

        /// <summary>
        /// Collects the tags in the document's own active view, in the order the collector yields
        /// them; the family check passes the family document here.
        /// </summary>
        private static IndependentTag[] Tags(Document document) =>
            new FilteredElementCollector(document, document.ActiveView.Id).OfClass(typeof(IndependentTag)).Cast<IndependentTag>().ToArray();

        [Fact]
        public void TagCommandTagsOnlyUntaggedElementsWithPipingConnectors()
        {
            var document = new Document();
            var uiapp = Model.Open(document);
            var piped = PipedElement(document, 0);
            // The box and location are overwritten so the expected tag head can be worked out: the
            // box centre is (1, 1, 1) and the location point is the origin.
            piped.BoundingBox = new BoundingBoxXYZ { Min = XYZ.Zero, Max = new XYZ(2, 2, 2) };
            piped.Location = new LocationPoint(XYZ.Zero);
            var electrical = Model.Device(document, BuiltInCategory.OST_DataDevices, "device", 5, ElectricalSystemType.Data);
            var tagged = PipedElement(document, 10);
            // tagged gets its tag before the command runs, so the command has to leave it with
            // that one tag only.
            Model.Change(document, () => IndependentTag.Create(document, document.ActiveView.Id, new Reference(tagged), false, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal, XYZ.Zero));
            Model.Select(uiapp, piped, electrical, tagged);

            Assert.Equal(Result.Succeeded, Run(new TagCircuitCommand(), uiapp));

            var tags = Tags(document);
            // Exactly two tags are expected. The data device is skipped, tagged keeps its earlier
            // tag, and piped gets the new one, which is listed second.
            Assert.Equal(new[] { tagged.Id, piped.Id }, tags.Select(t => t.GetTaggedLocalElement().Id));
            // The box centre is 1.41 ft from the location point, so the tag moves along the
            // facing direction by 0.4 / 0.3048 ft at 1:100.
            var head = tags[1].TagHeadPosition;
            // Worked value: 0.4 / 0.3048 ≈ 1.3123, so the head is expected at (1, 2.3123, 1),
            // shifted from the box centre along Y alone.
            Assert.Equal(1, head.X, 6);
            Assert.Equal(1 + 0.4 / 0.3048, head.Y, 6);
            Assert.Equal(1, head.Z, 6);
            Assert.False(tags[1].HasLeader);
        }

        [Fact]
        public void PostCommandClicksTheRibbonItemItFinds()
        {
            var application = RevitApplication.UIControlledApplication;
            var app = new Revit.App();
            var main = app.BuildRibbon(application);
            try
            {
                var document = new Document();
                var uiapp = Model.Open(document);
                var piped = PipedElement(document, 0);
                Model.Select(uiapp, piped);
                // The ribbon holds a single pulldown, and its first push button is the tag button.
                // Its id is set to the StringPool value so that CommandPostCommand finds and
                // clicks that button.
                var tagButton = ((PulldownButton)main.GetItems().Single()).GetItems().First();
                tagButton.GetRibbonItem().Id = StringPool.GetString63();

                // The click runs the tag command on the selection, so the only tag in the view is
                // on piped.
                Run(new CommandPostCommand(), uiapp);
                Assert.Equal(piped.Id, Tags(document).Single().GetTaggedLocalElement().Id);

                // The availability class refuses a family document, so the click runs nothing.
                var family = new Document(true);
                Model.Select(Model.Open(family), PipedElement(family, 0));
                Run(new CommandPostCommand(), uiapp);
                Assert.Empty(Tags(family));
            }
            finally
            {
                // OnShutdown sits in finally, so it runs even when an assertion above fails.
                app.OnShutdown(application);
            }
        }

        [Fact]
        public void ConnectSystemsConnectsTheSelectedCircuitsToThePickedPanelByLength()
        {
            var document = new Document();
            var uiapp = Model.Open(document);
            var far = Model.Device(document, BuiltInCategory.OST_DataDevices, "far", 9, ElectricalSystemType.Data);
            var near = Model.Device(document, BuiltInCategory.OST_DataDevices, "near", 1, ElectricalSystemType.Data);
            var farCircuit = Model.Circuit(ElectricalSystemType.Data, far);
            var nearCircuit = Model.Circuit(ElectricalSystemType.Data, near);
            var panel = Model.Panel(document, PartType.OtherPanel);
            Model.Select(uiapp, far, near);
            var selection = uiapp.ActiveUIDocument.Selection;
            // A click on a device is refused by the filter; the panel is taken.
            selection.ObjectPicks.Enqueue(near.Id);
            selection.ObjectPicks.Enqueue(panel.Id);

            // The refused click on near is used up before the panel is taken, which leaves the
            // queue empty.
            new PanelConnector(uiapp).ConnectSystems(ElectricalSystemType.Data);

            // Circuits are assigned nearest first: near at x 1 comes before far at x 9, even
            // though the selection lists far first.
            Assert.Equal(new[] { nearCircuit.Id, farCircuit.Id }, panel.MEPModel.AssignedElectricalSystems.OfType<ElectricalSystem>().Select(s => s.Id));
            // The command leaves the user's selection as it was.
            Assert.Equal(new[] { far.Id, near.Id }, selection.GetElementIds());
        }

        [Fact]
        public void ConnectSystemsDoesNothingWhenThePickIsRefusedOrThereIsNoCircuit()
        {
            var document = new Document();
            var uiapp = Model.Open(document);
            var device = Model.Device(document, BuiltInCategory.OST_DataDevices, "device", 1, ElectricalSystemType.Data, ElectricalSystemType.FireAlarm);
            var circuit = Model.Circuit(ElectricalSystemType.Data, device);
            var switchBoard = Model.Panel(document, PartType.SwitchBoard);
            Model.Select(uiapp, device);
            var selection = uiapp.ActiveUIDocument.Selection;

            // The only queued pick is the device, which the filter refuses. The queue then runs
            // out, the pick is cancelled, and the circuit stays unconnected.
            selection.ObjectPicks.Enqueue(device.Id);
            new PanelConnector(uiapp).ConnectSystems(ElectricalSystemType.Data);
            Assert.Null(circuit.BaseEquipment);

            // The device has a FireAlarm entry but no fire-alarm circuit, so the command returns
            // before picking. The switchboard stays in the queue and nothing is connected.
            selection.ObjectPicks.Enqueue(switchBoard.Id);
            new PanelConnector(uiapp).ConnectSystems(ElectricalSystemType.FireAlarm);
            Assert.Single(selection.ObjectPicks);
            Assert.Null(circuit.BaseEquipment);
        }

        [Fact]
        public void ConnectAllSystemsTakesOnlyAPowerPanelAndGivesItADistributionSystem()
        {
            var document = new Document();
            var uiapp = Model.Open(document);
            var device = Model.Device(document, BuiltInCategory.OST_ElectricalFixtures, "outlet", 1, ElectricalSystemType.PowerCircuit);
            var circuit = Model.Circuit(ElectricalSystemType.PowerCircuit, device);
            var switchBoard = Model.Panel(document, PartType.SwitchBoard);
            var panelBoard = Model.Panel(document, PartType.PanelBoard);
            // This is the only distribution system type in the document, and it is the one the
            // last assertion expects on the panelboard.
            var distribution = new DistributionSysType(document, "120/208");
            Model.Select(uiapp, device);
            // The switchboard is queued first and refused for a power circuit; the panelboard
            // queued after it is taken.
            uiapp.ActiveUIDocument.Selection.ObjectPicks.Enqueue(switchBoard.Id);
            uiapp.ActiveUIDocument.Selection.ObjectPicks.Enqueue(panelBoard.Id);

            new PanelConnector(uiapp).ConnectAllSystems();

            Assert.Equal(panelBoard.Id, circuit.BaseEquipment.Id);
            Assert.Same(distribution, ((ElectricalEquipment)panelBoard.MEPModel).DistributionSystem);
        }

        /// <summary>
        /// Makes three data circuits from devices at x 9, 1 and 5, connected to one switchboard in
        /// that order, plus a loose circuit at x 3 that is not connected. All four circuits are
        /// selected, and the three connected ones are returned in creation order.
        /// </summary>
        private static (UIApplication, FamilyInstance, ElectricalSystem[]) PanelWithCircuits()
        {
            var document = new Document();
            var uiapp = Model.Open(document);
            var panel = Model.Panel(document, PartType.SwitchBoard);
            var circuits = new[] { 9, 1, 5 }
                .Select(x => Model.Circuit(ElectricalSystemType.Data, Model.Device(document, BuiltInCategory.OST_DataDevices, "d" + x, x, ElectricalSystemType.Data)))
                .ToArray();
            foreach (var circuit in circuits) Model.Change(document, () => { circuit.SelectPanel(panel); return circuit; });
            var loose = Model.Circuit(ElectricalSystemType.Data, Model.Device(document, BuiltInCategory.OST_DataDevices, "loose", 3, ElectricalSystemType.Data));
            Model.Select(uiapp, circuits.Append(loose).ToArray());
            return (uiapp, panel, circuits);
        }

        /// <summary>
        /// Gives the panel's assigned circuits as id values, in assignment order, so the tests can
        /// compare orders.
        /// </summary>
        private static long[] Assigned(FamilyInstance panel) =>
            panel.MEPModel.AssignedElectricalSystems.OfType<ElectricalSystem>().Select(s => s.Id.Value).ToArray();

        [Fact]
        public void ReconnectByOriginWithOnePointPutsTheNearestCircuitFirst()
        {
            var (uiapp, panel, circuits) = PanelWithCircuits();
            // With one point at the origin, the expected order is x 1, 5, 9, nearest first, and
            // the loose circuit is not added to the panel.
            uiapp.ActiveUIDocument.Selection.PointPicks.Enqueue(XYZ.Zero);

            new CircuitPanelCommand(uiapp).ReconnectByOrigin();

            Assert.Equal(new[] { circuits[1], circuits[2], circuits[0] }.Select(c => c.Id.Value), Assigned(panel));
        }

        [Fact]
        public void ReconnectByOriginWithTwoPointsSortsByWeightedDistanceDescending()
        {
            var (uiapp, panel, circuits) = PanelWithCircuits();
            var points = uiapp.ActiveUIDocument.Selection.PointPicks;
            // Three points are queued, and the later check that one remains shows that this path
            // takes two. With both points at the origin, the expected order x 9, 5, 1 is the
            // reverse of the one-point case.
            points.Enqueue(XYZ.Zero);
            points.Enqueue(XYZ.Zero);
            points.Enqueue(XYZ.Zero);

            new CircuitPanelCommand(uiapp).ReconnectByOrigin();

            Assert.Equal(new[] { circuits[0], circuits[2], circuits[1] }.Select(c => c.Id.Value), Assigned(panel));
            Assert.Single(points);
        }

        [Fact]
        public void ReconnectByOriginWithoutAPointChangesNothing()
        {
            var (uiapp, panel, circuits) = PanelWithCircuits();
            // No point is queued, so the pick is cancelled and the creation order 9, 1, 5 stays in
            // place.
            new CircuitPanelCommand(uiapp).ReconnectByOrigin();
            Assert.Equal(circuits.Select(c => c.Id.Value), Assigned(panel));
        }

        [Fact]
        public void SelectConnectedAddsTheCircuitsOfTheSelection()
        {
            var document = new Document();
            var uiapp = Model.Open(document);
            var device = Model.Device(document, BuiltInCategory.OST_DataDevices, "device", 1, ElectricalSystemType.Data);
            var circuit = Model.Circuit(ElectricalSystemType.Data, device);
            Model.Select(uiapp, device);

            // The Shift/Ctrl read that follows needs WPF, which only Revit's machines have.
            Record.Exception(() => new CircuitPanelCommand(uiapp).SelectConnectedElements());

            // The circuit is appended after the device. This holds whatever exception was
            // swallowed above, so the selection is set before the step that may throw.
            Assert.Equal(new[] { device.Id, circuit.Id }, uiapp.ActiveUIDocument.Selection.GetElementIds());
        }

        /// <summary>
        /// Builds a CategorySet from the document's own categories, because the availability checks
        /// take the categories apart from the selection.
        /// </summary>
        private static CategorySet Categories(Document document, params BuiltInCategory[] categories)
        {
            var set = new CategorySet();
            foreach (var category in categories) set.Insert(Category.GetCategory(document, category));
            return set;
        }

        [Fact]
        public void AvailableOnProjectNeedsAnOpenProject()
        {
            // A family document gives false, no active document gives false, and an open project
            // gives true.
            var uiapp = Model.Open(new Document(true));
            var availability = new AvailableOnProject();
            Assert.False(availability.IsCommandAvailable(uiapp, new CategorySet()));
            uiapp.ActiveUIDocument = null;
            Assert.False(availability.IsCommandAvailable(uiapp, new CategorySet()));
            Model.Open(new Document());
            Assert.True(availability.IsCommandAvailable(uiapp, new CategorySet()));
        }

        [Fact]
        public void AvailableOnSelectionNeedsAFamilyInstanceAmongFewCategories()
        {
            var document = new Document();
            var uiapp = Model.Open(document);
            var availability = new AvailableOnSelection();
            // A plain Element with the Walls category, not a family instance.
            var wall = new Element(document) { Category = Category.GetCategory(document, BuiltInCategory.OST_Walls) };
            var device = Model.Device(document, BuiltInCategory.OST_DataDevices, "device", 1);
            Model.Select(uiapp, wall);
            Assert.False(availability.IsCommandAvailable(uiapp, new CategorySet()));
            Assert.False(availability.IsCommandAvailable(uiapp, Categories(document, BuiltInCategory.OST_Walls)));
            // With only the wall selected, no category or Walls alone gives false, while adding
            // the other listed categories gives true.
            Assert.True(availability.IsCommandAvailable(uiapp, Categories(document, BuiltInCategory.OST_Walls, BuiltInCategory.OST_GenericModel,
                BuiltInCategory.OST_ConduitFitting, BuiltInCategory.OST_CableTrayFitting, BuiltInCategory.OST_ElectricalCircuit)));
            Model.Select(uiapp, wall, device);
            Assert.True(availability.IsCommandAvailable(uiapp, Categories(document, BuiltInCategory.OST_Walls, BuiltInCategory.OST_DataDevices)));
            Model.Open(new Document(true));
            // Once a family document is open, even the DataDevices category gives false.
            Assert.False(availability.IsCommandAvailable(uiapp, Categories(document, BuiltInCategory.OST_DataDevices)));
        }

        [Fact]
        public void AvailableOnSelectionModifyNeedsAListedCategory()
        {
            var document = new Document();
            var uiapp = Model.Open(document);
            var availability = new AvailableOnSelectionModify();
            // No category or Walls alone gives false, adding TelephoneDevices gives true, and a
            // family document turns it false again.
            Assert.False(availability.IsCommandAvailable(uiapp, new CategorySet()));
            Assert.False(availability.IsCommandAvailable(uiapp, Categories(document, BuiltInCategory.OST_Walls)));
            Assert.True(availability.IsCommandAvailable(uiapp, Categories(document, BuiltInCategory.OST_Walls, BuiltInCategory.OST_TelephoneDevices)));
            Model.Open(new Document(true));
            Assert.False(availability.IsCommandAvailable(uiapp, Categories(document, BuiltInCategory.OST_TelephoneDevices)));
        }

        [Fact]
        public void HasPowerAndNotHasPowerSelectPoweredAndPartlyUnpoweredInstances()
        {
            var document = new Document();
            var uiapp = Model.Open(document);
            var power = ElectricalSystemType.PowerCircuit;
            // half is given PowerCircuit twice but gets only one circuit; full gets one circuit,
            // and none gets no circuit.
            var half = Model.Device(document, BuiltInCategory.OST_ElectricalFixtures, "half", 1, power, power);
            var full = Model.Device(document, BuiltInCategory.OST_ElectricalFixtures, "full", 2, power);
            var none = Model.Device(document, BuiltInCategory.OST_ElectricalFixtures, "none", 3, power);
            Model.Circuit(power, half);
            Model.Circuit(power, full);
            var categories = Categories(document, BuiltInCategory.OST_ElectricalFixtures);

            // With only none selected, HasPower is not available.
            Model.Select(uiapp, none);
            Assert.False(new CommandHasPower().IsCommandAvailable(uiapp, categories));

            Model.Select(uiapp, half, full, none);
            Assert.True(new CommandHasPower().IsCommandAvailable(uiapp, categories));
            Run(new CommandHasPower(), uiapp);
            // HasPower keeps the instances that have a circuit, half and full, in selection order.
            Assert.Equal(new[] { half.Id, full.Id }, uiapp.ActiveUIDocument.Selection.GetElementIds());

            // NotHasPower runs on the selection HasPower left, half and full, yet its expected
            // result also holds none, which is not selected at that point.
            Assert.True(new CommandNotHasPower().IsCommandAvailable(uiapp, categories));
            Run(new CommandNotHasPower(), uiapp);
            Assert.Equal(new[] { half.Id, none.Id }, uiapp.ActiveUIDocument.Selection.GetElementIds());
        }

        [Fact]
        public void ThemeCommandTogglesDarkAndLight()
        {
            var uiapp = Model.Open(new Document());
            // CurrentTheme is static and outlives each test, so it is set to Light before the
            // first toggle.
            UIThemeManager.CurrentTheme = UITheme.Light;
            Run(new CommandTheme(), uiapp);
            Assert.Equal(UITheme.Dark, UIThemeManager.CurrentTheme);
            // A second run toggles the theme back, so the command flips the theme each time rather
            // than setting a fixed one.
            Run(new CommandTheme(), uiapp);
            Assert.Equal(UITheme.Light, UIThemeManager.CurrentTheme);
        }
    }
}
