/*
 * Creates circuits, finds panels and takes elements out of circuits. Panel lookup starts from all
 * electrical equipment instances and narrows by system type: power circuits use GetPowerPanels,
 * data circuits accept any electrical equipment, and every other type accepts only switchboards.
 * RemoveFromSystem and RemoveFromMepSystem are the two removal paths that RemoveConnections uses.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.ElectricalUtils.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace ElectricalSystemCommands
{
    internal partial class ElectricalSystemFactory
    {
        public ElectricalSystem CreateSystem(Document document, IEnumerable<Element> elements, ElectricalSystemType systemType)
        {
            return ElectricalSystem.Create(document, elements.Select(x => x.Id).ToList(), systemType);
        }

        /// <summary>
        /// Only placed instances, not types, in the electrical equipment category that are
        /// FamilyInstance objects.
        /// </summary>
        public IEnumerable<FamilyInstance> GetFamilyInstances(Document document)
        {
            return new FilteredElementCollector(document).WhereElementIsNotElementType().OfCategory(BuiltInCategory.OST_ElectricalEquipment).OfType<FamilyInstance>();
        }
        public IEnumerable<FamilyInstance> GetPanelCandidates(Document document, ElectricalSystemType systemType)
        {
            if (systemType == ElectricalSystemType.PowerCircuit)
            {
                return GetPowerPanels(document);
            }
            else if (systemType == ElectricalSystemType.Data)
            {
                return GetFamilyInstances(document);
            }
            else
            {
                return GetPanelInstances(document);
            }
        }

        /// <summary>
        /// Keeps instances whose family part type is in the array; an empty array returns nothing.
        /// </summary>
        public IEnumerable<FamilyInstance> GetFamilyInstancesByPartType(Document document, PartType[] partTypes)
        {
            IEnumerable<FamilyInstance> familyInstances = GetFamilyInstances(document);
            return familyInstances.Where(x => partTypes.Contains(x.GetFamilyPartType()));
        }

        public IEnumerable<FamilyInstance> GetPanelInstances(Document document)
        {
            PartType[] partTypes = new[] { PartType.SwitchBoard };
            return this.GetFamilyInstancesByPartType(document, partTypes);
        }

        /// <summary>
        /// Attaches the circuit to the first panel found for its type, with no choice by location.
        /// Null input, no panel found, or a rejected attach all return the circuit unchanged.
        /// </summary>
        public ElectricalSystem AssignPanel(ElectricalSystem electricalSystem)
        {
            if (electricalSystem == null)
                return electricalSystem;

            Document document = electricalSystem.Document;
            ElectricalSystemType systemType = electricalSystem.SystemType;

            FamilyInstance panel = null;
            if (systemType == ElectricalSystemType.PowerCircuit)
            {
                panel = GetPowerPanels(document).FirstOrDefault();
            }
            else
            {
                panel = GetPanelCandidates(document, systemType).FirstOrDefault();
            }

            try
            {
                if (panel != null)
                {
                    electricalSystem.SelectPanel(panel);
                }
            }
            catch { }

            return electricalSystem;
        }

        /// <summary>
        /// The element is taken out of the circuit while its panel is detached, and the same panel
        /// is reattached afterwards. If reattaching fails, the error is ignored and the circuit is
        /// left without a panel.
        /// </summary>
        public void RemoveFromSystem(Document document, Element element, ElectricalSystem electricalSystem)
        {
            ElementSet elementSet = document.Application.Create.NewElementSet();
            elementSet.Insert(element);

            // Captured before disconnecting so it can be reattached after the removal.
            FamilyInstance panel = electricalSystem.BaseEquipment;

            if (panel != null)
            {
                electricalSystem.DisconnectPanel();
            }
            electricalSystem.RemoveFromCircuit(elementSet);

            try
            {
                if (panel != null)
                {
                    electricalSystem.SelectPanel(panel);
                }
            }
            catch { }
        }

        /// <summary>
        /// Deletes the whole MEP system, not just the element's membership, when the element is one
        /// of its members; a null element set leaves the system untouched.
        /// </summary>
        public void RemoveFromMepSystem(Document document, Element element, MEPSystem mepSystem)
        {
            ElementSet elementSet = mepSystem.Elements;
            if (elementSet != null)
            {
                if (elementSet.Contains(element))
                {
                    document.Delete(new List<ElementId>() { mepSystem.Id });
                }
            }
        }
    }
}
