// Stand-in for the engine's class-library profiles.
using System;
using System.Linq;

namespace Unity.IL2CPP.Common.Profiles
{
    /// <summary>
    /// A class-library profile chosen by --dotnetprofile: full, aot, or the small profile tiny.
    /// </summary>
    public class Profile
    {
        static readonly string[] Known = { "full", "aot", "tiny" };

        public string Name { get; private set; }

        public bool IsTiny => Name == "tiny";

        public static Profile GetRuntimeProfile(string name, RuntimePlatform? platform)
        {
            name = name.ToLowerInvariant();
            if (!Known.Contains(name))
                throw new ArgumentException("Unknown profile " + name);
            return new Profile { Name = name };
        }
    }
}
