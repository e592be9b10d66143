/*
 * The DocumentChanged events gathered by RevitTaskTimeout. The added ids are copied while each
 * event is raised, since Revit's event arguments are valid only then.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.Revit.Async.Timeout.Events
{
    public class DocumentChangedTimeoutEvents
    {
        private readonly List<(Document Document, ICollection<ElementId> Added)> events = new List<(Document, ICollection<ElementId>)>();

        internal int Count => events.Count;

        internal void Add(object sender, DocumentChangedEventArgs e)
        {
            events.Add((e.GetDocument(), e.GetAddedElementIds()));
        }

        public ICollection<ElementId> GetAddedElementIds()
        {
            return events.SelectMany(e => e.Added).Distinct().ToList();
        }

        public ICollection<ElementId> GetAddedElementIds(ElementFilter filter)
        {
            return events.SelectMany(e => e.Added.Where(id => filter.PassesFilter(e.Document, id))).Distinct().ToList();
        }
    }
}
