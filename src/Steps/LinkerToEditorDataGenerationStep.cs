using Mono.Linker.Steps;

namespace AlreTro.Steps
{
    /// <summary>
    /// Writes what the editor needs from the run to --editor-data-file.
    /// </summary>
    public class LinkerToEditorDataGenerationStep : BaseStep
    {
    }
}
