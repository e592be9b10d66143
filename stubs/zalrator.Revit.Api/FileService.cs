/*
 * Stand-in for the maker's licence and sign-in service; this is not the real service. The file
 * service has no members because nothing calls any; FileService is the empty instance the
 * controller hands out.
 */
namespace zalrator.Revit.Api.Services
{
    public interface IFileService
    {
    }

    internal class FileService : IFileService
    {
    }
}
