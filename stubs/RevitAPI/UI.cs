/*
 * Stand-in for Revit's user interface API (Autodesk.Revit.UI and its Selection, Events and
 * Attributes namespaces), not Revit itself. One session UIApplication stands for the running
 * Revit; what a user would click or pick is queued beforehand by the caller, and a pick with
 * nothing queued is cancelled, as Esc does. Ribbon panels and buttons are backed by the AdWindows
 * items of the stand-in's ribbon, and a push button runs its command once its availability class
 * allows it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual = 1, ReadOnly = 2 }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }
        public TransactionMode Mode { get; }
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : EventArgs { }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Nothing, Element, PointOnElement, Edge, Face, LinkedElement, Subelement }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
        bool AllowReference(Reference reference, XYZ position);
    }

    public class Selection
    {
        private readonly Document document;
        private List<ElementId> ids = new List<ElementId>();
        internal Selection(Document document) { this.document = document; }

        /// <summary>
        /// Stand-in's own: the elements the user will click, the points and the rectangles the
        /// user will pick, in order.
        /// </summary>
        public Queue<ElementId> ObjectPicks { get; } = new Queue<ElementId>();
        public Queue<XYZ> PointPicks { get; } = new Queue<XYZ>();
        public Queue<IList<ElementId>> RectanglePicks { get; } = new Queue<IList<ElementId>>();

        public ICollection<ElementId> GetElementIds() => ids.ToList();
        public void SetElementIds(ICollection<ElementId> elementIds) => ids = elementIds.Where(id => document.GetElement(id) != null).Distinct().ToList();

        /// <summary>
        /// A click on an element the filter refuses is not taken, and the pick goes on.
        /// </summary>
        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            // Here objectType and the prompt are ignored, and every pick yields a whole-element
            // Reference. Revit picks a face, edge, point or linked element for those types and
            // consults the filter's AllowReference, which this stub never calls.
            while (ObjectPicks.Count > 0)
            {
                var element = document.GetElement(ObjectPicks.Dequeue());
                if (element != null && (selectionFilter?.AllowElement(element) ?? true))
                    return new Reference(element);
            }
            throw Cancelled();
        }
        public XYZ PickPoint(string statusPrompt) => PointPicks.Count > 0 ? PointPicks.Dequeue() : throw Cancelled();
        public IList<Element> PickElementsByRectangle() =>
            RectanglePicks.Count > 0 ? RectanglePicks.Dequeue().Select(document.GetElement).Where(e => e != null).ToList() : throw Cancelled();
        private static Exception Cancelled() => new Exceptions.OperationCanceledException("The user aborted the pick operation.");
    }
}

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public enum UITheme { Light, Dark }

    public enum PostableCommand { Delete, SelectAll, ElectricalSettings, Wire }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public enum ExternalEventRequest { Accepted, Pending, Denied, TimedOut }

    /// <summary>
    /// Revit runs a raised event's handler at its next idle moment; the stand-in has no other
    /// work waiting, so it runs the handler at once.
    /// </summary>
    public class ExternalEvent : IDisposable
    {
        private IExternalEventHandler handler;
        private ExternalEvent(IExternalEventHandler handler) { this.handler = handler; }
        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);
        public ExternalEventRequest Raise()
        {
            if (handler == null) return ExternalEventRequest.Denied;
            handler.Execute(UIApplication.Session);
            return ExternalEventRequest.Accepted;
        }
        public void Dispose() { handler = null; }
    }

    public static class UIThemeManager
    {
        public static UITheme CurrentTheme { get; set; } = UITheme.Light;
    }

    public class AddInId
    {
        private readonly Guid guid;
        private readonly string name;
        public AddInId(Guid guid) : this(guid, string.Empty) { }
        public AddInId(Guid guid, string name) { this.guid = guid; this.name = name; } // stand-in's own
        /// <summary>
        /// Gives the name passed to the constructor, which is empty for the one-argument form;
        /// Revit reads the add-in name from the add-in's manifest.
        /// </summary>
        public string GetAddInName() => name;
    }

    public class RevitCommandId
    {
        private RevitCommandId(string name) { Name = name; }
        public string Name { get; }
        public static RevitCommandId LookupPostableCommandId(PostableCommand postableCommand) =>
            new RevitCommandId("ID_" + postableCommand.ToString().ToUpperInvariant());
        /// <summary>
        /// This stub finds only the ids made from the four PostableCommand values and gives null
        /// for any other name. Revit also resolves its other built-in commands and add-in command
        /// ids.
        /// </summary>
        public static RevitCommandId LookupCommandId(string name) =>
            Enum.GetValues(typeof(PostableCommand)).Cast<PostableCommand>().Select(LookupPostableCommandId).FirstOrDefault(c => c.Name == name);
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
        public View View { get; set; }
    }

    public class UIDocument
    {
        public UIDocument(Document document) { Document = document; }
        public Document Document { get; }
        public View ActiveView => Document.ActiveView;
        public Selection.Selection Selection => Document.Selection;
    }

    public class UIApplication
    {
        private static UIApplication session;
        /// <summary>
        /// Stand-in's own: the running Revit session, made on first use.
        /// </summary>
        internal static UIApplication Session => session ??= new UIApplication(new ApplicationServices.Application());

        public UIApplication(ApplicationServices.Application application) { Application = application; }
        public ApplicationServices.Application Application { get; }
        public UIDocument ActiveUIDocument { get; set; } // setter is the stand-in's own
        private EventHandler<IdlingEventArgs> idling;
        /// <summary>
        /// Handlers are stored, but this stub never raises Idling; Revit raises it whenever it is
        /// idle.
        /// </summary>
        public event EventHandler<IdlingEventArgs> Idling { add => idling += value; remove => idling -= value; }
    }

    public class RibbonItemEventArgs : EventArgs
    {
        public UIApplication Application => UIApplication.Session;
    }

    public class UIControlledApplication
    {
        private readonly UIApplication application;
        internal UIControlledApplication(UIApplication application)
        {
            this.application = application;
            ControlledApplication = new ControlledApplication(application.Application);
        }
        public AddInId ActiveAddInId { get; set; } = new AddInId(Guid.Empty); // setter is the stand-in's own
        public ControlledApplication ControlledApplication { get; }

        public void CreateRibbonTab(string tabName)
        {
            var ribbon = Autodesk.Windows.ComponentManager.Ribbon;
            if (ribbon.FindTab(tabName) != null) throw new ArgumentException("A tab with this name exists already.", nameof(tabName));
            ribbon.Tabs.Add(new Autodesk.Windows.RibbonTab { Id = tabName, Title = tabName });
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            var tab = Autodesk.Windows.ComponentManager.Ribbon.FindTab(tabName) ?? throw new ArgumentException("The tab does not exist.", nameof(tabName));
            if (tab.Panels.Any(p => p.Source.Name == panelName)) throw new ArgumentException("A panel with this name exists already.", nameof(panelName));
            var source = new Autodesk.Windows.RibbonPanelSource { Id = "CustomCtrl_%" + tabName + "%" + panelName, Name = panelName, Title = panelName };
            var panel = new Autodesk.Windows.RibbonPanel { Source = source };
            tab.Panels.Add(panel);
            return new RibbonPanel(panel);
        }
    }

    public enum ContextualHelpType { Url, ChmFile, Reference }

    public class ContextualHelp
    {
        /// <summary>
        /// helpType is dropped here; Revit keeps it as the help's HelpType.
        /// </summary>
        public ContextualHelp(ContextualHelpType helpType, string helpPath) { HelpPath = helpPath; }
        public string HelpPath { get; }
    }

    public abstract class RibbonItemData
    {
        private ContextualHelp help;
        protected RibbonItemData(string name) { Name = name; }
        public string Name { get; }
        public string Text { get; set; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
        public void SetContextualHelp(ContextualHelp contextualHelp) { help = contextualHelp; }
        internal ContextualHelp GetContextualHelp() => help;
    }

    public abstract class ButtonData : RibbonItemData
    {
        internal object largeImage, image;
        protected ButtonData(string name, string text) : base(name) { Text = text; }
        public System.Windows.Media.ImageSource LargeImage { get => (System.Windows.Media.ImageSource)largeImage; set => largeImage = value; }
        public System.Windows.Media.ImageSource Image { get => (System.Windows.Media.ImageSource)image; set => image = value; }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
        public string AvailabilityClassName { get; set; }
    }

    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text) : base(name, text) { }
    }

    public class RibbonPanel
    {
        private readonly Autodesk.Windows.RibbonPanel ribbonPanel;
        private readonly List<RibbonItem> items = new List<RibbonItem>();
        internal RibbonPanel(Autodesk.Windows.RibbonPanel ribbonPanel) { this.ribbonPanel = ribbonPanel; }
        public string Name => ribbonPanel.Source.Name;
        public string Title { get => ribbonPanel.Source.Title; set => ribbonPanel.Source.Title = value; }
        public bool Enabled { get => ribbonPanel.IsEnabled; set => ribbonPanel.IsEnabled = value; }
        public IList<RibbonItem> GetItems() => items.ToList();

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            if (items.Any(i => i.Name == itemData.Name)) throw new ArgumentException("An item with this name exists already.", nameof(itemData));
            RibbonItem item = RibbonItem.Create(ribbonPanel.Source.Id, itemData);
            ribbonPanel.Source.Items.Add(item.ribbonItem);
            items.Add(item);
            return item;
        }
    }

    public class RibbonItem
    {
        internal readonly Autodesk.Windows.RibbonItem ribbonItem;
        private ContextualHelp help;
        internal RibbonItem(string name, Autodesk.Windows.RibbonItem ribbonItem)
        {
            Name = name;
            this.ribbonItem = ribbonItem;
        }
        public string Name { get; }
        public string ItemText { get => ribbonItem.Text; set => ribbonItem.Text = value; }
        public string ToolTip { get => ribbonItem.ToolTip as string; set => ribbonItem.ToolTip = value; }
        public string LongDescription { get => ribbonItem.Description; set => ribbonItem.Description = value; }
        public void SetContextualHelp(ContextualHelp contextualHelp) { help = contextualHelp; }
        public ContextualHelp GetContextualHelp() => help;

        internal static RibbonItem Create(string parentId, RibbonItemData data)
        {
            string id = "CustomCtrl_%" + parentId + "%" + data.Name;
            RibbonItem item;
            switch (data)
            {
                case PushButtonData push:
                    var button = new Autodesk.Windows.RibbonButton { Id = id, CommandHandler = new ExternalCommandHandler(push) };
                    item = new PushButton(push, button);
                    break;
                case PulldownButtonData _:
                    item = new PulldownButton(data.Name, new Autodesk.Windows.RibbonListButton { Id = id });
                    break;
                default:
                    // This stub supports only push and pulldown buttons; Revit's AddItem also
                    // takes split buttons, combo boxes, text boxes and radio button groups.
                    throw new ArgumentException("This kind of item is not supported.", nameof(data));
            }
            item.ItemText = data.Text;
            item.ToolTip = data.ToolTip;
            item.LongDescription = data.LongDescription;
            item.help = data.GetContextualHelp();
            if (data is ButtonData buttonData)
            {
                item.ribbonItem.largeImage = buttonData.largeImage;
                item.ribbonItem.image = buttonData.image;
            }
            return item;
        }
    }

    public class RibbonButton : RibbonItem
    {
        internal RibbonButton(string name, Autodesk.Windows.RibbonItem ribbonItem) : base(name, ribbonItem) { }
        public System.Windows.Media.ImageSource LargeImage { get => ribbonItem.LargeImage; set => ribbonItem.LargeImage = value; }
        public System.Windows.Media.ImageSource Image { get => ribbonItem.Image; set => ribbonItem.Image = value; }
    }

    public class PushButton : RibbonButton
    {
        internal PushButton(PushButtonData data, Autodesk.Windows.RibbonItem ribbonItem) : base(data.Name, ribbonItem)
        {
            AssemblyName = data.AssemblyName;
            ClassName = data.ClassName;
            AvailabilityClassName = data.AvailabilityClassName;
        }
        public string AssemblyName { get; }
        public string ClassName { get; }
        public string AvailabilityClassName { get; }
    }

    public class PulldownButton : RibbonButton
    {
        private readonly List<PushButton> items = new List<PushButton>();
        internal PulldownButton(string name, Autodesk.Windows.RibbonListButton ribbonItem) : base(name, ribbonItem) { }
        public IList<PushButton> GetItems() => items.ToList();
        public PushButton AddPushButton(PushButtonData buttonData)
        {
            var button = (PushButton)Create(ribbonItem.Id, buttonData);
            ((Autodesk.Windows.RibbonListButton)ribbonItem).Items.Add(button.ribbonItem);
            items.Add(button);
            return button;
        }
    }

    /// <summary>
    /// What Revit does on a push button's click: it asks the availability class (none means a
    /// document must be open) with the categories of the selection, then runs the command.
    /// </summary>
    internal class ExternalCommandHandler : System.Windows.Input.ICommand
    {
        private readonly PushButtonData data;
        internal ExternalCommandHandler(PushButtonData data) { this.data = data; }
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            var application = UIApplication.Session;
            if (data.AvailabilityClassName == null) return application.ActiveUIDocument != null;
            var availability = (IExternalCommandAvailability)Activator.CreateInstance(GetType(data.AvailabilityClassName));
            var categories = new CategorySet();
            var uidoc = application.ActiveUIDocument;
            foreach (var category in uidoc?.Selection.GetElementIds().Select(uidoc.Document.GetElement).Select(e => e.Category).Where(c => c != null) ?? Enumerable.Empty<Category>())
                categories.Insert(category);
            return availability.IsCommandAvailable(application, categories);
        }

        public void Execute(object parameter)
        {
            if (!CanExecute(parameter)) return;
            var command = (IExternalCommand)Activator.CreateInstance(GetType(data.ClassName));
            string message = null;
            // The command's Result and message are dropped; Revit reports a failed command's
            // message to the user.
            command.Execute(new ExternalCommandData { Application = UIApplication.Session, View = UIApplication.Session.ActiveUIDocument?.ActiveView }, ref message, new ElementSet());
        }

        private Type GetType(string className)
        {
            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => !a.IsDynamic && string.Equals(a.Location, data.AssemblyName, StringComparison.OrdinalIgnoreCase))
                ?? Assembly.LoadFrom(data.AssemblyName);
            return assembly.GetType(className, true);
        }
    }
}
