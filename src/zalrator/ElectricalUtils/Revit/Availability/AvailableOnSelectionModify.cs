/*
 * Enables a command in a project document when the selection touches at least one of fifteen
 * built-in categories. These cover electrical, mechanical and specialty equipment, generic models,
 * conduit and cable tray fittings, fixtures and low-voltage devices. Only categories are compared;
 * the selected elements themselves are not inspected.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.ElectricalUtils.Revit.Availability
{
    public class AvailableOnSelectionModify : IExternalCommandAvailability
    {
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

            // The list is rebuilt on every availability call. Its order only decides which match
            // ends the loop first, not the result.
            var builtInCategories = new List<BuiltInCategory>();

            builtInCategories.Add(BuiltInCategory.OST_ElectricalEquipment);
            builtInCategories.Add(BuiltInCategory.OST_MechanicalEquipment);
            builtInCategories.Add(BuiltInCategory.OST_SpecialityEquipment);
            builtInCategories.Add(BuiltInCategory.OST_GenericModel);
            builtInCategories.Add(BuiltInCategory.OST_ConduitFitting);
            builtInCategories.Add(BuiltInCategory.OST_CableTrayFitting);
            builtInCategories.Add(BuiltInCategory.OST_ElectricalFixtures);
            builtInCategories.Add(BuiltInCategory.OST_LightingFixtures);
            builtInCategories.Add(BuiltInCategory.OST_CommunicationDevices);
            builtInCategories.Add(BuiltInCategory.OST_DataDevices);
            builtInCategories.Add(BuiltInCategory.OST_FireAlarmDevices);
            builtInCategories.Add(BuiltInCategory.OST_LightingDevices);
            builtInCategories.Add(BuiltInCategory.OST_NurseCallDevices);
            builtInCategories.Add(BuiltInCategory.OST_SecurityDevices);
            builtInCategories.Add(BuiltInCategory.OST_TelephoneDevices);

            var doc = applicationData.ActiveUIDocument.Document;

            foreach (var builtInCategory in builtInCategories)
            {
                // GetCategory can give null for a category absent from this document, so null is
                // skipped rather than passed to Contains.
                var category = Category.GetCategory(doc, builtInCategory);
                if (category != null && selectedCategories.Contains(category))
                {
                    return true;
                }
            }

            // Reached when every selected category lies outside the list, for example a selection
            // of only walls and doors.
            return false;
        }
    }
}
