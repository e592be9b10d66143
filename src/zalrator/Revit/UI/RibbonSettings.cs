/*
 * The texts, images and help of a panel's buttons, set by command type. UpdateRibbonDescription
 * gives every button of the panel, pulldown items included, the default description and then the
 * one added for its command class. A picture that cannot be loaded leaves the button without one.
 */
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.Revit.UI
{
    public class RibbonDescription
    {
        public string Text { get; set; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
        public string LargeImage { get; set; }
        public string Help { get; set; }
    }

    public class RibbonSettings
    {
        private readonly Dictionary<string, Action<RibbonDescription>> actions = new Dictionary<string, Action<RibbonDescription>>();
        private Action<RibbonDescription> defaultAction;

        public void AddDefault(Action<RibbonDescription> action)
        {
            defaultAction = action;
        }

        public void Add<T>(Action<RibbonDescription> action)
        {
            actions[typeof(T).FullName] = action;
        }

        internal RibbonDescription GetDescription(RibbonItem ribbonItem)
        {
            var description = new RibbonDescription();
            defaultAction?.Invoke(description);
            if (ribbonItem is PushButton pushButton && actions.TryGetValue(pushButton.ClassName, out var action))
            {
                action(description);
            }
            return description;
        }
    }

    public static class RibbonSettingsExtension
    {
        public static RibbonPanel UpdateRibbonDescription(this RibbonPanel ribbonPanel, Action<RibbonSettings> action)
        {
            var settings = new RibbonSettings();
            action(settings);
            var items = ribbonPanel.GetItems();
            foreach (var ribbonItem in items.Concat(items.OfType<PulldownButton>().SelectMany(p => p.GetItems())))
            {
                var description = settings.GetDescription(ribbonItem);
                ribbonItem.ItemText = description.Text;
                ribbonItem.ToolTip = description.ToolTip;
                ribbonItem.LongDescription = description.LongDescription;
                if (description.Help != null)
                    ribbonItem.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, description.Help));
                if (description.LargeImage != null && ribbonItem is RibbonButton ribbonButton)
                    ribbonButton.SetLargeImage(description.LargeImage);
            }
            return ribbonPanel;
        }

        public static RibbonButton SetLargeImage(this RibbonButton ribbonButton, string largeImage)
        {
            try
            {
                SetLargeImageSource(ribbonButton, largeImage);
            }
            catch { }
            return ribbonButton;
        }

        /// <summary>
        /// Kept apart because it touches WPF: where WPF cannot load, only this call fails.
        /// </summary>
        private static void SetLargeImageSource(RibbonButton ribbonButton, string largeImage)
        {
            ribbonButton.LargeImage = largeImage.GetBitmapSource();
        }
    }
}
