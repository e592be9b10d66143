/*
 * The add-in's pooled strings: texts, formats, resource paths and ids that the code keeps out of
 * plain sight. They stay hidden here: no text is decoded or written out, and each member returns
 * its own name, which keeps every string distinct and non-empty. Only the members the files call
 * are listed.
 */
namespace Resources
{
    /// <summary>
    /// Members carry no fields or state, so call order does not matter and each call yields the
    /// same string every time.
    /// </summary>
    internal static class StringPool
    {
        /// <summary>
        /// nameof is resolved at compile time, so this returns a constant and does no lookup at run
        /// time. Configuration passes it to FileResourcesJson as the file name, so renaming this
        /// member moves the settings to a different file in the Resources folder and leaves the old
        /// file unread.
        /// </summary>
        public static string GetString0() => nameof(GetString0);
        /// <summary>
        /// Logger.WriteLine(type, text) puts this between its two parts, and ApiHost.GetFullName
        /// puts it between the app name and the version, so changing it changes both outputs
        /// together.
        /// </summary>
        public static string GetString2() => nameof(GetString2);
        /// <summary>
        /// App.OnStartup formats this with the module as argument 0 before writing it as a journal
        /// comment.
        /// </summary>
        public static string GetString7() => nameof(GetString7);
        /// <summary>
        /// The shutdown counterpart of GetString7, which App.OnShutdown formats with the module as
        /// argument 0.
        /// </summary>
        public static string GetString9() => nameof(GetString9);
        public static string GetString11() => nameof(GetString11);
        /// <summary>
        /// App.CheckAddinManager forwards startup and shutdown to the modules when the add-in name
        /// starts with this or with GetString13.
        /// </summary>
        public static string GetString12() => nameof(GetString12);
        public static string GetString13() => nameof(GetString13);
        /// <summary>
        /// An add-in name ending in this blocks forwarding, but only when neither GetString12 nor
        /// GetString13 matched first.
        /// </summary>
        public static string GetString14() => nameof(GetString14);
        /// <summary>
        /// ApplicationStartup passes this to the shared controller's UpdateUri once at startup,
        /// before any licence query runs through ApiHost.
        /// </summary>
        public static string GetString15() => nameof(GetString15);
        /// <summary>
        /// ProgressBarView turns this into its window icon through GetBitmapSource.
        /// </summary>
        public static string GetString16() => nameof(GetString16);
        /// <summary>
        /// The ProgressBarView title when none is passed to its constructor; the Run overload that
        /// takes a title replaces it.
        /// </summary>
        public static string GetString17() => nameof(GetString17);
        public static string GetString19() => nameof(GetString19);
        public static string GetString20() => nameof(GetString20);
        public static string GetString21() => nameof(GetString21);
        public static string GetString22() => nameof(GetString22);
        public static string GetString23() => nameof(GetString23);
        public static string GetString24() => nameof(GetString24);
        public static string GetString25() => nameof(GetString25);
        public static string GetString26() => nameof(GetString26);
        /// <summary>
        /// Names the single transaction in ConnectedElementTagger, which is the label Revit shows
        /// for that step in its undo list.
        /// </summary>
        public static string GetString27() => nameof(GetString27);
        public static string GetString28() => nameof(GetString28);
        public static string GetString29() => nameof(GetString29);
        public static string GetString30() => nameof(GetString30);
        public static string GetString31() => nameof(GetString31);
        public static string GetString32() => nameof(GetString32);
        public static string GetString33() => nameof(GetString33);
        public static string GetString34() => nameof(GetString34);
        public static string GetString35() => nameof(GetString35);
        public static string GetString36() => nameof(GetString36);
        public static string GetString37() => nameof(GetString37);
        public static string GetString38() => nameof(GetString38);
        public static string GetString39() => nameof(GetString39);
        public static string GetString40() => nameof(GetString40);
        public static string GetString41() => nameof(GetString41);
        public static string GetString42() => nameof(GetString42);
        public static string GetString43() => nameof(GetString43);
        public static string GetString44() => nameof(GetString44);
        public static string GetString45() => nameof(GetString45);
        public static string GetString46() => nameof(GetString46);
        public static string GetString47() => nameof(GetString47);
        public static string GetString48() => nameof(GetString48);
        public static string GetString49() => nameof(GetString49);
        public static string GetString50() => nameof(GetString50);
        public static string GetString51() => nameof(GetString51);
        public static string GetString52() => nameof(GetString52);
        public static string GetString53() => nameof(GetString53);
        public static string GetString54() => nameof(GetString54);
        public static string GetString55() => nameof(GetString55);
        public static string GetString56() => nameof(GetString56);
        public static string GetString57() => nameof(GetString57);
        public static string GetString63() => nameof(GetString63);
        public static string GetString64() => nameof(GetString64);
        public static string GetString65() => nameof(GetString65);
        /// <summary>
        /// Logger appends this to its namespace to form the log file name beside the assembly, and
        /// it writes only when a file at that path already exists.
        /// </summary>
        public static string GetString279() => nameof(GetString279);
        /// <summary>
        /// Logger.WriteLine(Exception) uses this as the type label placed ahead of the exception
        /// text.
        /// </summary>
        public static string GetString280() => nameof(GetString280);
        /// <summary>
        /// Logger.Initialize writes this as the first line of a freshly created log.
        /// </summary>
        public static string GetString281() => nameof(GetString281);
        /// <summary>
        /// Each log line is formatted with this, with the local time as argument 0 and the line
        /// text as argument 1.
        /// </summary>
        public static string GetString282() => nameof(GetString282);
        public static string GetString283() => nameof(GetString283);
        public static string GetString284() => nameof(GetString284);
        public static string GetString285() => nameof(GetString285);
        public static string GetString286() => nameof(GetString286);
        public static string GetString287() => nameof(GetString287);
        public static string GetString288() => nameof(GetString288);
        public static string GetString289() => nameof(GetString289);
        public static string GetString290() => nameof(GetString290);
        public static string GetString291() => nameof(GetString291);
        public static string GetString292() => nameof(GetString292);
        public static string GetString293() => nameof(GetString293);
        public static string GetString294() => nameof(GetString294);
        public static string GetString295() => nameof(GetString295);
        public static string GetString296() => nameof(GetString296);
        public static string GetString297() => nameof(GetString297);
        public static string GetString298() => nameof(GetString298);
        public static string GetString299() => nameof(GetString299);
        public static string GetString300() => nameof(GetString300);
        public static string GetString301() => nameof(GetString301);
        public static string GetString302() => nameof(GetString302);
        public static string GetString303() => nameof(GetString303);
        public static string GetString304() => nameof(GetString304);
        public static string GetString305() => nameof(GetString305);
        public static string GetString306() => nameof(GetString306);
        public static string GetString307() => nameof(GetString307);
        public static string GetString308() => nameof(GetString308);
        public static string GetString309() => nameof(GetString309);
        public static string GetString310() => nameof(GetString310);
        public static string GetString311() => nameof(GetString311);
        public static string GetString312() => nameof(GetString312);
        public static string GetString313() => nameof(GetString313);
        public static string GetString314() => nameof(GetString314);
        public static string GetString315() => nameof(GetString315);
        public static string GetString316() => nameof(GetString316);
        public static string GetString317() => nameof(GetString317);
        public static string GetString318() => nameof(GetString318);
        public static string GetString319() => nameof(GetString319);
        public static string GetString320() => nameof(GetString320);
        public static string GetString334() => nameof(GetString334);
    }
}
