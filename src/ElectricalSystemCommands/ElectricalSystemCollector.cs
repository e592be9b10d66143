/*
 * Decides which family instances in a set of element ids still need a circuit, and reads
 * connector-linked parameter values from them. Picked instances are widened with their direct
 * sub-components and tested one by one through a TryGet method. That method returns false when the
 * instance does not qualify at all, and true with a null system when it qualifies but is
 * unconnected. The survivors are de-duplicated by id and sorted by category and name. Every lookup
 * follows one path: MEPModel.ConnectorManager connectors, filtered by domain, then AllRefs to the
 * owning elements, among which a connected ElectricalSystem or MEPSystem is sought.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Resources;
using System.Collections.Generic;
using System.Linq;

namespace ElectricalSystemCommands
{
    internal class ElectricalSystemCollector
    {
        /// <summary>
        /// useMepSystem switches to TryGetMepSystem, which is called with UndefinedSystemType, so
        /// systemType plays no part on that path. includeWithSystem also keeps qualifying instances
        /// that are already connected.
        /// </summary>
        public IEnumerable<FamilyInstance> GetOrderedUnsystemedInstances(Document document, IEnumerable<ElementId> elementIds, ElectricalSystemType systemType, bool useMepSystem = false, bool includeWithSystem = false)
        {
            var elements = elementIds.Select(document.GetElement).OfType<FamilyInstance>().ToList();
            // Only one level of sub-components is added. A sub-component that was also picked
            // appears twice until the de-duplication at the end.
            var subElements = elements.SelectMany(i => i.GetSubComponentIds()).Select(document.GetElement).OfType<FamilyInstance>().ToList();
            elements.AddRange(subElements);

            var result = new List<FamilyInstance>();
            foreach (FamilyInstance familyInstance in elements)
            {
                if (useMepSystem)
                {
                    // A false return skips the instance whatever the flags are; true with null is
                    // the unconnected case.
                    if (this.TryGetMepSystem(familyInstance, out MEPSystem mepSystem, ElectricalSystemType.UndefinedSystemType))
                    {
                        if (mepSystem is null)
                        {
                            result.Add(familyInstance);
                        }
                        else if (includeWithSystem)
                        {
                            result.Add(familyInstance);
                        }
                    }
                }
                else
                {
                    if (this.TryGetElectricalSystem(familyInstance, out ElectricalSystem electricalSystem, systemType))
                    {
                        if (electricalSystem is null)
                        {
                            result.Add(familyInstance);
                        }
                        else if (includeWithSystem)
                        {
                            result.Add(familyInstance);
                        }
                    }
                }
            }
            // OrderBy is deferred, so every enumeration by the caller repeats the sort. The key
            // groups instances by category name, then by instance name.
            return result.DistinctBy(i => i.Id).OrderBy(this.GetSortKey);
        }

        /// <summary>
        /// Example: an instance with a Data connector, asked for Data but linked to no Data
        /// circuit, returns true with system null; asked for FireAlarm, it returns false.
        /// </summary>
        public bool TryGetElectricalSystem(FamilyInstance familyInstance, out ElectricalSystem system, ElectricalSystemType systemType)
        {
            system = null;
            var connectors = this.GetElectricalConnectors(familyInstance);
            if (!connectors.Any(c => c.ElectricalSystemType == systemType))
            {
                return false;
            }
            // Owners of every connector the instance's electrical connectors reference; the
            // connected circuit is sought among these owners.
            var owners = connectors.SelectMany(this.GetConnectedOwners);
            system = owners.OfType<ElectricalSystem>().FirstOrDefault(i => i.SystemType == systemType);
            return true;
        }

        /// <summary>
        /// Qualifies only instances of one fixed category that have at least one power-type
        /// electrical connector. The returned system is the first connected MEPSystem in a second
        /// fixed category.
        /// </summary>
        public bool TryGetMepSystem(FamilyInstance familyInstance, out MEPSystem system, ElectricalSystemType systemType = ElectricalSystemType.UndefinedSystemType)
        {
            system = null;
            BuiltInCategory builtInCategory = BuiltInCategory.OST_LightingFixtures;
            BuiltInCategory systemCategory = BuiltInCategory.OST_SwitchSystem;
            if (familyInstance.Category.Id != new ElementId(builtInCategory)) { return false; }

            var connectors = this.GetElectricalConnectors(familyInstance);
            if (!connectors.Any(c =>
            c.ElectricalSystemType == ElectricalSystemType.PowerCircuit ||
            c.ElectricalSystemType == ElectricalSystemType.PowerBalanced ||
            c.ElectricalSystemType == ElectricalSystemType.PowerUnBalanced)) { return false; }
            // UndefinedSystemType means no extra filter; any other value also requires a connector of
            // that type.
            if (systemType != ElectricalSystemType.UndefinedSystemType)
            {
                if (!connectors.Any(c => c.ElectricalSystemType == systemType)) { return false; }
            }
            var owners = connectors.SelectMany(this.GetConnectedOwners);
            system = owners.OfType<MEPSystem>().FirstOrDefault(i => i.Category.Id == new ElementId(systemCategory));
            return true;
        }

        /// <summary>
        /// Same shape as TryGetMepSystem but for another category. It looks at undefined-domain
        /// connectors and has no power-connector requirement.
        /// </summary>
        public bool TryGetMepSystemByCategory(FamilyInstance familyInstance, out MEPSystem system, ElectricalSystemType systemType = ElectricalSystemType.UndefinedSystemType)
        {
            system = null;
            BuiltInCategory builtInCategory = BuiltInCategory.OST_LightingDevices;
            BuiltInCategory systemCategory = BuiltInCategory.OST_SwitchSystem;
            if (familyInstance.Category.Id != new ElementId(builtInCategory)) { return false; }

            var connectors = this.GetConnectors(familyInstance, Domain.DomainUndefined);

            if (systemType != ElectricalSystemType.UndefinedSystemType)
            {
                if (!connectors.Any(c => c.ElectricalSystemType == systemType)) { return false; }
            }

            var owners = connectors.SelectMany(this.GetConnectedOwners);
            system = owners.OfType<MEPSystem>().FirstOrDefault(i => i.Category.Id == new ElementId(systemCategory));

            return true;
        }

        private string GetSortKey(FamilyInstance familyInstance)
        {
            // A null category gives a null name, which string concatenation treats as empty, so
            // such instances sort by the StringPool string and then their name.
            return familyInstance.Category?.Name + StringPool.GetString2() + familyInstance.Name;
        }

        /// <summary>
        /// Keeps the greatest string by CompareTo for each of the two values across all instances.
        /// Starting from empty means any non-empty value replaces the initial one. Instances
        /// without an electrical connector or without the values are skipped.
        /// </summary>
        public bool TryGetMaxParameterValues(Document document, IEnumerable<ElementId> elementIds, out string firstValue, out string secondValue)
        {
            firstValue = string.Empty;
            secondValue = string.Empty;

            var familyInstances = elementIds.Select(document.GetElement).OfType<FamilyInstance>().ToList();
            foreach (var familyInstance in familyInstances)
            {
                if (this.TryGetConnectorParameterValues(familyInstance, out string voltage, out string poles))
                {
                    if (!string.IsNullOrEmpty(voltage))
                    {
                        if (voltage.CompareTo(firstValue) > 0)
                        {
                            firstValue = voltage;
                        }
                    }
                    if (!string.IsNullOrEmpty(poles))
                    {
                        if (poles.CompareTo(secondValue) > 0)
                        {
                            secondValue = poles;
                        }
                    }
                }
            }
            // True when at least one of the two values was found.
            return !string.IsNullOrEmpty(firstValue) || !string.IsNullOrEmpty(secondValue);
        }

        /// <summary>
        /// Reads only the first electrical connector. It returns true with null values when the
        /// parameters are not associated, and false only when there is no electrical connector.
        /// </summary>
        private bool TryGetConnectorParameterValues(FamilyInstance familyInstance, out string firstValue, out string secondValue)
        {
            firstValue = null;
            secondValue = null;
            var connector = this.GetElectricalConnectors(familyInstance).FirstOrDefault();
            if (connector != null)
            {
                firstValue = this.GetAssociatedParameter(connector, BuiltInParameter.RBS_ELEC_VOLTAGE)?.AsValueString();
                secondValue = this.GetAssociatedParameter(connector, BuiltInParameter.RBS_ELEC_NUMBER_OF_POLES)?.AsValueString();
                return true;
            }
            return false;
        }

        private Parameter GetAssociatedParameter(Connector connector, BuiltInParameter builtInParameter)
        {
            // Parameters can be linked only through family connector info; any other connector
            // info yields null.
            if (!(connector.GetMEPConnectorInfo() is MEPFamilyConnectorInfo mEPFamilyConnectorInfo))
            {
                return null;
            }

            // Finds which family parameter the given built-in connector parameter is associated
            // with; InvalidElementId means none is.
            var associateFamilyParameterId = mEPFamilyConnectorInfo.GetAssociateFamilyParameterId(new ElementId(builtInParameter));
            if (associateFamilyParameterId == ElementId.InvalidElementId)
            {
                return null;
            }

            var element = connector.Owner;

            // The id is resolved in the instance's own document, and its definition is used to
            // read the parameter from the instance rather than from the connector.
            if (!(element.Document.GetElement(associateFamilyParameterId) is ParameterElement parameterElement))
            {
                return null;
            }

            InternalDefinition internalDefinition = parameterElement.GetDefinition();
            return element.get_Parameter(internalDefinition);
        }

        private IEnumerable<Connector> GetElectricalConnectors(FamilyInstance familyInstance)
        {
            return this.GetConnectors(familyInstance, Domain.DomainElectrical);
        }

        private IEnumerable<Connector> GetConnectors(FamilyInstance familyInstance, Domain domain)
        {
            return this.GetAllConnectors(familyInstance).Where(i => i.Domain == domain);
        }

        private IEnumerable<Connector> GetAllConnectors(FamilyInstance familyInstance)
        {
            var connectorSet = familyInstance.MEPModel?.ConnectorManager?.Connectors;
            // Instances without an MEP model or connector manager yield an empty sequence, so the
            // Any checks above return false for them.
            if (connectorSet is null) { return new List<Connector>(); }

            return connectorSet.OfType<Connector>();
        }

        private IEnumerable<Element> GetConnectedOwners(Connector connector)
        {
            // Non-connector references are dropped, and each remaining connector is mapped to its
            // owning element.
            return connector.AllRefs.OfType<Connector>().Select(i => i.Owner);
        }
    }
}
