/*
 * Builds the set of elements a command works on. It starts from the current selection; when
 * nothing is selected, it uses a rectangle pick, which also becomes the selection. Each
 * FamilyInstance then brings in its nested subcomponents and its parent component, and the
 * combined list is cut down to one element per id.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace ElectricalSystemCommands
{
    class ElementSelector
    {
        public IEnumerable<ElementId> GetElementIds(UIDocument uidoc, bool onlySelected = false)
        {
            return GetElements(uidoc, onlySelected).Select(e => e.Id);
        }

        public IEnumerable<Element> GetElements(UIDocument uidoc, bool onlySelected = false)
        {
            Document document = uidoc.Document;
            Selection selection = uidoc.Selection;

            ICollection<ElementId> elementIds = selection.GetElementIds();
            if (elementIds.Count == 0)
            {
                // Cancelling the pick throws, and the empty catch then leaves elementIds empty, so
                // the method returns no elements.
                try
                {
                    elementIds = selection.PickElementsByRectangle().Select(e => e.Id).ToList();
                    selection.SetElementIds(elementIds);
                }
                catch { }
            }

            IEnumerable<Element> elements = elementIds.Select(id => document.GetElement(id));
            elements = AddComponents(document, elements.ToList());
            // Deduplication is needed because a selected parent and its selected nested part each
            // add the other. For example, parent A and child B give A, B, B, A before this step
            // and A, B after it.
            return DistinctByHelpers.DistinctBy(elements, e => e.Id);
        }

        private IEnumerable<Element> AddComponents(Document document, IEnumerable<Element> elements)
        {
            List<Element> result = new List<Element>();
            result.AddRange(elements);

            foreach (Element element in elements.ToList())
            {
                if (element is FamilyInstance familyInstance)
                {
                    result.AddRange(familyInstance.GetSubComponentIds().Select(id => document.GetElement(id)));
                    Element superComponent = familyInstance.SuperComponent;
                    if (superComponent != null)
                        result.Add(superComponent);
                }
            }

            return result;
        }
    }
}
