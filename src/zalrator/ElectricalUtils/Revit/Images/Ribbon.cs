/*
 * Builds resource path strings for ribbon icons by formatting a pooled template with a pooled
 * class string and a lowercased icon name. Each property supplies its own pooled name, so every
 * property maps to exactly one path.
 */
using Resources;

namespace zalrator.ElectricalUtils.Revit.Images
{
    public static class Ribbon
    {
        static string ResourceClass()
        {
            return StringPool.GetString38();
        }
        static string ResourceString()
        {
            return StringPool.GetString39();
        }

        /// <summary>
        /// Format receives the class string as argument 0 and the lowercased name as argument 1;
        /// where they appear depends on the template. When no argument is given, CallerMemberName
        /// supplies the calling member's name, and an explicit null throws in ToLower.
        /// </summary>
        public static string Icon([System.Runtime.CompilerServices.CallerMemberName] string name = null)
        { return string.Format(ResourceString(), ResourceClass(), name.ToLower()); }

        public static string Power { get { return Icon(StringPool.GetString40()); } }
        public static string Communication { get { return Icon(StringPool.GetString41()); } }
        public static string Control { get { return Icon(StringPool.GetString42()); } }
        public static string Data { get { return Icon(StringPool.GetString43()); } }
        public static string Alarm { get { return Icon(StringPool.GetString44()); } }
        public static string Nurse { get { return Icon(StringPool.GetString45()); } }
        public static string Security { get { return Icon(StringPool.GetString46()); } }
        public static string Telephone { get { return Icon(StringPool.GetString47()); } }
        public static string Switch { get { return Icon(StringPool.GetString48()); } }
        public static string AddElement { get { return Icon(StringPool.GetString49()); } }
        public static string RemoveElement { get { return Icon(StringPool.GetString50()); } }
        public static string CircuitEdit { get { return Icon(StringPool.GetString51()); } }
        public static string Select { get { return Icon(StringPool.GetString52()); } }
        public static string Remove { get { return Icon(StringPool.GetString53()); } }
    }
}
