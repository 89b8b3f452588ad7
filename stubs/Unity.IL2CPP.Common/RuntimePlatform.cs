// Stand-in for the engine's build settings.
namespace Unity.IL2CPP.Common
{
    /// <summary>
    /// A target platform.
    /// </summary>
    public enum RuntimePlatform
    {
        Windows,
        MacOS,
        Linux,
        Android,
        IOS,
        WebGL
    }
}
