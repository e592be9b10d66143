/*
 * Stand-in for the maker's licence and sign-in service; this is not the real service. Reads an
 * assembly's name and versions from its own metadata: GetApp gives the title, product or simple
 * name, GetVersion the assembly version, and GetSemanticVersion the informational version without
 * the source revision the SDK appends after '+'.
 */
using System.Reflection;

namespace zalrator.Revit.Api
{
    public static class AssemblyExtension
    {
        public static string GetApp(Assembly assembly)
        {
            var title = assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title;
            if (!string.IsNullOrEmpty(title)) return title;

            var product = assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product;
            if (!string.IsNullOrEmpty(product)) return product;

            return assembly.GetName().Name;
        }

        public static string GetVersion(Assembly assembly)
        {
            return assembly.GetName().Version.ToString();
        }

        public static string GetSemanticVersion(Assembly assembly)
        {
            var informational = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
            if (!string.IsNullOrEmpty(informational))
            {
                var plus = informational.IndexOf('+');
                return plus >= 0 ? informational.Substring(0, plus) : informational;
            }

            var version = assembly.GetName().Version;
            return version.Major + "." + version.Minor + "." + version.Build;
        }
    }
}
