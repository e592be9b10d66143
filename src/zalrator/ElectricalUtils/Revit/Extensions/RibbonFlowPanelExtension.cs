/*
 * Copies Revit ribbon items into an AdWindows RibbonFlowPanel as compact, icon-only buttons.
 * GetItem clones each item, sets the copy to Standard size with its text hidden, and binds the
 * copy's image back to the original. CreateRibbonFlowPanel removes the originals from the Revit
 * panel and appends the new flow panel in their place; AddItems appends copies to an existing flow
 * panel, and InsertItems places copies at its front.
 */
using Autodesk.Revit.UI;
using Resources;
using zalrator.Revit.UI;
using System.Linq;
using System.Windows.Data;
using RibbonFlowPanel = Autodesk.Windows.RibbonFlowPanel;
using RibbonItemSize = Autodesk.Windows.RibbonItemSize;

namespace zalrator.ElectricalUtils.Revit.Extensions
{
    public static class RibbonFlowPanelExtension
    {
        public static RibbonFlowPanel CreateRibbonFlowPanel(this RibbonPanel ribbonPanel, params RibbonItem[] ribbonItems)
        {
            var ribbonFlowPanel = new RibbonFlowPanel();

            foreach (var item in ribbonItems)
            {
                // The clone is taken before the original item is removed from the panel.
                var copy = GetItem(item.GetRibbonItem());
                ribbonPanel.Remove(item);
                ribbonFlowPanel.Items.Add(copy);
            }

            ribbonPanel.GetRibbonPanel().Source.Items.Add(ribbonFlowPanel);
            return ribbonFlowPanel;
        }

        public static RibbonFlowPanel AddItems(this RibbonFlowPanel ribbonFlowPanel, params RibbonItem[] ribbonItems)
        {
            var items = ribbonItems.Select(i => i.GetRibbonItem()).ToArray();
            return AddItems(ribbonFlowPanel, items);
        }

        public static RibbonFlowPanel AddItems(this RibbonFlowPanel ribbonFlowPanel, params Autodesk.Windows.RibbonItem[] ribbonItems)
        {
            foreach (var item in ribbonItems)
            {
                ribbonFlowPanel.Items.Add(GetItem(item));
            }
            return ribbonFlowPanel;
        }

        public static RibbonFlowPanel InsertItems(this RibbonFlowPanel ribbonFlowPanel, params Autodesk.Windows.RibbonItem[] ribbonItems)
        {
            // The index rises with each item, so the inserted items keep their given order. For
            // example, inserting A and B into [X] gives [A, B, X].
            int i = 0;
            foreach (var item in ribbonItems)
            {
                ribbonFlowPanel.Items.Insert(i++, GetItem(item));
            }
            return ribbonFlowPanel;
        }

        public static RibbonFlowPanel InsertItems(this RibbonFlowPanel ribbonFlowPanel, params RibbonItem[] ribbonItems)
        {
            var items = ribbonItems.Select(i => i.GetRibbonItem()).ToArray();
            return InsertItems(ribbonFlowPanel, items);
        }

        private static Autodesk.Windows.RibbonItem GetItem(Autodesk.Windows.RibbonItem item)
        {
            var newItem = item.Clone();
            newItem.Size = RibbonItemSize.Standard;
            // The binding's source is the original item, read through a pooled property path, so
            // the copy's image follows that property on the original.
            newItem.ImageBinding = new Binding(StringPool.GetString57()) { Source = item };
            newItem.ShowImage = true;
            newItem.ShowText = false;
            newItem.AllowInStatusBar = false;
            return newItem;
        }
    }
}
