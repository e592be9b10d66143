/*
 * Writes ribbon images out through ResourceSaveHelper.Save and prints what each call returns to
 * the console. Eleven fixed Ribbon images are saved once each. Then each of eleven string-pool
 * names is turned into four themed icons, at sizes 32 and 16 with the flag false and then true.
 * One run therefore makes 11 + 44 = 55 saves.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using zalrator.ElectricalUtils.Revit.Images;
using Resources;
using System;

namespace zalrator.ElectricalUtils.Revit.Commands.Tests
{
    [Transaction(TransactionMode.Manual)]
    public class CommandSaveResources : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            foreach (var image in new[] {
                Ribbon.Power,
                Ribbon.Telephone,
                Ribbon.Data,
                Ribbon.Communication,
                Ribbon.Control,
                Ribbon.Alarm,
                Ribbon.Nurse,
                Ribbon.Security,
                Ribbon.Switch,
                Ribbon.RemoveElement,
                Ribbon.CircuitEdit,
            })
            {
                // The second argument is null on every call in this command.
                Console.WriteLine(ResourceSaveHelper.Save(image, null));
            }

            foreach (var image in new[] {
                StringPool.GetString40(),
                StringPool.GetString41(),
                StringPool.GetString42(),
                StringPool.GetString43(),
                StringPool.GetString44(),
                StringPool.GetString45(),
                StringPool.GetString46(),
                StringPool.GetString47(),
                StringPool.GetString48(),
                StringPool.GetString50(),
                StringPool.GetString51(),
            })
            {
                // For each name the order is size 32 then 16 with the flag false, followed by the
                // same two sizes with it true.
                Console.WriteLine(ResourceSaveHelper.Save(RibbonThemed.GetThemedIcon(image, 32, false), null));
                Console.WriteLine(ResourceSaveHelper.Save(RibbonThemed.GetThemedIcon(image, 16, false), null));
                Console.WriteLine(ResourceSaveHelper.Save(RibbonThemed.GetThemedIcon(image, 32, true), null));
                Console.WriteLine(ResourceSaveHelper.Save(RibbonThemed.GetThemedIcon(image, 16, true), null));
            }

            return Result.Succeeded;
        }
    }
}
