/*
 * Stand-in for Revit's application services (Autodesk.Revit.ApplicationServices,
 * Autodesk.Revit.Creation), not Revit itself: the session's language, its journal and the
 * DocumentChanged event that a committed transaction raises.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public enum LanguageType
    {
        Unknown = -1,
        English_USA = 0,
        German = 1,
        Spanish = 2,
        French = 3,
        Italian = 4,
        Brazilian_Portuguese = 12,
    }

    public class Application
    {
        internal readonly List<string> Journal = new List<string>();
        internal Application() { }
        public LanguageType Language { get; set; } = LanguageType.English_USA; // setter is the stand-in's own
        public Creation.Application Create { get; } = new Creation.Application();
        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;
        internal void OnDocumentChanged(DocumentChangedEventArgs args) => DocumentChanged?.Invoke(this, args);
    }

    public class ControlledApplication
    {
        private readonly Application application;
        internal ControlledApplication(Application application) { this.application = application; }
        /// <summary>
        /// Comments go into an in-memory list here, not into the journal file that Revit writes.
        /// </summary>
        public void WriteJournalComment(string comment, bool timeStamp) =>
            application.Journal.Add(timeStamp ? DateTime.Now.ToString("s") + " " + comment : comment);
    }
}

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        internal Application() { }
        public ElementSet NewElementSet() => new ElementSet();
    }
}
