/*
 * Clicks a ribbon item found by RibbonCommands, through the same path for Revit's own items and
 * the add-ins' items; false when there is no item or it did not run.
 */
using RibbonItem = Autodesk.Windows.RibbonItem;

namespace ElectricalSystemCommands
{
    internal static partial class RibbonCommands
    {
        public static bool TryInvoke(RibbonItem item)
        {
            return RibbonCommands.Click_Custom(item);
        }
        public static bool PerformClick(RibbonItem item)
        {
            return RibbonCommands.TryInvoke(item);
        }
    }
}
