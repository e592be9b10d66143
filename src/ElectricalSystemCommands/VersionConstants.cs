/*
 * Holds three version strings as compile-time constants, visible only inside this assembly.
 */
namespace ElectricalSystemCommands
{
    class VersionConstants
    {
        internal const string ReleaseVersion = "6.9.3.0";
        internal const string CompatVersion = "6.2.0";
        internal const string BuildVersion = "3.4.1.0";
    }
}
