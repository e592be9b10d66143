/*
 * Context-menu items for ribbon panels, as plain classes: a RibbonMenuItem runs its action when
 * clicked, and a RibbonToggleMenuItem flips IsChecked and raises its handler with itself as
 * sender. CreateContextMenu adds items to a panel's menu, which the ribbon's right click shows.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace zalrator.Revit.UI.ContextMenu
{
    public class RibbonMenuItem
    {
        private readonly Action action;

        public RibbonMenuItem(string text, Action action)
        {
            Text = text;
            this.action = action;
        }

        public string Text { get; }
        public string ToolTip { get; set; }

        public virtual void Click()
        {
            action?.Invoke();
        }
    }

    public class RibbonToggleMenuItem : RibbonMenuItem
    {
        private readonly EventHandler handler;

        public RibbonToggleMenuItem(string text, string toolTip, EventHandler handler) : base(text, null)
        {
            ToolTip = toolTip;
            this.handler = handler;
        }

        public bool IsChecked { get; set; }

        public override void Click()
        {
            IsChecked = !IsChecked;
            handler?.Invoke(this, EventArgs.Empty);
        }
    }

    public static class ContextMenuExtension
    {
        private static readonly ConditionalWeakTable<Autodesk.Windows.RibbonPanel, List<RibbonMenuItem>> menus = new ConditionalWeakTable<Autodesk.Windows.RibbonPanel, List<RibbonMenuItem>>();

        public static Autodesk.Windows.RibbonPanel CreateContextMenu(this Autodesk.Windows.RibbonPanel ribbonPanel, params RibbonMenuItem[] menuItems)
        {
            menus.GetOrCreateValue(ribbonPanel).AddRange(menuItems);
            return ribbonPanel;
        }

        public static IList<RibbonMenuItem> GetContextMenu(this Autodesk.Windows.RibbonPanel ribbonPanel)
        {
            return menus.GetOrCreateValue(ribbonPanel).AsReadOnly();
        }
    }
}
