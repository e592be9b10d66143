/*
 * Computes a centre point for a family instance or an electrical circuit as the midpoint of model
 * bounding boxes, and a length as that point's distance from the origin. Any exception, a missing
 * box or a circuit with no boxed elements yields XYZ.Zero. A length of 0 therefore cannot be told
 * apart from a centre at the origin.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using System.Linq;

namespace zalrator.ElectricalUtils.Extensions
{
    public static class OriginUtils
    {
        public static double GetLength(FamilyInstance familyInstance)
        {
            // For a box from (0,0,0) to (4,2,0), the centre is (2,1,0) and the length is about
            // 2.236.
            return GetCenter(familyInstance).GetLength();
        }
        public static double GetLength(this ElectricalSystem electricalSystem)
        {
            return GetCenter(electricalSystem).GetLength();
        }
        public static XYZ GetCenter(FamilyInstance familyInstance)
        {
            try
            {
                var boundingBoxXYZ = familyInstance.get_BoundingBox(null);
                if (boundingBoxXYZ != null)
                    return (boundingBoxXYZ.Min + boundingBoxXYZ.Max) / 2;
            }
            catch { }
            return XYZ.Zero;
        }

        public static XYZ GetCenter(this ElectricalSystem electricalSystem)
        {
            try
            {
                // Aggregate throws on an empty sequence, and the catch turns that into XYZ.Zero.
                // Otherwise the first outline grows to enclose the corners of every other
                // element's box.
                var outline = electricalSystem.Elements
                    .OfType<Element>()
                    .Select(e => e.get_BoundingBox(null))
                    .OfType<BoundingBoxXYZ>()
                    .Select(a => new Outline(a.Min, a.Max))
                    .Aggregate((a, b) =>
                    {
                        a.AddPoint(b.MinimumPoint);
                        a.AddPoint(b.MaximumPoint);
                        return a;
                    });
                return (outline.MinimumPoint + outline.MaximumPoint) / 2;
            }
            catch { }
            return XYZ.Zero;
        }
    }
}
