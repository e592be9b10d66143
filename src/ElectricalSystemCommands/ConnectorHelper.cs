/*
 * Reads the connectors of family instances, MEP systems and MEP curves, and finds the elements on
 * their far ends. GetConnectorSet picks the connector manager by element kind.
 * GetConnectedElements keeps the connectors of one domain and gathers, through GetConnectedOwners,
 * the owners of every referenced connector other than the element itself.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace ElectricalSystemCommands
{
    internal class ConnectorHelper
    {
        /// <summary>
        /// Defaults to the electrical domain; an element without connectors gives an empty list,
        /// never null.
        /// </summary>
        public List<Connector> GetConnectors(Element element, Domain domain = Domain.DomainElectrical)
        {
            List<Connector> connectors = new List<Connector>();
            ConnectorSet connectorSet = GetConnectorSet(element);
            if (connectorSet != null)
            {
                foreach (Connector connector in connectorSet)
                {
                    if (connector.Domain == domain) connectors.Add(connector);
                }
            }
            return connectors;
        }

        /// <summary>
        /// Duplicates are kept, so an element reached through two connectors appears twice.
        /// </summary>
        public List<Element> GetConnectedElements(Element element, Domain domain = Domain.DomainElectrical)
        {
            List<Element> elements = new List<Element>();
            ConnectorSet connectorSet = GetConnectorSet(element);
            if (connectorSet != null)
            {
                foreach (Connector connector in connectorSet)
                {
                    if (connector.Domain == domain) elements.AddRange(GetConnectedOwners(connector));
                }
            }
            return elements;
        }

        public List<Element> GetConnectedOwners(Connector connector)
        {
            List<Element> owners = new List<Element>();
            Element owner = connector.Owner;
            ConnectorSet references = connector.AllRefs;
            foreach (Connector reference in references)
            {
                Element referenceOwner = reference.Owner;
                // References back to the same owner are dropped, so an element never lists itself.
                if (referenceOwner.Id != owner.Id) owners.Add(referenceOwner);
            }
            return owners;
        }
        /// <summary>
        /// Returns null for null input, for other element kinds, for a family instance without an
        /// MEP model, and when reading the connectors throws.
        /// </summary>
        public ConnectorSet GetConnectorSet(Element element)
        {
            if (element == null) return null;
            try
            {
                if (element is FamilyInstance familyInstance && familyInstance.MEPModel != null)
                {
                    return familyInstance.MEPModel.ConnectorManager.Connectors;
                }
                else if (element is MEPSystem mepSystem)
                {
                    return mepSystem.ConnectorManager.Connectors;
                }
                else if (element is MEPCurve mepCurve)
                {
                    return mepCurve.ConnectorManager.Connectors;
                }
            }
            catch { }
            return null;
        }
    }
}
