using System.IO;

namespace Architecture
{
    public class PathEx
    {
        /// <summary>
        /// Connects two paths into one path (path2 should be relative to path1, 
        ///though even if path2 is the root path, it works correctly).
        /// </summary>
        public static string Combine(string path1, string path2)
        {
            // When one side is null or empty, the other side is returned unchanged.
            if (string.IsNullOrEmpty(path1) && string.IsNullOrEmpty(path2))
            {
                return "";
            }

            if (string.IsNullOrEmpty(path1))
            {
                return path2;
            }

            if (string.IsNullOrEmpty(path2))
            {
                return path1;
            }

            // A rooted path2 would otherwise replace path1 in Path.Combine. Trimming the leading
            // separators keeps path1. For example, "a" and "/b" become "a/b".
            if (Path.IsPathRooted(path2))
            {
                path2 = path2.TrimStart(Path.DirectorySeparatorChar);
                path2 = path2.TrimStart(Path.AltDirectorySeparatorChar);
            }

            return Path.Combine(path1, path2);
        }
    }
}
