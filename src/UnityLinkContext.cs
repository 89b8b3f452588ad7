/*
 * Extends the link context with the driver's command-line settings, a logger and sets of
 * references that could not be resolved. The constructor gives the base a new UnityAnnotations,
 * which the Annotations property casts back. It also builds the unresolved sets with the caller's
 * comparers, so references those comparers treat as equal are stored once. Log filters messages
 * through Silent before passing them to the logger, and Dispose releases every registered
 * assembly.
 */
using System;
using System.Collections.Generic;
using AlreTro.Logging;
using AlreTro.Modification;
using Mono.Cecil;
using Mono.Linker;
using NiceIO;
using Unity.IL2CPP.Common;
using Unity.IL2CPP.Common.Profiles;

namespace AlreTro
{
    /// <summary>
    /// The link context with the driver's settings, unresolved references and logger.
    /// </summary>
    public class UnityLinkContext : LinkContext, IDisposable
    {
        /// <summary>
        /// Feature switches by name. A later SetFeatureValue for the same name overwrites the
        /// earlier value.
        /// </summary>
        readonly Dictionary<string, bool> _featureSettings = new Dictionary<string, bool>();

        public UnityLinkContext(Pipeline pipeline, IEqualityComparer<TypeReference> typeComparer, IEqualityComparer<MethodReference> methodComparer)
            : base(pipeline, new UnityAnnotations())
        {
            // The comparers decide what counts as a duplicate, so two distinct reference objects
            // can share one entry if the comparer treats them as equal.
            UnresolvedTypes = new HashSet<TypeReference>(typeComparer);
            UnresolvedMethods = new HashSet<MethodReference>(methodComparer);
            // Console logging is the default, and the Logger setter lets a caller replace it.
            Logger = new ConsoleLogger(this);
        }

        /// <summary>
        /// The cast holds because the constructor always passes a UnityAnnotations to the base.
        /// </summary>
        public new UnityAnnotations Annotations => (UnityAnnotations)base.Annotations;

        public ILogger Logger { get; set; }

        public Features Features { get; } = new Features();

        public HashSet<TypeReference> UnresolvedTypes { get; }

        public HashSet<MethodReference> UnresolvedMethods { get; }

        /// <summary>
        /// Computed on each read from OutputDirectory, made absolute, with an AlreTro_Diagnostics
        /// folder added. It follows any later change to OutputDirectory.
        /// </summary>
        public NPath DiagnosticsOutputDirectory => OutputDirectory.ToNPath().MakeAbsolute().Combine("AlreTro_Diagnostics");

        public NPath ProfilerOutputPath { get; set; }

        public NPath SnapshotRunOutputDirectory { get; private set; }

        public NPath DependenciesFile { get; set; }

        public NPath[] DescriptorDirectories { get; set; }

        public string[] ExcludedFeatures { get; set; }

        /// <summary>
        /// Nullable, so an unset architecture or platform stays distinct from every enum value.
        /// </summary>
        public Architecture? Architecture { get; set; }

        public RuntimePlatform? Platform { get; set; }

        public Profile DotnetProfile { get; set; }

        public HashSet<EngineStrippingFlags> EngineStrippingFlags { get; set; }

        public bool EnableReport { get; set; }

        public bool UseEditorOptions { get; set; }

        public bool Silent { get; set; }

        public bool EnableDebugger { get; set; }

        public bool KeepLinkTimeAttributes { get; set; }

        public bool StripDescriptors { get; set; }

        public bool StripSubstitutions { get; set; }

        public bool StripLinkAttributes { get; set; }

        public bool IgnoreDescriptors { get; set; }

        public bool IgnoreSubstitutions { get; set; }

        public bool IgnoreLinkAttributes { get; set; }

        public bool GeneratePreservations { get; set; }

        public bool AllowVisibilityChanges { get; set; }

        public bool SkipModificationExceptions { get; set; }

        public bool LinkSymbols { get; set; }

        public bool KeepMembersForDebugger { get; set; }

        public bool KeepTypeForwarderOnlyAssemblies { get; set; }

        public bool AddReflectionAnnotations { get; set; }

        public bool KeepDependencyAttributes { get; set; }

        public bool EnableEngineModuleStripping { get; set; }

        public bool DisableEngineModuleSupport { get; set; }

        public bool KeepOverloadsOfRequiredByNative { get; set; }

        public bool DisableRequiredByNativeForFieldsAndProperties { get; set; }

        public bool IncludeUnityEngine { get; set; }

        public bool DoNotDeleteAssemblies { get; set; }

        public bool EnablePredictableOutput { get; set; }

        public bool TinyStandardGenerationMode { get; set; }

        public bool EnableImprovedReflection { get; set; }

        public bool EnableLegacyStructLayoutMarkingBehavior { get; set; }

        public string RuleSet { get; set; }

        public string DotnetRuntime { get; set; }

        public string UnityRootStrategy { get; set; }

        public string EngineModulesAssetFile { get; set; }

        public string EditorDataFile { get; set; }

        public string PInvokesListFile { get; set; }

        public void SetFeatureValue(string feature, bool enabled) => _featureSettings[feature] = enabled;

        public void SetupSnapshotOutput(string directory)
        {
        }

        /// <summary>
        /// The set ignores an addition the constructor's comparer finds equal to an existing entry.
        /// </summary>
        public void AddUnresolvedType(TypeReference type) => UnresolvedTypes.Add(type);

        public void AddUnresolvedMethod(MethodReference method) => UnresolvedMethods.Add(method);

        public override void Log(MessageCategory category, string text)
        {
            // With Silent set, only errors reach the logger and warnings and info are dropped.
            // With Silent off, every category is passed on.
            if (!Silent || category == MessageCategory.Error)
                Logger.Log(category, text);
        }

        public void Dispose()
        {
            // Disposes every assembly registered in the context, which releases what Cecil holds
            // for reading them. The list itself is not cleared.
            foreach (var assembly in GetAssemblies())
                assembly.Dispose();
        }
    }
}
