/*
 * Enables a command for a non-empty selection in an open project document. Selections spanning few
 * categories must include at least one placed family instance. Selections spanning more categories
 * are accepted without that check.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Linq;

namespace zalrator.ElectricalUtils.Revit.Availability
{
    public class AvailableOnSelection : IExternalCommandAvailability
    {
        /// <summary>
        /// Category-count threshold: up to this many selected categories triggers the
        /// family-instance test, and above it the method returns true at once.
        /// </summary>
        private const int MAX = 4;
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            if (applicationData.ActiveUIDocument == null)
            {
                return false;
            }
            if (applicationData.ActiveUIDocument.Document == null)
            {
                return false;
            }
            if (applicationData.ActiveUIDocument.Document.IsFamilyDocument)
            {
                return false;
            }
            if (selectedCategories.IsEmpty)
            {
                return false;
            }
            if (selectedCategories.Size <= MAX)
            {
                var doc = applicationData.ActiveUIDocument.Document;
                var selectElementIds = applicationData.ActiveUIDocument.Selection.GetElementIds();
                // The collector is limited to the selected ids, and WhereElementIsNotElementType
                // drops family types. A selection of only two walls therefore gives no ids and
                // returns false.
                var elementIdsWithSelected = new FilteredElementCollector(doc, selectElementIds)
                    .WhereElementIsNotElementType()
                    .OfClass(typeof(FamilyInstance))
                    .ToElementIds();

                return elementIdsWithSelected.Any();
            }

            return true;
        }
    }
}
