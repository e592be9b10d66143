/*
 * Selection filter that lets the user pick only elements whose id is in the given list, testing
 * each one with a linear Contains. References always pass.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.ElectricalUtils.Selections
{
    public class SelectionElementFilter : ISelectionFilter
    {
        readonly IList<ElementId> elementIds;
        public IList<ElementId> ElementIds { get => elementIds; }

        public SelectionElementFilter(IList<ElementId> elementIds)
        {
            this.elementIds = elementIds;
        }

        public bool AllowElement(Element element)
        {
            return ElementIds.Contains(element.Id);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }
}
