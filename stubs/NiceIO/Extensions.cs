// Stand-in for the NiceIO path library.
using System.Collections.Generic;
using System.Linq;

namespace NiceIO
{
    /// <summary>
    /// Turns strings into paths.
    /// </summary>
    public static class Extensions
    {
        public static NPath ToNPath(this string path) => new NPath(path);

        public static IEnumerable<NPath> ToNPaths(this IEnumerable<string> paths) => paths.Select(p => new NPath(p));
    }
}
