/*
 * Stand-in for the maker's licence and sign-in service; this is not the real service. Revit
 * preview releases are never treated as signed out, so the preview path grants nothing.
 */
namespace zalrator.Revit.Api.Revit
{
    public static class RevitApplicationPreview
    {
        public static bool IsPreviewReleaseNotLoggedIn()
        {
            return false;
        }
    }
}
