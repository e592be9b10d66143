/*
 * Places one tag by category on chosen elements in the active view. ConnectedElementTagger gets
 * elements from ElementSelector and keeps those for which ConnectorHelper returns at least one
 * piping-domain connector. It then hands each one to ElementTagger inside a single transaction.
 * ElementTagger skips elements that already have an independent tag in the view and works out a
 * tag point from location and bounding box. It swallows creation failures, so the run commits even
 * when some tags are not placed.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Resources;

namespace ElectricalSystemCommands
{
    class ConnectedElementTagger
    {
        private readonly UIApplication _uiapp;

        public ConnectedElementTagger(UIApplication uiapp)
        {
            _uiapp = uiapp;
        }

        public void TagConnectedElements()
        {
            UIDocument uidoc = _uiapp.ActiveUIDocument;
            Document document = uidoc.Document;

            ConnectorHelper connectorHelper = new ConnectorHelper();
            ElementTagger tagger = new ElementTagger();

            ElementSelector elementSelector = new ElementSelector();
            IEnumerable<Element> elements = elementSelector.GetElements(uidoc, true);

            elements = elements.Where((e) => connectorHelper.GetConnectors(e, Domain.DomainPiping).Any());
            if (!elements.Any())
            {
                return;
            }

            // Revit allows model changes only inside a started transaction, and putting every tag
            // in this one makes them undo as one step.
            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start(StringPool.GetString27());

                foreach (Element e in elements)
                {
                    tagger.TagElement(document, e);
                }

                transaction.Commit();
            }
        }
    }

    class ElementTagger
    {
        public IndependentTag TagElement(Document doc, Element element)
        {
            View view = doc.ActiveView;
            if (HaveIndependentTags(element)) return null;

            XYZ position = this.GetElementTagPosition(element);
            // The tag has no leader. Any exception from IndependentTag.Create, such as for an
            // element that cannot be tagged in this view, becomes a null result, and the loop goes
            // on.
            try { return IndependentTag.Create(doc, view.Id, new Reference(element), false, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal, position); }
            catch { return null; }
        }

        private XYZ GetElementTagPosition(Element element)
        {
            View view = element.Document.ActiveView;
            XYZ tagPoint = this.GetElementPosition(element);
            XYZ position = tagPoint;
            BoundingBoxXYZ boundingBoxXyz = element.get_BoundingBox(view);
            if (boundingBoxXyz != null)
                tagPoint = (boundingBoxXyz.Max + boundingBoxXyz.Min) / 2.0;
            double offset = 0.4;
            double scaledOffset = offset * (view.Scale / 100.0);
            // The offset is 0.4 times the view scale over 100, divided by 0.3048 to turn metres
            // into feet, Revit's internal length unit. At 1:100 it is 0.4 / 0.3048 ≈ 1.31 ft, and
            // at 1:50 it is about 0.66 ft.
            double offsetFeet = scaledOffset / 0.3048;
            if (element is FamilyInstance familyInstance)
            {
                XYZ tagPlanPoint = tagPoint - new XYZ(0.0, 0.0, tagPoint.Z);
                position -= new XYZ(0.0, 0.0, position.Z);
                // Only plan positions are compared, with Z set to zero. If the box centre lies
                // more than 0.1 ft from the location point, the tag point moves by the offset
                // along the instance's facing direction.
                if (position.DistanceTo(tagPlanPoint) > 0.1)
                    tagPoint = tagPoint + offsetFeet * familyInstance.FacingOrientation;
            }
            return tagPoint;
        }

        private XYZ GetElementPosition(Element element)
        {
            Location location = element.Location;
            if (location != null)
            {
                if (location is LocationPoint locationPoint)
                {
                    if (element is FamilyInstance)
                    {
                        BoundingBoxXYZ boundingBoxXyz = element.get_BoundingBox(null);
                        if (boundingBoxXyz != null)
                        {
                            // A point-based instance keeps its location X and Y but takes the
                            // mid-height of its model bounding box.
                            double midHeight = (boundingBoxXyz.Max.Z + boundingBoxXyz.Min.Z) / 2.0;
                            XYZ point = locationPoint.Point;
                            return new XYZ(point.X, point.Y, midHeight);
                        }
                    }
                    return locationPoint.Point;
                }
                if (location is LocationCurve locationCurve)
                    return locationCurve.Curve.GetEndPoint(0) + 0.5 * (locationCurve.Curve.GetEndPoint(1) - locationCurve.Curve.GetEndPoint(0));
            }
            return XYZ.Zero;
        }

        bool HaveIndependentTags(Element element)
        {
            Document doc = element.Document;
            View view = doc.ActiveView;

            // Every call collects all tags in the active view and groups them by tagged element
            // id. Tags with no local element are grouped under InvalidElementId.
            var dictionaryElementsForTags = new FilteredElementCollector(doc, view.Id).OfClass(typeof(IndependentTag))
                .Cast<IndependentTag>()
                .GroupBy(GetTaggedElementId)
                .ToDictionary(g => g.Key, g => g.ToList());

            if (dictionaryElementsForTags.ContainsKey(element.Id)) return true;
            return false;
        }

        Element GetTaggedLocalElement(IndependentTag tag)
        {
            return tag.GetTaggedLocalElement();
        }

        ElementId GetTaggedElementId(IndependentTag tag)
        {
            Element element = GetTaggedLocalElement(tag);
            if (element != null) return element.Id;
            return ElementId.InvalidElementId;
        }
    }
}
