/*
 * Stand-in for Revit's MEP and electrical API (Autodesk.Revit.DB, Autodesk.Revit.DB.Electrical),
 * not Revit itself. Connectors know their owner, domain and system type, and link both ways
 * through AllRefs. A circuit made by ElectricalSystem.Create links each member's unused connector
 * of its type to a connector of its own; a panel keeps the circuits assigned to it in the order
 * they were attached. ElectricalSystems and AssignedElectricalSystems are read from those links.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Electrical;

namespace Autodesk.Revit.DB
{
    public class ConnectorSet : IEnumerable
    {
        private readonly List<Connector> connectors = new List<Connector>();
        public ConnectorSet() { }
        internal ConnectorSet(IEnumerable<Connector> connectors) { this.connectors.AddRange(connectors); }
        public bool Contains(Connector connector) => connectors.Contains(connector);
        public bool Insert(Connector connector)
        {
            if (Contains(connector)) return false;
            connectors.Add(connector);
            return true;
        }
        internal bool Remove(Connector connector) => connectors.Remove(connector);
        public IEnumerator GetEnumerator() => connectors.ToList().GetEnumerator();
    }

    public class ConnectorManager
    {
        internal ConnectorManager() { }
        public Element Owner { get; internal set; }
        public ConnectorSet Connectors { get; } = new ConnectorSet();
    }

    public class MEPConnectorInfo { }

    public class MEPFamilyConnectorInfo : MEPConnectorInfo
    {
        private readonly Dictionary<ElementId, ElementId> associations = new Dictionary<ElementId, ElementId>();
        internal MEPFamilyConnectorInfo() { }
        public ElementId GetAssociateFamilyParameterId(ElementId connectorParameterId) =>
            associations.TryGetValue(connectorParameterId, out ElementId id) ? id : ElementId.InvalidElementId;
        /// <summary>
        /// Stand-in's own: associates a connector parameter with a family parameter.
        /// </summary>
        public void AssociateFamilyParameter(BuiltInParameter connectorParameter, ElementId familyParameterId) =>
            associations[new ElementId(connectorParameter)] = familyParameterId;
    }

    public class Connector
    {
        private readonly ConnectorSet refs = new ConnectorSet();
        private readonly MEPConnectorInfo info;

        /// <summary>
        /// Stand-in's own: adds a connector to the element's connector manager.
        /// </summary>
        public Connector(Element owner, Domain domain, ElectricalSystemType electricalSystemType = ElectricalSystemType.UndefinedSystemType)
        {
            Owner = owner;
            Domain = domain;
            ElectricalSystemType = electricalSystemType;
            ConnectorManager manager;
            switch (owner)
            {
                case FamilyInstance familyInstance:
                    manager = familyInstance.MEPModel?.ConnectorManager;
                    info = new MEPFamilyConnectorInfo();
                    break;
                case MEPSystem system: manager = system.ConnectorManager; break;
                case MEPCurve curve: manager = curve.ConnectorManager; break;
                default: manager = null; break;
            }
            if (manager == null) throw new ArgumentException("The element has no connector manager.", nameof(owner));
            manager.Connectors.Insert(this);
        }
        public Element Owner { get; }
        public Domain Domain { get; }
        public ElectricalSystemType ElectricalSystemType { get; }
        public ConnectorSet AllRefs => new ConnectorSet(refs.OfType<Connector>());
        public MEPConnectorInfo GetMEPConnectorInfo() => info;

        public void ConnectTo(Connector connector)
        {
            Owner.Document.Changed(Owner);
            refs.Insert(connector);
            connector.refs.Insert(this);
        }

        public void DisconnectFrom(Connector connector)
        {
            Owner.Document.Changed(Owner);
            refs.Remove(connector);
            connector.refs.Remove(this);
        }

        internal void DisconnectAll()
        {
            foreach (Connector connector in refs) DisconnectFrom(connector);
        }
    }

    public class MEPModel
    {
        internal readonly List<ElectricalSystem> Assigned = new List<ElectricalSystem>();
        public MEPModel() { } // stand-in's own
        public Element Owner
        {
            get => ConnectorManager.Owner;
            internal set => ConnectorManager.Owner = value;
        }
        public ConnectorManager ConnectorManager { get; } = new ConnectorManager();
        /// <summary>
        /// The circuits the connectors are linked to, then those assigned to this equipment.
        /// </summary>
        public ElectricalSystemSet ElectricalSystems => new ElectricalSystemSet(
            ConnectorManager.Connectors.OfType<Connector>().SelectMany(c => c.AllRefs.OfType<Connector>()).Select(c => c.Owner).OfType<ElectricalSystem>().Concat(Assigned).Distinct());
        public ElectricalSystemSet AssignedElectricalSystems => new ElectricalSystemSet(Assigned);
    }

    public class MEPSystem : Element
    {
        /// <summary>
        /// Stand-in's own: an empty system of a category.
        /// </summary>
        public MEPSystem(Document document, BuiltInCategory category) : base(document)
        {
            Category = Category.GetCategory(document, category);
            ConnectorManager.Owner = this;
        }
        public ConnectorManager ConnectorManager { get; } = new ConnectorManager();
        public FamilyInstance BaseEquipment { get; internal set; }
        /// <summary>
        /// The owners of the connectors linked to the system's own connectors.
        /// </summary>
        public ElementSet Elements
        {
            get
            {
                var set = new ElementSet();
                foreach (Connector connector in ConnectorManager.Connectors)
                    foreach (Connector member in connector.AllRefs)
                        set.Insert(member.Owner);
                return set;
            }
        }
        /// <summary>
        /// Stand-in's own: links each member connector to a new connector of the system.
        /// </summary>
        public void Add(ConnectorSet connectors)
        {
            foreach (Connector connector in connectors)
                new Connector(this, connector.Domain, connector.ElectricalSystemType).ConnectTo(connector);
        }
        internal override void OnDeleted()
        {
            foreach (Connector connector in ConnectorManager.Connectors) connector.DisconnectAll();
        }
    }

    public class MEPCurve : Element
    {
        public MEPCurve(Document document) : base(document) { ConnectorManager.Owner = this; } // stand-in's own
        public ConnectorManager ConnectorManager { get; } = new ConnectorManager();
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    public enum ElectricalSystemType
    {
        UndefinedSystemType = 0,
        PowerCircuit = 1,
        PowerBalanced = 2,
        PowerUnBalanced = 3,
        Data = 5,
        Telephone = 9,
        Security = 10,
        FireAlarm = 11,
        NurseCall = 12,
        Controls = 13,
        Communication = 14,
    }

    public class ElectricalSystemSet : IEnumerable
    {
        private readonly List<ElectricalSystem> systems;
        internal ElectricalSystemSet(IEnumerable<ElectricalSystem> systems) { this.systems = systems.ToList(); }
        public IEnumerator GetEnumerator() => systems.GetEnumerator();
    }

    public class DistributionSysType : ElementType
    {
        public DistributionSysType(Document document, string name) : base(document) { Name = name; } // stand-in's own
    }

    public class DistributionSysTypeSet : IEnumerable
    {
        private readonly List<DistributionSysType> types;
        internal DistributionSysTypeSet(IEnumerable<DistributionSysType> types) { this.types = types.ToList(); }
        public IEnumerator GetEnumerator() => types.GetEnumerator();
    }

    public class ElectricalSetting
    {
        private readonly Document document;
        internal ElectricalSetting(Document document) { this.document = document; }
        public DistributionSysTypeSet DistributionSysTypes => new DistributionSysTypeSet(new FilteredElementCollector(document).OfClass(typeof(DistributionSysType)).Cast<DistributionSysType>());
    }

    public class ElectricalEquipment : MEPModel
    {
        private DistributionSysType distributionSystem;
        public ElectricalEquipment() { } // stand-in's own
        public DistributionSysType DistributionSystem
        {
            get => distributionSystem;
            set
            {
                Owner.Document.Changed(Owner);
                distributionSystem = value;
            }
        }
    }

    public class ElectricalSystem : MEPSystem
    {
        private ElectricalSystem(Document document, ElectricalSystemType systemType) : base(document, BuiltInCategory.OST_ElectricalCircuit)
        {
            SystemType = systemType;
        }
        public ElectricalSystemType SystemType { get; }

        /// <summary>
        /// Makes one circuit of the given type from each element's first electrical connector of
        /// that type that is not on a circuit yet; an element without one is refused.
        /// </summary>
        public static ElectricalSystem Create(Document document, IList<ElementId> elementIds, ElectricalSystemType systemType)
        {
            document.RequireTransaction();
            var connectors = new ConnectorSet();
            foreach (ElementId id in elementIds)
            {
                var connector = (document.GetElement(id) as FamilyInstance)?.MEPModel?.ConnectorManager.Connectors.OfType<Connector>()
                    .FirstOrDefault(c => c.Domain == Domain.DomainElectrical && c.ElectricalSystemType == systemType && !c.AllRefs.OfType<Connector>().Any(r => r.Owner is ElectricalSystem));
                if (connector == null) throw new ArgumentException("The element has no free connector of the system type.", nameof(elementIds));
                connectors.Insert(connector);
            }
            var system = new ElectricalSystem(document, systemType);
            system.Add(connectors);
            return system;
        }

        public void SelectPanel(FamilyInstance panel)
        {
            if (!(panel?.MEPModel is ElectricalEquipment equipment)) throw new ArgumentException("The element is not electrical equipment.", nameof(panel));
            Document.Changed(this);
            if (BaseEquipment != null) DisconnectPanel();
            BaseEquipment = panel;
            equipment.Assigned.Add(this);
        }

        public void DisconnectPanel()
        {
            Document.Changed(this);
            BaseEquipment?.MEPModel.Assigned.Remove(this);
            BaseEquipment = null;
        }

        /// <summary>
        /// This stub returns true whatever happens, even when none of the components is on the
        /// circuit, while Revit reports a failed removal with false.
        /// </summary>
        public bool RemoveFromCircuit(ElementSet components)
        {
            Document.Changed(this);
            foreach (Connector connector in ConnectorManager.Connectors)
            {
                foreach (Connector member in connector.AllRefs)
                {
                    if (components.Contains(member.Owner))
                    {
                        connector.DisconnectFrom(member);
                        ConnectorManager.Connectors.Remove(connector);
                    }
                }
            }
            return true;
        }

        internal override void OnDeleted()
        {
            BaseEquipment?.MEPModel.Assigned.Remove(this);
            base.OnDeleted();
        }
    }
}
