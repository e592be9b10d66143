/*
 * Finds Revit ribbon items by id or by postable command and activates them as if clicked. Lookups
 * go through the static RevitRibbonControl, and TryPostCommand runs the lookup and the click on
 * that control's dispatcher thread. Items whose id starts with a string-pool prefix go through
 * CustomRibbonItemHandler and the rest through DocumentItemHandler. Either handler runs only when
 * the item is enabled or executable.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using Resources;
using System;
using System.Windows.Threading;
using UIFramework;
using RibbonItem = Autodesk.Windows.RibbonItem;

namespace ElectricalSystemCommands
{
    internal static partial class RibbonCommands
    {
        private static Dispatcher Dispatcher
        {
            get
            {
                return RibbonControl.Dispatcher;
            }
        }
        private static RevitRibbonControl RibbonControl
        {
            get
            {
                return RevitRibbonControl.RibbonControl;
            }
        }

        public static RibbonItem FindRibbonItem(string id)
        {
            RibbonItem item = RibbonCommands.RibbonControl.findRibbonItemById(id);
            if (item == null)
            {
                // When the string is not a ribbon item id, it is tried as a command id and the
                // ribbon is searched again by that command's name. Null is returned if both
                // lookups fail.
                RevitCommandId commandId = RevitCommandId.LookupCommandId(id);
                if (commandId != null)
                {
                    item = RibbonCommands.RibbonControl.findRibbonItemById(commandId.Name);
                }
            }
            return item;
        }
        public static RibbonItem FindRibbonItemForCommand(PostableCommand postableCommand)
        {
            RevitCommandId revitCommandId = RevitCommandId.LookupPostableCommandId(postableCommand);
            if (revitCommandId == null)
            {
                return null;
            }
            return RibbonCommands.FindRibbonItem(revitCommandId.Name);
        }
        private static bool Click_Revit(this RibbonItem item)
        {
            if (item == null)
            {
                return false;
            }
            DocumentItemHandler handler = new DocumentItemHandler();
            // A disabled item is not executed and the method returns false, so callers can tell a
            // skipped click from one that ran.
            if (UIFramework.ControlHelper.IsEnabled(item))
            {
                handler.Execute(item);
                return true;
            }
            return false;
        }
        private static bool Click_Custom(this RibbonItem item)
        {
            if (item == null)
            {
                return false;
            }
            // Ids without the prefix fall back to Click_Revit, so Click_Custom covers both kinds
            // of item.
            if (!item.Id.StartsWith(StringPool.GetString65()))
            {
                return RibbonCommands.Click_Revit(item);
            }
            CustomRibbonItemHandler handler = new CustomRibbonItemHandler();
            if (handler.CanExecute(item))
            {
                handler.Execute(item);
                return true;
            }
            return false;
        }
        public static bool TryPostCommand(this PostableCommand postableCommand)
        {
            // Invoke is synchronous: the caller waits until the ribbon thread has found and
            // clicked the item. It gets false back when no item exists for the command.
            return Dispatcher.Invoke(()=>
            {
                RibbonItem item = FindRibbonItemForCommand(postableCommand);
                if (item == null)
                {
                    return false;
                }
                return RibbonCommands.Click_Custom(item);
            });
        }
    }
    internal class CommandRibbonItem : RibbonCommandItem
    {
        /// <summary>
        /// Sets both the ribbon Id and the framework command id from the same string, so the two
        /// always match.
        /// </summary>
        public CommandRibbonItem(string id)
        {
            base.Id = id;
            ControlHelper.SetCommandId(this, id);
        }
    }
}
