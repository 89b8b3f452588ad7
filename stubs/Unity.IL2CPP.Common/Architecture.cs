// Stand-in for the engine's build settings.
namespace Unity.IL2CPP.Common
{
    /// <summary>
    /// A target processor architecture.
    /// </summary>
    public enum Architecture
    {
        X86,
        X64,
        ARMv7,
        ARM64
    }
}
