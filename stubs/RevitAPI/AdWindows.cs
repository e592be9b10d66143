/*
 * Stand-in for Revit's ribbon controls (AdWindows' Autodesk.Windows and Revit's UIFramework), not
 * Revit itself. They are plain classes rather than WPF controls: a ribbon of tabs, panels and
 * items with their ids, texts and enabled and visible states. The ribbon starts with Revit's
 * Modify tab, and a command item is clicked through its command handler.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace Autodesk.Windows
{
    public enum RibbonImageSize { Standard, Large }

    public enum RibbonItemSize { Standard, Large }

    public static class ComponentManager
    {
        /// <summary>
        /// The handle of the session's main window; the stand-in has no window of its own.
        /// </summary>
        public static IntPtr ApplicationWindow => System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
        public static RibbonControl Ribbon => UIFramework.RevitRibbonControl.RibbonControl;
    }

    public class RibbonItemCollection : ObservableCollection<RibbonItem> { }

    public class RibbonItem : INotifyPropertyChanged
    {
        private bool isEnabled = true, isVisible = true;
        internal object largeImage, image;
        private object imageBinding;
        public event PropertyChangedEventHandler PropertyChanged;
        public string Id { get; set; }
        public string Text { get; set; }
        public object ToolTip { get; set; }
        public string Description { get; set; }
        public bool IsEnabled { get => isEnabled; set => Set(ref isEnabled, value); }
        public bool IsVisible { get => isVisible; set => Set(ref isVisible, value); }
        public RibbonItemSize Size { get; set; } = RibbonItemSize.Large;
        public bool ShowImage { get; set; } = true;
        public bool ShowText { get; set; } = true;
        public bool AllowInStatusBar { get; set; } = true;
        public System.Windows.Media.ImageSource LargeImage { get => (System.Windows.Media.ImageSource)largeImage; set => largeImage = value; }
        public System.Windows.Media.ImageSource Image { get => (System.Windows.Media.ImageSource)image; set => image = value; }
        public System.Windows.Data.Binding ImageBinding { get => (System.Windows.Data.Binding)imageBinding; set => imageBinding = value; }
        public virtual RibbonItem Clone()
        {
            var clone = (RibbonItem)MemberwiseClone();
            clone.PropertyChanged = null;
            return clone;
        }
        /// <summary>
        /// Only IsEnabled and IsVisible raise PropertyChanged in this stub, while the AdWindows
        /// items also notify when other properties such as Text change.
        /// </summary>
        private void Set(ref bool field, bool value, [CallerMemberName] string name = null)
        {
            if (field == value) return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    public class RibbonCommandItem : RibbonItem
    {
        public System.Windows.Input.ICommand CommandHandler { get; set; }
    }

    public class RibbonButton : RibbonCommandItem { }

    public class RibbonListButton : RibbonButton
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
        public RibbonImageSize ListImageSize { get; set; } = RibbonImageSize.Large;
    }

    public class RibbonFlowPanel : RibbonItem
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public class RibbonPanelSource
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
        public bool IsEnabled { get; set; } = true;
        public bool IsVisible { get; set; } = true;
    }

    public class RibbonTab
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public ObservableCollection<RibbonPanel> Panels { get; } = new ObservableCollection<RibbonPanel>();
    }

    public class RibbonControl
    {
        private object dispatcher;
        public ObservableCollection<RibbonTab> Tabs { get; } = new ObservableCollection<RibbonTab>();
        /// <summary>
        /// The dispatcher of the thread that made the ribbon, as a WPF control has.
        /// </summary>
        public Dispatcher Dispatcher => (Dispatcher)dispatcher;
        protected RibbonControl() { dispatcher = Dispatcher.CurrentDispatcher; }
        public RibbonTab FindTab(string id) => Tabs.FirstOrDefault(t => t.Id == id);
    }
}

namespace UIFramework
{
    using System.Collections.Generic;
    using Autodesk.Windows;

    public class RevitRibbonControl : RibbonControl
    {
        private static RevitRibbonControl ribbonControl;
        private RevitRibbonControl() { Tabs.Add(new RibbonTab { Id = "Modify", Title = "Modify" }); }
        public static RevitRibbonControl RibbonControl => ribbonControl ??= new RevitRibbonControl();

        /// <summary>
        /// Searches every tab, panel, flow panel and list of the ribbon.
        /// </summary>
        public RibbonItem findRibbonItemById(string id) =>
            Tabs.SelectMany(t => t.Panels).SelectMany(p => Flatten(p.Source.Items)).FirstOrDefault(i => i.Id == id);

        internal static IEnumerable<RibbonItem> Flatten(IEnumerable<RibbonItem> items)
        {
            foreach (var item in items)
            {
                yield return item;
                var children = (item as RibbonListButton)?.Items ?? (item as RibbonFlowPanel)?.Items;
                if (children != null)
                    foreach (var child in Flatten(children)) yield return child;
            }
        }
    }

    public static class ControlHelper
    {
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<RibbonItem, string> commandIds = new System.Runtime.CompilerServices.ConditionalWeakTable<RibbonItem, string>();
        public static bool IsEnabled(RibbonItem item) => item.IsEnabled && item.IsVisible;
        public static void SetCommandId(RibbonItem item, string commandId)
        {
            commandIds.Remove(item);
            commandIds.Add(item, commandId);
        }
    }

    /// <summary>
    /// Clicks a ribbon item: its command handler runs when it can.
    /// </summary>
    public class DocumentItemHandler
    {
        public bool CanExecute(object parameter) => (parameter as RibbonCommandItem)?.CommandHandler?.CanExecute(parameter) ?? false;
        public void Execute(object parameter)
        {
            if (CanExecute(parameter)) ((RibbonCommandItem)parameter).CommandHandler.Execute(parameter);
        }
    }

    public class CustomRibbonItemHandler : DocumentItemHandler { }
}
