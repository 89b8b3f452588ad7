using System;

namespace AlreTro
{
    /// <summary>
    /// Editor settings passed with --editor-settings-flag.
    /// </summary>
    [Flags]
    public enum EditorSettingsFlags
    {
        None = 0,
        SupportDebug = 1
    }
}
