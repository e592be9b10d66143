/*
 * Reads the part type stored on a family instance's family as an integer and casts it to PartType.
 * When the instance, its symbol or its family is null, it returns PartType cast from -1.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

namespace zalrator.ElectricalUtils.Extensions
{
    public static class FamilyInstanceExtension
    {
        public static PartType GetFamilyPartType(this FamilyInstance familyInstance)
        {
            var family = familyInstance?.Symbol?.Family;
            if (family != null)
            {
                var partType = family.get_Parameter(BuiltInParameter.FAMILY_CONTENT_PART_TYPE).AsInteger();
                return (PartType)partType;
            }
            return (PartType)(-1);
        }
    }
}
