/*
 * Builds models for the tests through the Revit stand-in and opens them in the session that
 * the add-in reaches through RibbonItemEventArgs.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace zalrator.ElectricalUtils.Tests
{
    /// <summary>
    /// Helpers that the tests call to put elements into a Document, join them into circuits or
    /// selections, and open that document in a UIApplication. Device and Panel create family
    /// instances in the given document. Circuit goes through Change, so each new circuit is made
    /// inside a transaction that is started and committed. Select works on the active UI document
    /// that Open sets, so Open must run before Select.
    /// </summary>
    internal static class Model
    {
        public static UIApplication Open(Document document)
        {
            // Application comes from a fresh RibbonItemEventArgs, and the next line replaces that
            // application's ActiveUIDocument with the given document.
            var uiapp = new RibbonItemEventArgs().Application;
            uiapp.ActiveUIDocument = new UIDocument(document);
            return uiapp;
        }

        /// <summary>
        /// Only Application is filled in; other members of the command data keep their defaults.
        /// </summary>
        public static ExternalCommandData CommandData(UIApplication uiapp) => new ExternalCommandData { Application = uiapp };

        /// <summary>
        /// The device gets a unit box centred at (x, 0, 0) and one electrical connector for each
        /// listed type. With no types it gets no connectors, and a type listed twice gives two
        /// connectors.
        /// </summary>
        public static FamilyInstance Device(Document document, BuiltInCategory category, string name, double x, params ElectricalSystemType[] types)
        {
            var device = new FamilyInstance(document, category, new MEPModel()) { Name = name };
            Box(device, x);
            foreach (var type in types)
                new Connector(device, Domain.DomainElectrical, type);
            return device;
        }

        /// <summary>
        /// The family carries the given PartType, and that part type is what the factory tests vary
        /// to decide which circuit types each panel accepts.
        /// </summary>
        public static FamilyInstance Panel(Document document, PartType partType, string name = "Panel")
        {
            var panel = new FamilyInstance(document, BuiltInCategory.OST_ElectricalEquipment, new ElectricalEquipment()) { Name = name };
            panel.Symbol = new FamilySymbol(document, new Family(document, partType));
            return panel;
        }

        /// <summary>
        /// A unit box whose centre lies at (x, 0, 0).
        /// </summary>
        public static void Box(Element element, double x) =>
            element.BoundingBox = new BoundingBoxXYZ { Min = new XYZ(x - 0.5, -0.5, -0.5), Max = new XYZ(x + 0.5, 0.5, 0.5) };

        /// <summary>
        /// Runs change between Start and Commit and returns its result. If change throws, Commit is
        /// skipped and the using block still disposes the transaction.
        /// </summary>
        public static T Change<T>(Document document, Func<T> change)
        {
            using (var transaction = new Transaction(document))
            {
                transaction.Start("test");
                var result = change();
                transaction.Commit();
                return result;
            }
        }

        /// <summary>
        /// The document is taken from the first member, so an empty members array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static ElectricalSystem Circuit(ElectricalSystemType type, params Element[] members) =>
            Change(members[0].Document, () => ElectricalSystem.Create(members[0].Document, members.Select(m => m.Id).ToList(), type));

        /// <summary>
        /// Replaces the active selection with the given ids, in argument order.
        /// </summary>
        public static void Select(UIApplication uiapp, params Element[] elements) =>
            uiapp.ActiveUIDocument.Selection.SetElementIds(elements.Select(e => e.Id).ToList());
    }
}
