// Stand-in for the NiceIO path library.
using System.IO;

namespace NiceIO
{
    /// <summary>
    /// An absolute or relative file-system path.
    /// </summary>
    public class NPath
    {
        private readonly string _path;

        public NPath(string path)
        {
            // The string is kept as given; NiceIO normalizes it into path elements, so here Equals
            // compares raw text and "a/b" differs from "a/b/".
            _path = path;
        }

        public static implicit operator NPath(string path) => path == null ? null : new NPath(path);

        public static implicit operator string(NPath path) => path?._path;

        public string FileName => Path.GetFileName(_path);

        public NPath MakeAbsolute() => new NPath(Path.GetFullPath(_path));

        public NPath Combine(params string[] parts) => new NPath(Path.Combine(_path, Path.Combine(parts)));

        public NPath Copy(NPath destination)
        {
            destination.EnsureParentDirectoryExists();
            File.Copy(_path, destination, true);
            return destination;
        }

        public NPath DeleteIfExists()
        {
            if (File.Exists(_path))
                File.Delete(_path);
            else if (Directory.Exists(_path))
                Directory.Delete(_path, true);
            return this;
        }

        public NPath EnsureParentDirectoryExists()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
            return this;
        }

        public override string ToString() => _path;

        public override bool Equals(object obj) => obj is NPath other && other._path == _path;

        public override int GetHashCode() => _path.GetHashCode();
    }
}
