/*
 * The language of the running Revit.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;

namespace zalrator.Revit.UI
{
    public static class LanguageExtension
    {
        public static bool IsBrazilianPortuguese => RevitDBApplication.Application.Language == LanguageType.Brazilian_Portuguese;
    }
}
