/*
 * Context-menu items for ribbon panels, as plain classes: a RibbonMenuItem runs its action when
 * clicked, and a RibbonToggleMenuItem flips IsChecked and raises its handler with itself as
 * sender. CreateContextMenu adds items to a panel's menu, which the ribbon's right click shows.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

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
        private static bool handlerRegistered;

        public static Autodesk.Windows.RibbonPanel CreateContextMenu(this Autodesk.Windows.RibbonPanel ribbonPanel, params RibbonMenuItem[] menuItems)
        {
            menus.GetOrCreateValue(ribbonPanel).AddRange(menuItems);
            if (!handlerRegistered)
            {
                handlerRegistered = true;
                try
                {
                    RegisterContextMenuHandler();
                }
                catch { }
            }
            return ribbonPanel;
        }

        /// <summary>
        /// Kept apart because it touches WPF: where WPF cannot load, only this call fails and the
        /// items stay stored.
        /// </summary>
        private static void RegisterContextMenuHandler()
        {
            EventManager.RegisterClassHandler(typeof(FrameworkElement), FrameworkElement.ContextMenuOpeningEvent, new ContextMenuEventHandler(OnContextMenuOpening));
        }

        /// <summary>
        /// Runs for the right-clicked element and then for each parent the event bubbles to; the
        /// first whose DataContext is a panel with stored items opens them as a menu.
        /// </summary>
        private static void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (!((sender as FrameworkElement)?.DataContext is Autodesk.Windows.RibbonPanel ribbonPanel) || !menus.TryGetValue(ribbonPanel, out var items) || items.Count == 0)
                return;
            var contextMenu = new System.Windows.Controls.ContextMenu { PlacementTarget = (UIElement)sender };
            foreach (var item in items)
            {
                var toggle = item as RibbonToggleMenuItem;
                var menuItem = new MenuItem { Header = item.Text, ToolTip = item.ToolTip, IsCheckable = toggle != null, IsChecked = toggle?.IsChecked == true };
                menuItem.Click += (s, a) => item.Click();
                contextMenu.Items.Add(menuItem);
            }
            contextMenu.IsOpen = true;
            e.Handled = true;
        }

        public static IList<RibbonMenuItem> GetContextMenu(this Autodesk.Windows.RibbonPanel ribbonPanel)
        {
            return menus.GetOrCreateValue(ribbonPanel).AsReadOnly();
        }
    }
}
