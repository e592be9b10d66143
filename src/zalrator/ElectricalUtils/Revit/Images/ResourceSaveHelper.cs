/*
 * Copies a WPF application resource to a file and returns that file's path. A name lacking the
 * pooled prefix has its leading slashes trimmed and the prefix prepended. The stream comes from
 * Application.GetResourceStream and is written under the given directory, or under the executing
 * assembly's folder when no directory is given.
 */
using Resources;
using System.IO;
using System.Reflection;
using System.Windows;

namespace zalrator.ElectricalUtils.Revit.Images
{
    public static class ResourceSaveHelper
    {
        public static string Save(string resourceName, string directory = null)
        {
            directory = directory ?? Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string resourcePath = null;
            // All exceptions are swallowed, and any failure returns null.
            try
            {
                if (!resourceName.StartsWith(StringPool.GetString37(), System.StringComparison.InvariantCultureIgnoreCase))
                {
                    resourceName = StringPool.GetString37() + resourceName.TrimStart('/');
                }
                var uri = new System.Uri(resourceName);
                var info = Application.GetResourceStream(uri);
                var resourceFileName = Path.GetFileName(uri.ToString());
                resourcePath = Path.Combine(directory, resourceFileName);
                using (var inputStream = info.Stream)
                {
                    // FileMode.Create overwrites any existing file with the same name.
                    using (var outputStream = new FileStream(resourcePath, FileMode.Create, FileAccess.Write))
                    {
                        inputStream.CopyTo(outputStream);
                    }
                }
            }
            catch { resourcePath = null; }

            return resourcePath;
        }
    }
}
