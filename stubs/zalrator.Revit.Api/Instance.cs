/*
 * Stand-in for the maker's licence and sign-in service; this is not the real service. Initialize
 * starts nothing and only records that it was called.
 */
namespace zalrator.Revit.Aps
{
    public static class Instance
    {
        public static bool IsInitialized { get; private set; }

        public static void Initialize()
        {
            IsInitialized = true;
        }
    }
}
