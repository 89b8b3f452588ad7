// Stand-in for the linker engine.
using System;

namespace Mono.Linker
{
    /// <summary>
    /// The I18N culture sets, each in an I18N.&lt;Set&gt;.dll.
    /// </summary>
    [Flags]
    public enum I18nAssemblies
    {
        None = 0,
        CJK = 1,
        MidEast = 2,
        Other = 4,
        Rare = 8,
        West = 16,
        All = CJK | MidEast | Other | Rare | West
    }
}
