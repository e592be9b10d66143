/*
 * Reads and sets the active document's selection through RevitTask. GetElementIdsByRectangle asks
 * for a rectangle pick when nothing is selected and makes the picked elements the selection; a
 * cancelled pick gives no ids.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace zalrator.Revit.Async
{
    public static class RevitTaskUtils
    {
        public static Task<List<ElementId>> GetElementIds()
        {
            return RevitTask.Run(uiapp => uiapp.ActiveUIDocument.Selection.GetElementIds().ToList());
        }

        public static Task<List<ElementId>> GetElementIdsByRectangle()
        {
            return RevitTask.Run(uiapp =>
            {
                var selection = uiapp.ActiveUIDocument.Selection;
                var elementIds = selection.GetElementIds().ToList();
                if (elementIds.Count == 0)
                {
                    try
                    {
                        elementIds = selection.PickElementsByRectangle().Select(e => e.Id).ToList();
                        selection.SetElementIds(elementIds);
                    }
                    catch (Autodesk.Revit.Exceptions.OperationCanceledException) { }
                }
                return elementIds;
            });
        }

        public static Task SetElementIds(params ElementId[] elementIds)
        {
            return SetElementIds((IEnumerable<ElementId>)elementIds);
        }

        public static Task SetElementIds(IEnumerable<ElementId> elementIds)
        {
            return RevitTask.Run(uiapp => uiapp.ActiveUIDocument.Selection.SetElementIds(elementIds.ToList()));
        }
    }
}
