/*
 * The rules under the circuit commands that are followed through the code here: which instances
 * the collector gives, how the factory makes circuits, finds panels and removes members, what the
 * element selector and the connector helper return, how the system selector orders and selects,
 * and the settings file and log file the add-in keeps.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using ElectricalSystemCommands;
using Xunit;
using zalrator.ElectricalUtils.Automation;

namespace zalrator.ElectricalUtils.Tests
{
    /// <summary>
    /// Each test builds a fresh Document through Model, makes its edits inside Model.Change
    /// transactions, and then calls one add-in helper directly to check the ids, elements or
    /// strings it returns. Devices get distinct x positions and names, so results ordered by place,
    /// category or name can be told apart. Configuration and the logger's file are shared by the
    /// whole process. The tests that change them therefore put back fresh settings or delete the
    /// file before they end.
    /// </summary>
    public class RuleTests
    {
        private const ElectricalSystemType Data = ElectricalSystemType.Data;
        private const ElectricalSystemType Power = ElectricalSystemType.PowerCircuit;

        [Fact]
        public void CollectorKeepsUncircuitedInstancesOfTheTypeWithSubComponentsOnceInCategoryAndNameOrder()
        {
            var document = new Document();
            // Names run opposite to creation order and to x ("2" at x 1, "1" at x 2), so a name
            // sort shows up differently from a creation or position sort.
            var second = Model.Device(document, BuiltInCategory.OST_DataDevices, "2", 1, Data);
            var first = Model.Device(document, BuiltInCategory.OST_DataDevices, "1", 2, Data);
            var alarm = Model.Device(document, BuiltInCategory.OST_FireAlarmDevices, "0", 3, ElectricalSystemType.FireAlarm);
            var nested = Model.Device(document, BuiltInCategory.OST_CommunicationDevices, "9", 4, Data);
            // nested has a Data connector but the Communication category, and it is also reachable
            // as a sub-component of second while being listed in ids itself.
            second.AddSubComponent(nested);
            // first is placed on a Data circuit, so the default call must skip it; alarm has only
            // a FireAlarm connector and never matches Data.
            Model.Circuit(Data, first);
            var ids = new[] { second.Id, first.Id, alarm.Id, nested.Id };
            var collector = new ElectricalSystemCollector();

            // With the defaults, alarm (wrong type) and first (already on a circuit) drop out.
            // nested still appears exactly once, and its Communication category sorts ahead of the
            // Data category of second.
            Assert.Equal(new[] { nested.Id, second.Id }, collector.GetOrderedUnsystemedInstances(document, ids, Data).Select(i => i.Id));
            // With false and true as the extra arguments, the circuited first is kept, and within
            // the Data category the name "1" sorts before "2".
            Assert.Equal(new[] { nested.Id, first.Id, second.Id }, collector.GetOrderedUnsystemedInstances(document, ids, Data, false, true).Select(i => i.Id));
        }

        [Fact]
        public void CollectorFindsSwitchSystemsOfPoweredFixturesAndOfLightingDevices()
        {
            var document = new Document();
            var switched = Model.Device(document, BuiltInCategory.OST_LightingFixtures, "switched", 1, Power);
            var unswitched = Model.Device(document, BuiltInCategory.OST_LightingFixtures, "unswitched", 2, Power);
            var unpowered = Model.Device(document, BuiltInCategory.OST_LightingFixtures, "unpowered", 3, Data);
            var outlet = Model.Device(document, BuiltInCategory.OST_ElectricalFixtures, "outlet", 4, Power);
            // The switch's only connector is in DomainUndefined, so the switch is tied to the
            // switch system through that connector alone.
            var lightSwitch = new FamilyInstance(document, BuiltInCategory.OST_LightingDevices, new MEPModel());
            var switchConnector = new Connector(lightSwitch, Domain.DomainUndefined);
            var switchSystem = new MEPSystem(document, BuiltInCategory.OST_SwitchSystem);
            var members = new ConnectorSet();
            members.Insert(switched.MEPModel.ConnectorManager.Connectors.OfType<Connector>().Single());
            members.Insert(switchConnector);
            // The switch system gets the switched fixture's single power connector plus the switch
            // connector, inside a transaction.
            Model.Change(document, () => { switchSystem.Add(members); return switchSystem; });
            var collector = new ElectricalSystemCollector();

            // A powered lighting fixture that belongs to a switch system gives true along with
            // that system.
            Assert.True(collector.TryGetMepSystem(switched, out MEPSystem system));
            Assert.Same(switchSystem, system);
            // A powered lighting fixture with no switch system still gives true, but the system is
            // null. Asking for Data in place of the default gives false.
            Assert.True(collector.TryGetMepSystem(unswitched, out system));
            Assert.Null(system);
            Assert.False(collector.TryGetMepSystem(unswitched, out _, Data));
            // A lighting fixture with only a Data connector gives false, and so does a powered
            // fixture outside the lighting category.
            Assert.False(collector.TryGetMepSystem(unpowered, out _));
            Assert.False(collector.TryGetMepSystem(outlet, out _));
            // The system type is passed as a literal 0, which C# converts to any enum. With the
            // last flag true, only unswitched comes back: switched already has a switch system,
            // and outlet is not a lighting fixture.
            Assert.Equal(new[] { unswitched.Id }, collector.GetOrderedUnsystemedInstances(document, new[] { switched.Id, unswitched.Id, outlet.Id }, 0, true).Select(i => i.Id));

            // Looking up by category, the lighting device finds the switch system, but the fixture
            // does not, even though it is a member.
            Assert.True(collector.TryGetMepSystemByCategory(lightSwitch, out system));
            Assert.Same(switchSystem, system);
            Assert.False(collector.TryGetMepSystemByCategory(switched, out _));
        }

        [Fact]
        public void CollectorReadsTheGreatestAssociatedVoltageAndPoles()
        {
            var document = new Document();
            // Both parameter definitions are written onto every fixture, but only associated
            // fixtures link them to the connector's voltage and pole settings.
            var voltage = new ParameterElement(document, "Voltage");
            var poles = new ParameterElement(document, "Poles");
            // Builds a power fixture named after its voltage, sets both values and, when
            // associated is true, ties both parameters to the connector info.
            FamilyInstance Fixture(string volts, string pole, bool associated)
            {
                var fixture = Model.Device(document, BuiltInCategory.OST_ElectricalFixtures, volts, 1, Power);
                fixture.AddParameter(voltage.GetDefinition(), volts);
                fixture.AddParameter(poles.GetDefinition(), pole);
                var info = (MEPFamilyConnectorInfo)fixture.MEPModel.ConnectorManager.Connectors.OfType<Connector>().Single().GetMEPConnectorInfo();
                if (associated)
                {
                    info.AssociateFamilyParameter(BuiltInParameter.RBS_ELEC_VOLTAGE, voltage.Id);
                    info.AssociateFamilyParameter(BuiltInParameter.RBS_ELEC_NUMBER_OF_POLES, poles.Id);
                }
                return fixture;
            }
            // The 120 V / 1 and 208 V / 3 fixtures are associated; the 480 V / 4 fixture is not,
            // despite having the highest values.
            var ids = new[] { Fixture("120 V", "1", true), Fixture("208 V", "3", true), Fixture("480 V", "4", false) }.Select(f => f.Id).ToList();
            var collector = new ElectricalSystemCollector();

            // The greatest associated pair is 208 V and 3, so the unlinked 480 V fixture has no
            // effect on the result.
            Assert.True(collector.TryGetMaxParameterValues(document, ids, out string volts, out string pole));
            Assert.Equal("208 V", volts);
            Assert.Equal("3", pole);
            // With only the unassociated fixture, the call returns false and sets volts to
            // string.Empty.
            Assert.False(collector.TryGetMaxParameterValues(document, ids.Skip(2).ToList(), out volts, out pole));
            Assert.Equal(string.Empty, volts);
        }

        [Fact]
        public void FactoryAssignsEachTypeOfCircuitToItsKindOfPanel()
        {
            var document = new Document();
            var outlet = Model.Device(document, BuiltInCategory.OST_ElectricalFixtures, "outlet", 1, Power);
            var phone = Model.Device(document, BuiltInCategory.OST_TelephoneDevices, "phone", 2, ElectricalSystemType.Telephone);
            var jack = Model.Device(document, BuiltInCategory.OST_DataDevices, "jack", 3, Data);
            var factory = new ElectricalSystemFactory();

            // Before any panel exists, AssignPanel leaves BaseEquipment null without throwing, and
            // AssignPanel(null) returns null.
            var unassigned = Model.Change(document, () => factory.AssignPanel(factory.CreateSystem(document, new[] { phone }, ElectricalSystemType.Telephone)));
            Assert.Null(unassigned.BaseEquipment);
            Assert.Null(factory.AssignPanel(null));

            // The panels are created in the order other, panel board, switchboard, and that is
            // also the order in which candidates come back.
            var other = Model.Panel(document, PartType.OtherPanel);
            var panelBoard = Model.Panel(document, PartType.PanelBoard);
            var switchBoard = Model.Panel(document, PartType.SwitchBoard);
            // Power accepts only a PanelBoard, Data accepts all three part types, and Telephone
            // accepts only a SwitchBoard.
            Assert.Equal(new[] { panelBoard }, factory.GetPanelCandidates(document, Power));
            Assert.Equal(new[] { other, panelBoard, switchBoard }, factory.GetPanelCandidates(document, Data));
            Assert.Equal(new[] { switchBoard }, factory.GetPanelCandidates(document, ElectricalSystemType.Telephone));

            // The power circuit goes to its single candidate. The earlier telephone circuit is
            // assigned once a switchboard exists. The data circuit gets its first candidate,
            // other.
            var powerCircuit = Model.Change(document, () => factory.AssignPanel(factory.CreateSystem(document, new[] { outlet }, Power)));
            Assert.Same(panelBoard, powerCircuit.BaseEquipment);
            Model.Change(document, () => factory.AssignPanel(unassigned));
            Assert.Same(switchBoard, unassigned.BaseEquipment);
            var dataCircuit = Model.Change(document, () => factory.AssignPanel(factory.CreateSystem(document, new[] { jack }, Data)));
            Assert.Same(other, dataCircuit.BaseEquipment);
            // The power circuit holds just the outlet that was passed to CreateSystem.
            Assert.Equal(new[] { outlet }, powerCircuit.Elements.OfType<Element>());
        }

        [Fact]
        public void FactoryRemovesAMemberAndKeepsThePanelOrDeletesTheMepSystem()
        {
            var document = new Document();
            var kept = Model.Device(document, BuiltInCategory.OST_DataDevices, "kept", 1, Data);
            var removed = Model.Device(document, BuiltInCategory.OST_DataDevices, "removed", 2, Data);
            var panel = Model.Panel(document, PartType.SwitchBoard);
            // The circuit holds kept and removed, and the switchboard is the only panel, so
            // AssignPanel puts the circuit on it.
            var circuit = Model.Circuit(Data, kept, removed);
            var switchSystem = new MEPSystem(document, BuiltInCategory.OST_SwitchSystem);
            var factory = new ElectricalSystemFactory();
            Model.Change(document, () => factory.AssignPanel(circuit));

            // Removing one of two members keeps the circuit, its panel, and the panel's list of
            // assigned systems.
            Model.Change(document, () => { factory.RemoveFromSystem(document, removed, circuit); return circuit; });
            Assert.Equal(new[] { kept }, circuit.Elements.OfType<Element>());
            Assert.Same(panel, circuit.BaseEquipment);
            Assert.Equal(new[] { circuit }, panel.MEPModel.AssignedElectricalSystems.OfType<ElectricalSystem>());

            // Removing kept from a switch system it never joined leaves that system in the
            // document.
            Model.Change(document, () => { factory.RemoveFromMepSystem(document, kept, switchSystem); return switchSystem; });
            Assert.Same(switchSystem, document.GetElement(switchSystem.Id));
            // Removing the last member deletes the circuit: GetElement then returns null and the
            // panel's list of assigned systems is empty.
            Model.Change(document, () => { factory.RemoveFromMepSystem(document, kept, circuit); return circuit; });
            Assert.Null(document.GetElement(circuit.Id));
            Assert.Empty(panel.MEPModel.AssignedElectricalSystems);
        }

        [Fact]
        public void ElementSelectorPicksByRectangleWhenNothingIsSelected()
        {
            var document = new Document();
            var uiapp = Model.Open(document);
            var device = Model.Device(document, BuiltInCategory.OST_DataDevices, "device", 1, Data);
            var selection = uiapp.ActiveUIDocument.Selection;
            var selector = new ElementSelector();

            // With nothing selected and no queued rectangle pick, the result is empty.
            Assert.Empty(selector.GetElements(uiapp.ActiveUIDocument));
            // The queued ids answer the next rectangle prompt, are returned, and also become the
            // active selection.
            selection.RectanglePicks.Enqueue(new[] { device.Id });
            Assert.Equal(new[] { device.Id }, selector.GetElementIds(uiapp.ActiveUIDocument));
            Assert.Equal(new[] { device.Id }, selection.GetElementIds());
        }

        [Fact]
        public void ElementSelectorAddsParentAndSubComponentsOnce()
        {
            var document = new Document();
            var uiapp = Model.Open(document);
            var parent = Model.Device(document, BuiltInCategory.OST_DataDevices, "parent", 1, Data);
            var child = Model.Device(document, BuiltInCategory.OST_DataDevices, "child", 1, Data);
            parent.AddSubComponent(child);
            var selector = new ElementSelector();

            Model.Select(uiapp, child);
            // Selecting only the child returns the child first and then adds its parent.
            Assert.Equal(new[] { child.Id, parent.Id }, selector.GetElementIds(uiapp.ActiveUIDocument));
            Model.Select(uiapp, parent, child);
            // With both parent and child selected, each appears once, in selection order.
            Assert.Equal(new[] { parent.Id, child.Id }, selector.GetElementIds(uiapp.ActiveUIDocument));
        }

        [Fact]
        public void ConnectorHelperFollowsOneDomainToTheOtherOwners()
        {
            var document = new Document();
            var first = Model.Device(document, BuiltInCategory.OST_DataDevices, "first", 1, Data);
            var second = Model.Device(document, BuiltInCategory.OST_DataDevices, "second", 2, Data);
            // A piping connector on first that is connected to nothing.
            new Connector(first, Domain.DomainPiping);
            var circuit = Model.Circuit(Data, first, second);
            var helper = new ConnectorHelper();

            // Without a domain argument, first reaches only the circuit, so the piping connector
            // is ignored.
            Assert.Equal(new Element[] { circuit }, helper.GetConnectedElements(first));
            Assert.Empty(helper.GetConnectedElements(first, Domain.DomainPiping));
            // GetConnectors still lists the unconnected piping connector, while
            // GetConnectedElements finds nothing in that domain.
            Assert.Single(helper.GetConnectors(first, Domain.DomainPiping));
            // From the circuit, the connected owners are its two members, in the order they were
            // passed to Circuit.
            Assert.Equal(new Element[] { first, second }, helper.GetConnectedElements(circuit));
            // null, an instance with no MEP model, and a view have no connector set: the first two
            // give null and the view gives an empty result.
            Assert.Null(helper.GetConnectorSet(null));
            Assert.Null(helper.GetConnectorSet(new FamilyInstance(document, BuiltInCategory.OST_GenericModel)));
            Assert.Empty(helper.GetConnectors(document.ActiveView));
        }

        [Fact]
        public void SystemSelectorFindsByLengthAndSelectReplacesTheSelection()
        {
            var document = new Document();
            var uiapp = Model.Open(document);
            var far = Model.Device(document, BuiltInCategory.OST_DataDevices, "far", 9, Data);
            var near = Model.Device(document, BuiltInCategory.OST_DataDevices, "near", 1, Data);
            var circuited = Model.Device(document, BuiltInCategory.OST_DataDevices, "circuited", 3, Data);
            Model.Circuit(Data, circuited);
            Model.Select(uiapp, far, near, circuited);
            var selection = uiapp.ActiveUIDocument.Selection;

            // Uncircuited Data devices come back with near (x 1) before far (x 9), and the
            // circuited device is left out. The selection stays as it was.
            Assert.Equal(new[] { near.Id, far.Id }, ElectricalSystemSelector.FindSystems(uiapp, Data));
            Assert.Equal(new[] { far.Id, near.Id, circuited.Id }, selection.GetElementIds());
            // This call returns nothing here even though circuited has a Data circuit, and it
            // leaves the selection unchanged.
            Assert.Empty(ElectricalSystemSelector.GetElectricalSystemsIncludingHidden(uiapp));
            Assert.Equal(new[] { far.Id, near.Id, circuited.Id }, selection.GetElementIds());
            // SelectDataSystems returns the same ids as FindSystems for Data and replaces the
            // selection with them.
            Assert.Equal(new[] { near.Id, far.Id }, ElectricalSystemSelector.SelectDataSystems(uiapp));
            Assert.Equal(new[] { near.Id, far.Id }, selection.GetElementIds());
            // With no telephone devices, both the result and the selection become empty.
            Assert.Empty(ElectricalSystemSelector.SelectTelephoneSystems(uiapp));
            Assert.Empty(selection.GetElementIds());
        }

        [Fact]
        public void SettingsDefaultToAnEnabledPanelAndKeepUpdates()
        {
            // A resource under a fresh random name has never been saved, so Get returns defaults,
            // with PanelModifyEnabled true.
            var missing = new FileResourcesJson<ConfigurationData>("missing-" + Guid.NewGuid());
            Assert.True(missing.Get().PanelModifyEnabled);

            // Set(null) reports success, and Get then returns the defaults.
            Assert.True(Configuration.Set(null));
            Assert.True(Configuration.Get().PanelModifyEnabled);
            // Update applies the delegate to the stored settings and reports success.
            Assert.True(Configuration.Update(c => c.PanelModifyEnabled = false));
            Assert.False(Configuration.Get().PanelModifyEnabled);
            // Puts fresh settings back, so later tests that start the app see the default flag.
            Configuration.Set(new ConfigurationData());
        }

        [Fact]
        public void LoggerWritesOnlyWhenItsFileExists()
        {
            var path = App.Logger.FilePath;
            File.Delete(path);
            // With the file deleted, WriteLine creates nothing.
            App.Logger.WriteLine("type", "text");
            Assert.False(File.Exists(path));

            // After Initialize(true) and one exception write, the file holds two lines.
            // Initialize() without the flag then leaves a single line.
            App.Logger.Initialize(true);
            App.Logger.WriteLine(new Exception("failed"));
            Assert.Equal(2, File.ReadAllLines(path).Length);
            App.Logger.Initialize();
            Assert.Single(File.ReadAllLines(path));
            // Deleting the file again returns the logger to the not-writing state seen at the
            // start.
            File.Delete(path);
        }

        [Fact]
        public void RevitVersionReadsTheLoadedRevitApi()
        {
            // The version number is read from the Revit API assembly loaded for the tests.
            Assert.Equal(2024, RevitVersion.VersionNumber);
        }
    }
}
