/*
 * Looks up a ribbon item by an id from the string pool, first as an item id and then as a Revit
 * command id. It prints the item to the console and passes it to RibbonCommands.PerformClick; the
 * item is null when neither lookup matches.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using ElectricalSystemCommands;
using Resources;
using System;
using RibbonItem = Autodesk.Windows.RibbonItem;

namespace zalrator.ElectricalUtils.Revit.Commands.Tests
{
    [Transaction(TransactionMode.Manual)]
    public class CommandPostCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            RibbonItem item = RibbonCommands.FindRibbonItem(StringPool.GetString63());
            Console.WriteLine(item);
            RibbonCommands.PerformClick(item);

            return Result.Succeeded;
        }
    }
}
