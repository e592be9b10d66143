/*
 * Stand-in for Revit's database API (Autodesk.Revit.DB), not Revit itself: only the types and
 * members the add-in calls, with Revit's names. A Document keeps its elements by id; every model
 * change through the API needs a started Transaction, as in Revit. Constructors marked as the
 * stand-in's own build a model for a caller; Revit makes such elements itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI.Selection;

namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory : long
    {
        INVALID = -1,
        OST_ElectricalEquipment = -2001040,
        OST_MechanicalEquipment = -2001140,
        OST_SpecialityEquipment = -2001350,
        OST_GenericModel = -2000151,
        OST_ConduitFitting = -2008128,
        OST_CableTrayFitting = -2008126,
        OST_ElectricalFixtures = -2001060,
        OST_LightingFixtures = -2001120,
        OST_CommunicationDevices = -2008081,
        OST_DataDevices = -2008083,
        OST_FireAlarmDevices = -2008085,
        OST_LightingDevices = -2008087,
        OST_NurseCallDevices = -2008077,
        OST_SecurityDevices = -2008079,
        OST_TelephoneDevices = -2008075,
        OST_ElectricalCircuit = -2008037,
        OST_SwitchSystem = -2008101,
        OST_Walls = -2000011,
    }

    public enum BuiltInParameter : long
    {
        INVALID = -1,
        FAMILY_CONTENT_PART_TYPE = -1010108,
        RBS_ELEC_VOLTAGE = -1140002,
        RBS_ELEC_NUMBER_OF_POLES = -1140001,
    }

    public enum PartType
    {
        Normal = 0,
        PanelBoard = 14,
        Transformer = 15,
        SwitchBoard = 16,
        OtherPanel = 17,
        EquipmentSwitch = 18,
    }

    public enum Domain
    {
        DomainUndefined = 0,
        DomainHvac = 1,
        DomainElectrical = 2,
        DomainPiping = 3,
        DomainCableTrayConduit = 4,
    }

    public enum TagMode { TM_ADDBY_CATEGORY, TM_ADDBY_MULTICATEGORY, TM_ADDBY_MATERIAL }

    public enum TagOrientation { Horizontal, Vertical }

    public class ElementId : IEquatable<ElementId>
    {
        public static ElementId InvalidElementId { get; } = new ElementId(-1L);
        public ElementId(long id) { Value = id; }
        public ElementId(BuiltInCategory category) : this((long)category) { }
        public ElementId(BuiltInParameter parameter) : this((long)parameter) { }
        public long Value { get; }
        public bool Equals(ElementId other) => other is object && other.Value == Value;
        public override bool Equals(object obj) => Equals(obj as ElementId);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
    }

    public class XYZ
    {
        public static XYZ Zero { get; } = new XYZ(0, 0, 0);
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);
        public double DistanceTo(XYZ other) => (this - other).GetLength();
        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator *(double d, XYZ a) => new XYZ(a.X * d, a.Y * d, a.Z * d);
        public static XYZ operator /(XYZ a, double d) => new XYZ(a.X / d, a.Y / d, a.Z / d);
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; } = XYZ.Zero;
        public XYZ Max { get; set; } = XYZ.Zero;
    }

    public class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint)
        {
            MinimumPoint = minimumPoint;
            MaximumPoint = maximumPoint;
        }
        public XYZ MinimumPoint { get; set; }
        public XYZ MaximumPoint { get; set; }
        public void AddPoint(XYZ point)
        {
            MinimumPoint = new XYZ(Math.Min(MinimumPoint.X, point.X), Math.Min(MinimumPoint.Y, point.Y), Math.Min(MinimumPoint.Z, point.Z));
            MaximumPoint = new XYZ(Math.Max(MaximumPoint.X, point.X), Math.Max(MaximumPoint.Y, point.Y), Math.Max(MaximumPoint.Z, point.Z));
        }
    }

    public class Location { }

    public class LocationPoint : Location
    {
        public LocationPoint(XYZ point) { Point = point; } // stand-in's own
        public XYZ Point { get; }
    }

    public class LocationCurve : Location
    {
        public LocationCurve(Curve curve) { Curve = curve; } // stand-in's own
        public Curve Curve { get; }
    }

    public abstract class Curve
    {
        public abstract XYZ GetEndPoint(int index);
    }

    public class Category
    {
        internal Category(BuiltInCategory builtInCategory)
        {
            Id = new ElementId(builtInCategory);
            // The name here is the enum name without its OST_ prefix, such as ElectricalEquipment,
            // while Revit gives the category's display name, such as Electrical Equipment, which
            // also follows the user's language.
            Name = builtInCategory.ToString().Replace("OST_", string.Empty);
        }
        public ElementId Id { get; }
        public string Name { get; }
        /// <summary>
        /// Each document holds one Category object per built-in category, made on first use.
        /// </summary>
        public static Category GetCategory(Document document, BuiltInCategory builtInCategory)
        {
            if (!document.categories.TryGetValue(builtInCategory, out Category category))
            {
                category = new Category(builtInCategory);
                document.categories.Add(builtInCategory, category);
            }
            return category;
        }
    }

    public class CategorySet : IEnumerable
    {
        private readonly List<Category> categories = new List<Category>();
        public bool IsEmpty => categories.Count == 0;
        public int Size => categories.Count;
        public bool Insert(Category category)
        {
            if (Contains(category)) return false;
            categories.Add(category);
            return true;
        }
        public bool Contains(Category category) => categories.Any(c => c.Id == category.Id);
        public IEnumerator GetEnumerator() => categories.GetEnumerator();
    }

    public class ElementSet : IEnumerable
    {
        private readonly List<Element> elements = new List<Element>();
        public bool Insert(Element element)
        {
            if (Contains(element)) return false;
            elements.Add(element);
            return true;
        }
        public bool Contains(Element element) => elements.Any(e => e.Id == element.Id);
        public IEnumerator GetEnumerator() => elements.GetEnumerator();
    }

    public abstract class Definition
    {
        public string Name { get; protected set; }
    }

    public class InternalDefinition : Definition
    {
        internal InternalDefinition(string name, BuiltInParameter builtInParameter)
        {
            Name = name;
            BuiltInParameter = builtInParameter;
        }
        public BuiltInParameter BuiltInParameter { get; }
    }

    public class Parameter
    {
        private readonly object value;
        internal Parameter(Definition definition, object value)
        {
            Definition = definition;
            this.value = value;
        }
        public Definition Definition { get; }
        public int AsInteger() => Convert.ToInt32(value);
        /// <summary>
        /// Revit formats the value with the document's units, for example adding a unit symbol to a
        /// voltage, while this stub gives only the raw stored value as an invariant string.
        /// </summary>
        public string AsValueString() => value == null ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    public class Element
    {
        private readonly List<Parameter> parameters = new List<Parameter>();

        /// <summary>
        /// Stand-in's own: the element joins its document and gets the next id.
        /// </summary>
        public Element(Document document)
        {
            Document = document;
            document.Add(this);
        }
        public Document Document { get; }
        public ElementId Id { get; internal set; }
        public virtual string Name { get; set; } = string.Empty; // setters are the stand-in's own
        /// <summary>
        /// Revit's Element.Category and Element.Location cannot be set; in this stub a caller sets
        /// them directly and no transaction is checked.
        /// </summary>
        public Category Category { get; set; }
        public Location Location { get; set; }
        public ElementId OwnerViewId { get; internal set; } = ElementId.InvalidElementId;
        /// <summary>
        /// Stand-in's own: the model box that get_BoundingBox gives for any view.
        /// </summary>
        public BoundingBoxXYZ BoundingBox { get; set; }
        public BoundingBoxXYZ get_BoundingBox(View view) => BoundingBox;
        public Parameter get_Parameter(BuiltInParameter builtInParameter) =>
            parameters.FirstOrDefault(p => p.Definition is InternalDefinition d && d.BuiltInParameter == builtInParameter && builtInParameter != BuiltInParameter.INVALID);
        public Parameter get_Parameter(Definition definition) => parameters.FirstOrDefault(p => p.Definition == definition);
        /// <summary>
        /// Stand-in's own: gives the element a value for a built-in or a family parameter.
        /// </summary>
        public void AddParameter(BuiltInParameter builtInParameter, object value) =>
            parameters.Add(new Parameter(new InternalDefinition(builtInParameter.ToString(), builtInParameter), value));
        public void AddParameter(Definition definition, object value) => parameters.Add(new Parameter(definition, value));
        internal virtual void OnDeleted() { }
    }

    public class ElementType : Element
    {
        public ElementType(Document document) : base(document) { } // stand-in's own
    }

    public class View : Element
    {
        public View(Document document) : base(document) { } // stand-in's own
        public int Scale { get; set; } = 100;
    }

    public class ParameterElement : Element
    {
        private readonly InternalDefinition definition;
        public ParameterElement(Document document, string name) : base(document) // stand-in's own
        {
            Name = name;
            definition = new InternalDefinition(name, BuiltInParameter.INVALID);
        }
        public InternalDefinition GetDefinition() => definition;
    }

    public class Family : Element
    {
        /// <summary>
        /// Stand-in's own: the part type is kept where Revit keeps it, in the family's
        /// FAMILY_CONTENT_PART_TYPE parameter.
        /// </summary>
        public Family(Document document, PartType partType) : base(document)
        {
            AddParameter(BuiltInParameter.FAMILY_CONTENT_PART_TYPE, (int)partType);
        }
    }

    public class FamilySymbol : ElementType
    {
        public FamilySymbol(Document document, Family family) : base(document) { Family = family; } // stand-in's own
        public Family Family { get; }
    }

    public class FamilyInstance : Element
    {
        private readonly List<ElementId> subComponentIds = new List<ElementId>();

        /// <summary>
        /// Stand-in's own: an instance of a category, with an MEP model when it has connectors.
        /// </summary>
        public FamilyInstance(Document document, BuiltInCategory category, MEPModel mepModel = null) : base(document)
        {
            Category = Category.GetCategory(document, category);
            MEPModel = mepModel;
            if (mepModel != null) mepModel.Owner = this;
        }
        public MEPModel MEPModel { get; }
        /// <summary>
        /// Setting Symbol in Revit changes the instance's type and needs a started transaction;
        /// here the setter only stores the value and checks nothing.
        /// </summary>
        public FamilySymbol Symbol { get; set; }
        /// <summary>
        /// FacingOrientation is read-only in Revit and follows the placed instance; here it is a
        /// plain settable value.
        /// </summary>
        public XYZ FacingOrientation { get; set; } = new XYZ(0, 1, 0);
        public Element SuperComponent { get; private set; }
        public ICollection<ElementId> GetSubComponentIds() => subComponentIds.ToList();
        /// <summary>
        /// Stand-in's own: nests an instance, which then names this one as its super component.
        /// </summary>
        public void AddSubComponent(FamilyInstance subComponent)
        {
            subComponentIds.Add(subComponent.Id);
            subComponent.SuperComponent = this;
        }
        internal override void OnDeleted()
        {
            foreach (Connector connector in MEPModel?.ConnectorManager.Connectors ?? new ConnectorSet()) connector.DisconnectAll();
            foreach (var system in MEPModel?.Assigned.ToList() ?? new List<ElectricalSystem>()) system.DisconnectPanel();
        }
    }

    public class Reference
    {
        public Reference(Element element) { ElementId = element.Id; }
        public ElementId ElementId { get; }
    }

    public class IndependentTag : Element
    {
        private readonly ElementId taggedId;
        private IndependentTag(Document document, ElementId viewId, ElementId taggedId, bool hasLeader, XYZ head) : base(document)
        {
            OwnerViewId = viewId;
            this.taggedId = taggedId;
            HasLeader = hasLeader;
            TagHeadPosition = head;
        }
        public bool HasLeader { get; }
        public XYZ TagHeadPosition { get; }
        /// <summary>
        /// The tagMode and tagOrientation arguments are ignored here and the tag keeps neither,
        /// while Revit uses them to pick the tag and set its orientation.
        /// </summary>
        public static IndependentTag Create(Document document, ElementId ownerDBViewId, Reference referenceToTag, bool addLeader, TagMode tagMode, TagOrientation tagOrientation, XYZ pnt)
        {
            document.RequireTransaction();
            if (!(document.GetElement(ownerDBViewId) is View)) throw new ArgumentException("The view is not in the document.", nameof(ownerDBViewId));
            if (document.GetElement(referenceToTag.ElementId)?.Category == null) throw new ArgumentException("The element cannot be tagged by category.", nameof(referenceToTag));
            return new IndependentTag(document, ownerDBViewId, referenceToTag.ElementId, addLeader, pnt);
        }
        public Element GetTaggedLocalElement() => Document.GetElement(taggedId);
    }

    public class Settings
    {
        internal Settings(Document document) { ElectricalSetting = new ElectricalSetting(document); }
        public ElectricalSetting ElectricalSetting { get; }
    }

    public class Document
    {
        private readonly Dictionary<ElementId, Element> elements = new Dictionary<ElementId, Element>();
        internal readonly Dictionary<BuiltInCategory, Category> categories = new Dictionary<BuiltInCategory, Category>();
        private long nextId = 1000;
        internal Transaction OpenTransaction;
        internal TransactionGroup OpenGroup;
        internal readonly List<ElementId> Added = new List<ElementId>();
        internal readonly List<ElementId> Modified = new List<ElementId>();
        internal readonly List<ElementId> Deleted = new List<ElementId>();

        /// <summary>
        /// Stand-in's own: an empty project (or family) document with one active view.
        /// </summary>
        public Document(bool isFamilyDocument = false)
        {
            IsFamilyDocument = isFamilyDocument;
            Settings = new Settings(this);
            Selection = new Selection(this);
            ActiveView = new View(this);
        }
        public bool IsFamilyDocument { get; }
        public View ActiveView { get; set; }
        public Settings Settings { get; }
        public ApplicationServices.Application Application => UI.UIApplication.Session.Application;
        internal Selection Selection { get; }
        internal IEnumerable<Element> Elements => elements.Values;

        public Element GetElement(ElementId id) => id != null && elements.TryGetValue(id, out Element element) ? element : null;

        /// <summary>
        /// Removes the elements and unlinks whatever they were connected to.
        /// </summary>
        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds)
        {
            RequireTransaction();
            var deleted = new List<ElementId>();
            foreach (var element in elementIds.Select(GetElement).Where(e => e != null).ToList())
            {
                element.OnDeleted();
                elements.Remove(element.Id);
                Deleted.Add(element.Id);
                deleted.Add(element.Id);
            }
            return deleted;
        }

        internal void Add(Element element)
        {
            element.Id = new ElementId(nextId++);
            elements.Add(element.Id, element);
            if (OpenTransaction != null) Added.Add(element.Id);
        }

        internal void RequireTransaction()
        {
            if (OpenTransaction == null)
                throw new Exceptions.ModificationOutsideTransactionException("Attempt to modify the model outside of transaction.");
        }

        internal void Changed(Element element)
        {
            RequireTransaction();
            if (!Modified.Contains(element.Id)) Modified.Add(element.Id);
        }
    }

    public abstract class ElementFilter
    {
        public abstract bool PassesFilter(Element element);
        public bool PassesFilter(Document document, ElementId id) => document.GetElement(id) is Element element && PassesFilter(element);
    }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly ElementId categoryId;
        public ElementCategoryFilter(BuiltInCategory category) { categoryId = new ElementId(category); }
        public override bool PassesFilter(Element element) => element.Category?.Id == categoryId;
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> elements;

        /// <summary>
        /// Revit refuses to iterate or extract elements from a collector that has no filter
        /// applied; this stub lets a caller enumerate the whole document without one.
        /// </summary>
        public FilteredElementCollector(Document document) { elements = document.Elements.ToList(); }
        /// <summary>
        /// A view shows the model elements and the elements owned by that view.
        /// </summary>
        public FilteredElementCollector(Document document, ElementId viewId)
        {
            elements = document.Elements.Where(e => e.OwnerViewId == viewId || (e.OwnerViewId == ElementId.InvalidElementId && !(e is ElementType) && !(e is View))).ToList();
        }
        public FilteredElementCollector(Document document, ICollection<ElementId> elementIds)
        {
            if (elementIds.Count == 0) throw new ArgumentException("The input element set is empty.", nameof(elementIds));
            elements = elementIds.Select(document.GetElement).Where(e => e != null).ToList();
        }
        public FilteredElementCollector WhereElementIsNotElementType() { elements = elements.Where(e => !(e is ElementType)); return this; }
        public FilteredElementCollector OfCategory(BuiltInCategory category) { elements = elements.Where(new ElementCategoryFilter(category).PassesFilter); return this; }
        public FilteredElementCollector OfClass(Type type) { elements = elements.Where(type.IsInstanceOfType); return this; }
        public ICollection<ElementId> ToElementIds() => elements.Select(e => e.Id).ToList();
        public IEnumerator<Element> GetEnumerator() => elements.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Autodesk.Revit.DB.Events
{
    public class DocumentChangedEventArgs : EventArgs
    {
        private readonly Document document;
        private readonly ICollection<ElementId> added;
        internal DocumentChangedEventArgs(Document document)
        {
            this.document = document;
            added = document.Added.ToList();
        }
        public Document GetDocument() => document;
        public ICollection<ElementId> GetAddedElementIds() => added.ToList();
        public ICollection<ElementId> GetAddedElementIds(ElementFilter filter) => added.Where(id => filter.PassesFilter(document, id)).ToList();
    }
}

namespace Autodesk.Revit.Exceptions
{
    public class ApplicationException : System.ApplicationException
    {
        public ApplicationException(string message) : base(message) { }
    }

    public class OperationCanceledException : ApplicationException
    {
        public OperationCanceledException(string message) : base(message) { }
    }

    public class ModificationOutsideTransactionException : ApplicationException
    {
        public ModificationOutsideTransactionException(string message) : base(message) { }
    }
}
