/*
 * Builds an add-in's ribbon from its command types: a panel on a tab (the tab is made when
 * missing), pulldowns and push buttons named after their command class and bound to it and to its
 * availability class, the buttons of a panel laid out as one flow of small items, and panels moved
 * to Revit's Modify tab or removed. GetRibbonPanel and GetRibbonItem reach the AdWindows controls
 * behind Revit's panels and items, which Revit keeps in non-public fields.
 */
using Autodesk.Revit.UI;
using Autodesk.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RibbonItem = Autodesk.Revit.UI.RibbonItem;
using RibbonPanel = Autodesk.Revit.UI.RibbonPanel;

namespace zalrator.Revit.UI
{
    public static class RibbonPanelExtension
    {
        private const string ModifyTab = "Modify";

        public static RibbonPanel CreatePanel(this UIControlledApplication application, string tabName, string panelName)
        {
            if (ComponentManager.Ribbon.FindTab(tabName) == null)
            {
                application.CreateRibbonTab(tabName);
            }
            return application.CreateRibbonPanel(tabName, panelName);
        }

        public static PulldownButton CreatePulldownButton(this RibbonPanel ribbonPanel, string name, params PushButtonData[] pushButtonDatas)
        {
            var pulldownButton = (PulldownButton)ribbonPanel.AddItem(new PulldownButtonData(name, name));
            foreach (var pushButtonData in pushButtonDatas)
            {
                pulldownButton.AddPushButton(pushButtonData);
            }
            return pulldownButton;
        }

        public static PushButtonData NewPushButtonData<TCommand, TAvailability>(this RibbonPanel ribbonPanel)
            where TCommand : IExternalCommand
            where TAvailability : IExternalCommandAvailability
        {
            var commandType = typeof(TCommand);
            return new PushButtonData(commandType.Name, commandType.Name, commandType.Assembly.Location, commandType.FullName)
            {
                AvailabilityClassName = typeof(TAvailability).FullName
            };
        }

        public static PushButton CreatePushButton<TCommand, TAvailability>(this RibbonPanel ribbonPanel)
            where TCommand : IExternalCommand
            where TAvailability : IExternalCommandAvailability
        {
            return (PushButton)ribbonPanel.AddItem(ribbonPanel.NewPushButtonData<TCommand, TAvailability>());
        }

        public static void SetListImageSize(this PulldownButton pulldownButton, RibbonImageSize imageSize)
        {
            if (pulldownButton.GetRibbonItem() is RibbonListButton ribbonListButton)
            {
                ribbonListButton.ListImageSize = imageSize;
            }
        }

        /// <summary>
        /// Takes the items out of the panel and puts them, at standard size, in one flow panel
        /// appended to it.
        /// </summary>
        public static RibbonFlowPanel FlowStackedItems(this RibbonPanel ribbonPanel, params RibbonItem[] ribbonItems)
        {
            var ribbonFlowPanel = new RibbonFlowPanel();
            foreach (var ribbonItem in ribbonItems)
            {
                var item = ribbonItem.GetRibbonItem();
                ribbonPanel.Remove(ribbonItem);
                item.Size = RibbonItemSize.Standard;
                ribbonFlowPanel.Items.Add(item);
            }
            ribbonPanel.GetRibbonPanel().Source.Items.Add(ribbonFlowPanel);
            return ribbonFlowPanel;
        }

        public static RibbonPanel MoveToRibbonTab(this RibbonPanel ribbonPanel, string tabId = ModifyTab)
        {
            var panel = ribbonPanel.GetRibbonPanel();
            ribbonPanel.Remove();
            ComponentManager.Ribbon.FindTab(tabId).Panels.Add(panel);
            return ribbonPanel;
        }

        /// <summary>
        /// Shows the panel only while one of its items is enabled, and follows each item's
        /// IsEnabled from then on.
        /// </summary>
        public static Autodesk.Windows.RibbonPanel AutoVisibleWhenAnyRibbonAvailable(this Autodesk.Windows.RibbonPanel ribbonPanel)
        {
            var items = GetItems(ribbonPanel.Source.Items).ToList();
            void UpdateVisible() => ribbonPanel.IsVisible = items.Any(i => i.IsEnabled);
            foreach (var item in items)
            {
                item.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(Autodesk.Windows.RibbonItem.IsEnabled))
                        UpdateVisible();
                };
            }
            UpdateVisible();
            return ribbonPanel;
        }

        public static void Remove(this RibbonPanel ribbonPanel)
        {
            var panel = ribbonPanel.GetRibbonPanel();
            foreach (var tab in ComponentManager.Ribbon.Tabs)
            {
                tab.Panels.Remove(panel);
            }
        }

        public static void Remove(this RibbonPanel ribbonPanel, RibbonItem ribbonItem)
        {
            ribbonPanel.GetRibbonPanel().Source.Items.Remove(ribbonItem.GetRibbonItem());
        }

        public static Autodesk.Windows.RibbonPanel GetRibbonPanel(this RibbonPanel ribbonPanel)
        {
            return GetField<Autodesk.Windows.RibbonPanel>(typeof(RibbonPanel), ribbonPanel);
        }

        public static Autodesk.Windows.RibbonItem GetRibbonItem(this RibbonItem ribbonItem)
        {
            return GetField<Autodesk.Windows.RibbonItem>(typeof(RibbonItem), ribbonItem);
        }

        private static T GetField<T>(System.Type type, object instance)
        {
            return (T)type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                .First(f => typeof(T).IsAssignableFrom(f.FieldType))
                .GetValue(instance);
        }

        private static IEnumerable<Autodesk.Windows.RibbonItem> GetItems(IEnumerable<Autodesk.Windows.RibbonItem> items)
        {
            foreach (var item in items)
            {
                if (item is RibbonFlowPanel ribbonFlowPanel)
                {
                    foreach (var child in GetItems(ribbonFlowPanel.Items))
                        yield return child;
                }
                else
                {
                    yield return item;
                }
            }
        }
    }
}
