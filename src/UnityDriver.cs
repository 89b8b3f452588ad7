/*
 * Configures and runs the Unity CIL linker from command-line arguments. The constructor turns the
 * arguments into a LinkRequest. When that succeeds, RunDriver builds a fixed step pipeline and a
 * UnityLinkContext. ParseArguments then copies the options onto the context and adds, moves or
 * removes steps, and only after that does the pipeline process the context. Parse failures set
 * _exitCodeFromArgumentParsing to 1, and RunDriver turns any exception that escapes the run into
 * exit code 1.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using NiceIO;
using Unity.Cecil.Awesome.Comparers;
using Mono.Cecil;
using Mono.Linker;
using Mono.Linker.Steps;
using System.Xml.XPath;
using System.Diagnostics;
using System.Reflection;
using System.Linq;
using Unity.Options;
using System.IO;
using Unity.IL2CPP.Common;
using Unity.IL2CPP.Common.Profiles;
using Unity.TinyProfiling;
using AlreTro.Api;
using AlreTro.Logging;
using AlreTro.Modification;
using AlreTro.Steps;
using AlreTro.Steps.Diagnostic;
using AlreTro.Steps.Diagnostic.Reports;
using AlreTro.Steps.Modification;
using AlreTro.Steps.Resolution;
using AlreTro.Steps.Rooting;

namespace AlreTro
{
    /// <summary>
    /// Holds the parsed options and the comparers handed to each context it creates, and drives a
    /// single link run from them.
    /// </summary>
    public class UnityDriver : Driver
    {
        const string LinkerName = "Unity CIL Linker";

        /// <summary>
        /// Passed unchanged into the UnityLinkContext built by GetDefaultContext.
        /// </summary>
        private readonly IEqualityComparer<TypeReference> _typeComparer;
        private readonly IEqualityComparer<MethodReference> _methodComparer;

        /// <summary>
        /// Kept for printing the command line and for the report and test-bundle steps that receive
        /// it. Only the single-argument constructor assigns it.
        /// </summary>
        private readonly string[] _originalArguments;
        private readonly LinkRequest _linkerOptions;
        /// <summary>
        /// Starts as the code produced by option setup. UnityRun overwrites it with 1 when
        /// ParseArguments fails, and RunDriver returns it as the process result.
        /// </summary>
        private int _exitCodeFromArgumentParsing;

        /// <summary>
        /// Chains to the full constructor with the default comparers and then records the raw
        /// arguments, which the other constructor leaves unset.
        /// </summary>
        public UnityDriver(string[] args) : this(args, TypeReferenceEqualityComparer.Instance, new MethodReferenceComparer())
        {
            _originalArguments = args;
        }

        /// <summary>
        /// Cleared when option setup reports failure. RunDriver then returns the setup exit code
        /// without starting any step.
        /// </summary>
        bool _shouldRun = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="UnityDriver"/> class.
        /// </summary>
        /// <param name="args">Arguments.</param>
        public UnityDriver(string[] args, IEqualityComparer<TypeReference> typeComparer, IEqualityComparer<MethodReference> methodComparer) : base(null)
        {
            LinkRequest linkerOptions;
            // A false result means the arguments could not be turned into a runnable request. The
            // exit code it supplies is kept for RunDriver to return.
            if (!LinkerOptions.InitAndSetup(args, out linkerOptions, out _exitCodeFromArgumentParsing))
            {
                _shouldRun = false;
            }

            // Assigned even when setup failed; in that case _shouldRun keeps RunDriver from ever
            // reading it.
            _linkerOptions = linkerOptions;
            _typeComparer = typeComparer;
            _methodComparer = methodComparer;
        }

        /// <summary>
        /// Entry point that turns the run into an exit code. It returns the setup code when setup
        /// failed, 1 for any exception, and otherwise the current value of
        /// _exitCodeFromArgumentParsing, which a failed ParseArguments sets to 1.
        /// </summary>
        public int RunDriver()
        {
            if (!_shouldRun)
                return _exitCodeFromArgumentParsing;

            try
            {
                // Exceptions from option values land here too, for example an unknown action name
                // in Enum.Parse or the NotImplementedException for the Parameter option. Each
                // prints as a fatal error and returns 1.
                RunDriverWithoutErrorHandling();
            }
            catch (Exception exception)
            {
                Console.WriteLine("Fatal error in Unity CIL Linker");
                Console.WriteLine(exception);
                return 1;
            }

            return _exitCodeFromArgumentParsing;
        }

        /// <summary>
        /// Lets exceptions propagate to the caller. A custom logger passed here replaces the
        /// default one, and SetupLogger is then skipped.
        /// </summary>
        public void RunDriverWithoutErrorHandling(ILogger customLogger = null)
        {
            try
            {
                if (_linkerOptions.EnablePause)
                {
                    Pauser.Pause(_linkerOptions.Out);
                }

                UnityRun(customLogger);
            }
            finally
            {
                // Sits in a finally block, so the exit pause happens whether the run succeeded or
                // threw.
                if (_linkerOptions.EnableExitPause)
                {
                    Pauser.Pause(_linkerOptions.Out);
                }
            }
        }

        private void UnityRun(ILogger customLogger = null)
        {
            if (_linkerOptions.PrintCommandLine)
            {
                // Echoes the executable path followed by the original arguments joined by spaces.
                ConsoleOutput.Info.WriteLine(Process.GetCurrentProcess().MainModule.FileName + " " + string.Join(" ", _originalArguments));
            }

            // The pipeline starts as the fixed standard list. ParseArguments reshapes it before
            // processing, so these two calls must precede parsing.
            var pipeline = GetStandardPipeline(_linkerOptions);
            using (var context = (UnityLinkContext)GetDefaultContext(pipeline))
            {
                try
                {
                    if (customLogger != null)
                    {
                        // Set before parsing so that ParseArguments, told a custom logger is in
                        // use, does not overwrite it.
                        context.Logger = customLogger;
                    }

                    // Placeholder only; ParseArguments always assigns the out value, defaulting to
                    // All.
                    Mono.Linker.I18nAssemblies assemblies = Mono.Linker.I18nAssemblies.All;
                    // Collected during parsing but added only after parsing succeeds, so a failed
                    // parse adds no custom steps.
                    ArrayList custom_steps = new ArrayList();

                    // A false result, from a bad warn version or suppression kind, ends the run
                    // before any step runs, with exit code 1.
                    if (!ParseArguments(pipeline, context, custom_steps, customLogger != null, out assemblies))
                    {
                        _exitCodeFromArgumentParsing = 1;
                        return;
                    }

                    // ProfilerOutputPath is set by ParseArguments only when a profiler report or
                    // the full report is requested.
                    if (context.ProfilerOutputPath != null)
                        TinyProfiler.Start(context.ProfilerOutputPath);

                    using (TinyProfiler.Section("AlreTro.exe"))
                    {
                        foreach (string custom_step in custom_steps)
                        {
                            AddCustomStep(pipeline, custom_step);
                        }

                        // Adds the loader for the chosen I18n assemblies as a root-marking step
                        // after reference loading, using the set ParseArguments produced.
                        pipeline.AddRootMarkingStepAfterLoadReferences(new LoadI18nAssemblies (assemblies));
                        try
                        {
                            pipeline.Process(context);
                        }
                        finally
                        {
                            // In a finally block so that cached warnings are written and the
                            // tracer is finished, which closes recorders such as the dependency
                            // XML recorder, even when a step throws.
                            context.FlushCachedWarnings();
                            context.Tracer.Finish();
                        }
                    }
                }
                finally
                {
                    // Copies the profile into the snapshot's AlreTro_Diagnostics folder only when
                    // both a snapshot directory and a profiler path exist. This runs even after a
                    // failure.
                    if (context.SnapshotRunOutputDirectory != null && context.ProfilerOutputPath != null)
                        context.ProfilerOutputPath.Copy(context.SnapshotRunOutputDirectory.Combine("AlreTro_Diagnostics", context.ProfilerOutputPath.FileName));
                }
            }
        }

        /// <summary>
        /// Applies every option to the context and the pipeline in a fixed order. Some later steps
        /// read values set earlier, such as Platform for the runtime profile and the platform step,
        /// and EnableReport for the logger choice. It returns false only for an invalid warn
        /// version or an invalid suppression output kind. Missing resolver options and the Version
        /// flag end the process directly.
        /// </summary>
        bool ParseArguments(UnityPipeline p, UnityLinkContext context, ArrayList custom_steps, bool usingCustomLogger, out Mono.Linker.I18nAssemblies assemblies)
        {
            assemblies = Mono.Linker.I18nAssemblies.All;
            var linkerOptionsUsedAssemblyResolvers = false;
            // Prints the version and exits the process with code 1 before any other option is
            // applied.
            if (_linkerOptions.Version)
                Version();

            // Fills the feature set that later decides whether a modification pipeline is built.
            context.Features.PopulateFromOptions(_linkerOptions);

            if (_linkerOptions.SearchDirectory != null)
            {
                foreach (var directory in _linkerOptions.SearchDirectory.ToNPaths())
                {
                    context.Resolver.AddSearchDirectory(directory.MakeAbsolute().ToString());
                }
            }

            if (_linkerOptions.DescriptorDirectory != null)
            {
                // Stored as absolute paths, so later relative-path resolution does not depend on
                // the working directory.
                context.DescriptorDirectories = _linkerOptions.DescriptorDirectory.ToNPaths().Select(path => path.MakeAbsolute()).ToArray();
            }

            if (_linkerOptions.Out != null)
                context.OutputDirectory = _linkerOptions.Out.ToNPath().MakeAbsolute().ToString();

            // Clears diagnostics left by an earlier run, since this run's report, profile and
            // default dependency file may be written there.
            context.DiagnosticsOutputDirectory.DeleteIfExists();

            // Parsed ignoring case, so "link" gives AssemblyAction.Link. An unknown name throws.
            // These two assignments always replace the defaults set in GetDefaultContext.
            context.CoreAction = (AssemblyAction)Enum.Parse(typeof(AssemblyAction), _linkerOptions.CoreAction, true);
            context.UserAction = (AssemblyAction)Enum.Parse(typeof(AssemblyAction), _linkerOptions.UserAction, true);
            if (_linkerOptions.AdditionalAction != null)
            {
                // The list is read as pairs of action and assembly name. For example, ["link",
                // "Foo"] sets Actions["Foo"] to Link.
                for (int i = 0; i < _linkerOptions.AdditionalAction.Length; i += 2)
                {
                    var action = (AssemblyAction)Enum.Parse(typeof(AssemblyAction), _linkerOptions.AdditionalAction[i], true);
                    context.Actions[_linkerOptions.AdditionalAction[i + 1]] = action;
                }
            }

            if (_linkerOptions.CustomStep != null)
            {
                foreach (string custom_step in _linkerOptions.CustomStep)
                {
                    custom_steps.Add(custom_step);
                }
            }

            if (_linkerOptions.IncludeLinkXml != null)
            {
                // Duplicate paths are dropped, so each XML file adds only one root step.
                foreach (var v in _linkerOptions.IncludeLinkXml.ToNPaths().Distinct())
                    p.AddRootMarkingStepBeforeLoadReferences(new UnityResolveFromXmlStep(v));
                // Counts as a root source for the check near the end, which aborts the run when no
                // option supplied roots.
                linkerOptionsUsedAssemblyResolvers = true;
            }

            if (_linkerOptions.IncludeSubstitution != null)
            {
                foreach (var v in _linkerOptions.IncludeSubstitution.ToNPaths().Distinct())
                {
                    p.AddStepBeforeMarking(new BodySubstituterStep(new XPathDocument(v), v));
                }
            }

            if (_linkerOptions.IncludeLinkAttributes != null)
            {
                foreach (var v in _linkerOptions.IncludeLinkAttributes.ToNPaths().Distinct())
                {
                    // Each link-attributes file gets its own step placed after the blacklist step.
                    p.AddStepAfter(typeof(BlacklistStep), new LinkAttributesStep(new XPathDocument(v), v));
                }
            }

            if (_linkerOptions.IncludeAssembly != null)
            {
                foreach (string v in _linkerOptions.IncludeAssembly)
                {
                    // Roots from assemblies named here use visibility Any. The public variant
                    // below uses PublicAndFamily.
                    p.AddRootMarkingStepBeforeLoadReferences(new ResolveFromAssemblyStep(v, ResolveFromAssemblyStep.RootVisibility.Any));
                }

                linkerOptionsUsedAssemblyResolvers = true;
            }

            if (_linkerOptions.IncludePublicAssembly != null)
            {
                foreach (string v in _linkerOptions.IncludePublicAssembly)
                {
                    p.AddRootMarkingStepBeforeLoadReferences(new ResolveFromAssemblyStep(v, ResolveFromAssemblyStep.RootVisibility.PublicAndFamily));
                }
                linkerOptionsUsedAssemblyResolvers = true;
            }

            if (_linkerOptions.IncludeXApi != null)
            {
                foreach (string v in _linkerOptions.IncludeXApi)
                {
                    p.AddResolutionStep(new ResolveFromXApiStep(new XPathDocument(v)));
                }
                linkerOptionsUsedAssemblyResolvers = true;
            }
            // Unity root assemblies add no step here, but they still satisfy the resolver check.
            // Their paths go to the roots step added just below.
            if (_linkerOptions.IncludeUnityRootAssembly != null)
            {
                linkerOptionsUsedAssemblyResolvers = true;
            }
            if (_linkerOptions.IncludeDirectory != null)
            {
                foreach (string dir in _linkerOptions.IncludeDirectory.Distinct<string>())
                {
                    p.AddResolutionStep(new ResolveAssemblyDirectoryStep(dir));
                }
            }

            // Added on every run. It receives the Unity root assembly paths when given, and null
            // otherwise.
            p.AddResolutionStep(new SetupAndRegisterUnityRootsSteps(_linkerOptions.IncludeUnityRootAssembly != null
                ? _linkerOptions.IncludeUnityRootAssembly.ToNPaths().ToArray()
                : null));

            if (!string.IsNullOrEmpty(_linkerOptions.I18n))
            {
                assemblies = ParseI18n(_linkerOptions.I18n);
            }

            // With the default All, or any parsed value other than None, calendar preservation is
            // placed right after dynamic dependency lookup.
            if (assemblies != I18nAssemblies.None)
            {
                p.AddStepAfter(typeof(DynamicDependencyLookupStep), new PreserveCalendarsStep(assemblies));
            }

            if (_linkerOptions.Parameter != null)
            {
                throw new NotImplementedException("Support for " + OptionsFormatter.NameFor<LinkerOptions>("Parameter") + " is not implemented yet");
            }

            // Warnings-as-errors settings apply in order. The general switch clears any per-code
            // entries, disable-all then turns the general switch off and clears again, and only
            // then are the per-code lists applied. For example, Warnaserror with enable list
            // ["IL2026"] and disable list ["IL2026"] ends with code 2026 set to true, because the
            // enable list is applied last.
            if (_linkerOptions.Warnaserror)
            {
                context.GeneralWarnAsError = true;
                context.WarnAsError.Clear();
            }

            if (_linkerOptions.WarnaserrorDisableAll)
            {
                context.GeneralWarnAsError = false;
                context.WarnAsError.Clear();
            }

            if (_linkerOptions.WarnaserrorDisableList != null)
            {
                foreach (int code in ProcessWarningCodes(_linkerOptions.WarnaserrorDisableList))
                    context.WarnAsError[code] = false;
            }

            if (_linkerOptions.WarnaserrorEnableList != null)
            {
                foreach (int code in ProcessWarningCodes(_linkerOptions.WarnaserrorEnableList))
                    context.WarnAsError[code] = true;
            }

            if (!string.IsNullOrEmpty(_linkerOptions.Warn))
            {
                WarnVersion warnVersion;
                // An invalid value has already been logged as error 1016, and the false result
                // ends the run with exit code 1.
                if (!GetWarnVersion(context, _linkerOptions.Warn, out warnVersion))
                {
                    return false;
                }

                context.WarnVersion = warnVersion;
            }

            if (_linkerOptions.EnableFeatureSetting != null)
            {
                foreach (var feature in _linkerOptions.EnableFeatureSetting)
                {
                    context.SetFeatureValue(feature, true);
                }
            }

            // Applied after the enable list, so a feature named in both lists receives the false
            // call last.
            if (_linkerOptions.DisableFeatureSetting != null)
            {
                foreach (var feature in _linkerOptions.DisableFeatureSetting)
                {
                    context.SetFeatureValue(feature, false);
                }
            }

            context.EnableReport = _linkerOptions.EnableReport;
            context.GeneratePreservations = _linkerOptions.GeneratePreservations;
            context.Silent = _linkerOptions.Silent;
            context.UseEditorOptions = _linkerOptions.UseEditorOptions;
            context.RuleSet = _linkerOptions.RuleSet;
            context.AllowVisibilityChanges = _linkerOptions.AllowVisibilityChanges;
            context.SkipModificationExceptions = _linkerOptions.SkipModificationExceptions;
            context.LinkSymbols = _linkerOptions.LinkSymbols;
            context.DeterministicOutput = _linkerOptions.DeterministicMvid;
            context.KeepMembersForDebugger = _linkerOptions.KeepDebugMembers;
            context.KeepTypeForwarderOnlyAssemblies = _linkerOptions.KeepFacades;
            context.AddReflectionAnnotations = _linkerOptions.ExplicitReflection;
            context.KeepDependencyAttributes = _linkerOptions.KeepDepAttributes;
            // The option names disabling, so the three strip flags are negated.
            context.StripDescriptors = !(_linkerOptions.DisableStripDescriptors);
            context.StripSubstitutions = !(_linkerOptions.DisableStripSubstitutions);
            context.StripLinkAttributes = !(_linkerOptions.DisableStripLinkAttributes);
            context.IgnoreDescriptors = _linkerOptions.IgnoreDescriptors;
            context.IgnoreSubstitutions = _linkerOptions.IgnoreSubstitutions;
            context.IgnoreLinkAttributes = _linkerOptions.IgnoreLinkAttributes;

            // The fixed pipeline always contains these optional steps, and each is removed here
            // unless its option is on.
            if (!_linkerOptions.NewMvid)
            {
                p.RemoveStep(typeof(RegenerateGuidStep));
            }

            if (!_linkerOptions.EnableSnapshot)
            {
                p.RemoveStep(typeof(CaptureInputSnapshot));
                p.RemoveStep(typeof(CaptureOutputSnapshot));
            }
            else
            {
                context.SetupSnapshotOutput(_linkerOptions.SnapshotOut);
            }

            if (!_linkerOptions.BuildTestBundle)
            {
                p.RemoveStep(typeof(BuildTestBundle));
            }

            if (!_linkerOptions.EnableIldump)
            {
                p.RemoveStep(typeof(ProcessSnapshots));
            }

            // Debugger support adds an extra root-marking step before references are loaded.
            if (_linkerOptions.EditorSettingsFlag.HasFlag(EditorSettingsFlags.SupportDebug))
            {
                p.AddRootMarkingStepBeforeLoadReferences(new ResolveForDebuggerStep());
            }

            // Usage prints the message and help and exits the process with code 1. The run
            // therefore never continues without a root source.
            if (!linkerOptionsUsedAssemblyResolvers)
                Usage("No resolver was created (use " +
                    OptionsFormatter.NameFor<LinkerOptions>("IncludeLinkXml") + ", " +
                    OptionsFormatter.NameFor<LinkerOptions>("IncludeAssembly") + " or " +
                    OptionsFormatter.NameFor<LinkerOptions>("IncludeXApi") + ")");

            var dependenciesFileBaseName = _linkerOptions.DependenciesFile; // Can be null -> use default base name
            NPath dependenciesFullFilePath = null;
            // With DumpDependencies on and EnableReport off, the file goes to the output directory as
            // "linker-dependencies.xml.gz". Otherwise it goes to the diagnostics directory as
            // "linkreport.xml.gz". A rooted DependenciesFile is used as given, and a relative one
            // is placed under the chosen directory.
            var dependenciesOutputDirectory = _linkerOptions.DumpDependencies && !_linkerOptions.EnableReport ? context.OutputDirectory.ToNPath() : context.DiagnosticsOutputDirectory;
            var defaultDependenciesFileName = _linkerOptions.DumpDependencies && !_linkerOptions.EnableReport ? "linker-dependencies.xml.gz" : "linkreport.xml.gz";

            // For example, with DumpDependencies on, EnableReport off and DependenciesFile
            // "deps.xml.gz", the path becomes the output directory plus deps.xml.gz.
            if (dependenciesFileBaseName == null)
                dependenciesFullFilePath = dependenciesOutputDirectory.Combine(defaultDependenciesFileName);
            else if (Path.IsPathRooted(dependenciesFileBaseName))
                dependenciesFullFilePath = dependenciesFileBaseName.ToNPath();
            else
                dependenciesFullFilePath = dependenciesOutputDirectory.Combine(dependenciesFileBaseName);

            // The path is always computed, but the file is written only when dependency dumping or
            // the report is on. Any stale file is deleted first so the recorder starts fresh.
            if (_linkerOptions.DumpDependencies || _linkerOptions.EnableReport)
            {
                if (dependenciesFullFilePath == null)
                    throw new ArgumentNullException(nameof(dependenciesFullFilePath));

                dependenciesFullFilePath.EnsureParentDirectoryExists();
                dependenciesFullFilePath.DeleteIfExists();
                context.DependenciesFile = dependenciesFullFilePath;
                context.Tracer.AddRecorder(new XmlDependencyRecorder(context, dependenciesFullFilePath));
            }

            // An explicit profiler output file overrides the default profile.json in the
            // diagnostics directory.
            if (_linkerOptions.ProfilerReport || _linkerOptions.EnableReport)
                context.ProfilerOutputPath = _linkerOptions.ProfilerOutputFile ?? context.DiagnosticsOutputDirectory.Combine("profile.json");

            context.DotnetRuntime = _linkerOptions.Dotnetruntime;
            // Left null when not given, and the modification steps built later check these values
            // before adding platform or architecture fixes.
            context.Architecture = _linkerOptions.Architecture == null ? null : OptionsHelpers.ParseArchitecture(_linkerOptions.Architecture);
            context.Platform = _linkerOptions.Platform == null ? null : OptionsHelpers.ParseRuntimePlatform(_linkerOptions.Platform);
            context.EnableEngineModuleStripping = _linkerOptions.EnableEngineModuleStripping;
            context.DisableEngineModuleSupport = _linkerOptions.DisableEngineModuleSupport;
            context.KeepOverloadsOfRequiredByNative = _linkerOptions.KeepOverloadsOfRequiredByNative;
            context.DisableRequiredByNativeForFieldsAndProperties = _linkerOptions.DisableRequiredByNativeForFieldsAndProperties;
            context.IncludeUnityEngine = _linkerOptions.IncludeUnityEngine;
            context.NoSweepMode = _linkerOptions.NoSweep;
            context.KeepLinkTimeAttributes = _linkerOptions.KeepLinkTimeAttributes;
            context.UnityRootStrategy = _linkerOptions.UnityRootStrategy;
            // Always a set, possibly empty, so the context never holds null here.
            context.EngineStrippingFlags = _linkerOptions.EngineStrippingFlag == null ? new HashSet<EngineStrippingFlags>() : new HashSet<EngineStrippingFlags>(_linkerOptions.EngineStrippingFlag);
            context.EngineModulesAssetFile = _linkerOptions.EngineModulesAssetFile;
            context.EditorDataFile = _linkerOptions.EditorDataFile;
            context.DoNotDeleteAssemblies = _linkerOptions.DoNotDeleteAssemblies;
            context.PInvokesListFile = _linkerOptions.OutputPinvokes;

            // Each value names an optimization and an optional assembly, separated by a colon.
            // Disables are applied before enables.
            foreach (string v in _linkerOptions.DisableOptimization)
            {
                CodeOptimizations opt;
                string assemblyName;
                ParseOptimizationValue(v, out opt, out assemblyName);
                context.Optimizations.Disable(opt, assemblyName);
            }

            foreach (string v in _linkerOptions.EnableOptimization)
            {
                CodeOptimizations opt;
                string assemblyName;
                ParseOptimizationValue(v, out opt, out assemblyName);
                context.Optimizations.Enable(opt, assemblyName);
            }

            context.EnablePredictableOutput = _linkerOptions.EnablePredictableOutput;
            context.TinyStandardGenerationMode = _linkerOptions.TinyStandardGenMode;
            context.EnableImprovedReflection = _linkerOptions.EnableImprovedReflection;
            context.EnableLegacyStructLayoutMarkingBehavior = _linkerOptions.EnableLegacyStructLayoutMarkingBehavior;

            if (!string.IsNullOrEmpty(_linkerOptions.GenerateWarningsSuppressions))
            {
                Mono.Linker.WarningSuppressionWriter.FileOutputKind fileOutputKind;
                if (!GetWarningSuppressionWriterFileOutputKind(_linkerOptions.GenerateWarningsSuppressions, out fileOutputKind))
                {
                    // Logged as error 1017, and the false result ends the run with exit code 1.
                    context.LogError("Invalid value '" + _linkerOptions.GenerateWarningsSuppressions + "' for '--generate-warning-suppressions' option", 1017);
                    return false;
                }

                context.OutputWarningSuppressions = true;
                context.SetWarningSuppressionWriter(fileOutputKind);
            }

            if (_linkerOptions.ReducedTracing)
            {
                context.EnableReducedTracing = true;
            }

            if (_linkerOptions.UsedAttrsOnly)
            {
                context.KeepUsedAttributeTypesOnly = true;
            }

            if (_linkerOptions.StripSecurity)
            {
                p.AddStepBeforeMarking(new RemoveSecurityStep());
            }

            // These files are not de-duplicated, unlike the IncludeSubstitution paths.
            if (_linkerOptions.Substitutions != null && _linkerOptions.Substitutions.Count > 0)
            {
                foreach (var v in _linkerOptions.Substitutions)
                {
                    p.AddStepBeforeMarking(new BodySubstituterStep(new XPathDocument(v), v));
                }
            }

            context.Resolver.IgnoreUnresolved = _linkerOptions.SkipUnresolved;

            // Platform is assigned earlier in this method, so the runtime profile lookup sees it.
            context.DotnetProfile = _linkerOptions.Dotnetprofile == null ? null : Profile.GetRuntimeProfile(_linkerOptions.Dotnetprofile, context.Platform);

            if (_linkerOptions.NoDefaultSearchDirs)
            {
                // Drops the "." and "bin" entries from the resolver's search directories.
                context.Resolver.RemoveSearchDirectory(".");
                context.Resolver.RemoveSearchDirectory("bin");
            }

            // Runs after EnableReport and UseEditorOptions are set, because SetupLogger picks the
            // logger from them.
            if (!usingCustomLogger)
            {
                SetupLogger(context);
            }

            if (_linkerOptions.Verbose)
            {
                context.LogMessages = true;
            }

            if (_linkerOptions.DisablePreserveFeature != null)
            {
                context.ExcludedFeatures = _linkerOptions.DisablePreserveFeature.ToArray();

                // Feature removal is skipped in no-sweep mode. The "com" and "etw" names are
                // matched with exact, case-sensitive comparison.
                if (!_linkerOptions.NoSweep)
                    p.AddStepBeforeMarking(new RemoveFeaturesStep { FeatureCOM = context.ExcludedFeatures.Contains("com"), FeatureETW = context.ExcludedFeatures.Contains("etw") });
            }

            // Built only when option-driven features are enabled. Platform and Architecture are
            // already set, which the platform and architecture fixing steps depend on.
            if (context.Features.AnyEnabled)
            {
                var modificationPipeline = CreateModificationPipeline(context);
                p.AddStepBeforeMarking(new ModificationStep(modificationPipeline));
            }

            // These two steps are added on every run, whatever the options.
            p.AddStepBeforeMarking(new Mono.Linker.Steps.RemoveUnreachableBlocksStep());
            p.AddStepBeforeOutput(new SealerStep());
            context.EnableDebugger = _linkerOptions.EnableDebugger;

            return true;
        }

        /// <summary>
        /// Picks one logger by priority: the report logger first, then an error-filtered logger for
        /// editor use, then the console. It also turns on message logging.
        /// </summary>
        private static void SetupLogger(UnityLinkContext context)
        {
            if (context.EnableReport)
            {
                context.Logger = new DiagnosticLogger(context);
            }
            else if (context.UseEditorOptions)
            {
                context.Logger = new FilteredLogger(context, MessageCategory.Error);
            }
            else
            {
                context.Logger = new ConsoleLogger(context);
            }

            context.LogMessages = true;
        }

        /// <summary>
        /// Splits on ':' into the optimization name and an optional assembly name.
        /// "ipconstprop:Foo" gives IPConstantPropagation for assembly "Foo". A value without a
        /// colon gives a null assembly name, and any text after a second colon is ignored. Empty
        /// input throws ArgumentNullException.
        /// </summary>
        private static void ParseOptimizationValue(string value, out CodeOptimizations optimization, out string assemblyName)
        {
            if (string.IsNullOrEmpty(value))
                throw new ArgumentNullException(nameof(value));

            var chunks = value.Split(':');

            if (chunks[0].ToLower() == "ipconstprop")
            {
                optimization = CodeOptimizations.IPConstantPropagation;
            }
            else
            {
                // Other names are parsed ignoring case, and an unknown name throws.
                optimization = (CodeOptimizations)Enum.Parse(typeof(CodeOptimizations), chunks[0], true);
            }

            if (chunks.Length == 1)
            {
                assemblyName = null;
                return;
            }

            assemblyName = chunks[1];
        }

        /// <summary>
        /// Adds modification steps in a fixed order, one for each feature enabled for any assembly.
        /// Platform and architecture fixing also require those context values to be set. The result
        /// is wrapped in a single ModificationStep before marking.
        /// </summary>
        ModificationPipeline CreateModificationPipeline(UnityLinkContext context)
        {
            var modify = new ModificationPipeline();

            if (context.Features.IsEnabledForAny(Feature.RemoveIl2CppForceOffPlatform) &&
                context.Platform != null)
            {
                modify.AppendStep(new PlatformFixingStep());
            }

            if (context.Features.IsEnabledForAny(Feature.RemoveIl2CppForceOffArchitecture)
                && context.Architecture != null)
            {
                modify.AppendStep(new ArchitectureFixingStep());
            }

            if (context.Features.IsEnabledForAny(Feature.RemoveEmptyNonReturningCalls))
            {
                modify.AppendStep(new RemoveNonReturningEmptyCallsStep());
            }

            if (context.Features.IsEnabledForAny(Feature.InlineDeterminableCalls))
            {
                modify.AppendStep(new InlineDeterminableCallsStep());
            }

            if (context.Features.IsEnabledForAny(Feature.InlineGetters))
            {
                modify.AppendStep(new InlineGettersStep());
            }

            if (context.Features.IsEnabledForAny(Feature.InlineSetters))
            {
                modify.AppendStep(new InlineSettersStep());
            }

            if (context.Features.IsEnabledForAny(Feature.ConstantCompareReduction))
            {
                modify.AppendStep(new ConstantCompareReductionStep());
            }

            if (context.Features.IsEnabledForAny(Feature.UnreachableBranchRemoval))
            {
                modify.AppendStep(new UnreachableBranchRemovalStep());
            }

            if (context.Features.IsEnabledForAny(Feature.UnusedStores))
            {
                modify.AppendStep(new CleanupStrandedUnusedStoresStep());
            }

            if (context.Features.IsEnabledForAny(Feature.EmptyBlocks))
            {
                modify.AppendStep(new CleanupEmptyBranchesStep());
            }

            if (context.Features.IsEnabledForAny(Feature.UnusedLocals))
            {
                modify.AppendStep(new CleanupUnusedLocalsStep());
            }

            if (context.Features.IsEnabledForAny(Feature.EmptyScope))
            {
                modify.AppendStep(new EmptyScopeRemovalStep());
            }

            return modify;
        }

        /// <summary>
        /// Builds the full step list in execution order. ParseArguments later removes the optional
        /// steps (GUID regeneration, snapshots, test bundle, snapshot processing) and inserts
        /// others relative to the loading, marking and output stages.
        /// </summary>
        UnityPipeline GetStandardPipeline(LinkRequest linkerOptions)
        {
            var p = new UnityPipeline();
            p.AppendStep(new SetupAndRegisterUnityEngineSteps());
            p.AppendStep(new UnityLoadReferencesStep());
            p.AppendStep(new SetupAndRegisterUnityRootsSteps2());
            p.AppendStep(new ResolveFromDescriptorsStep());
            p.AppendStep(new UnityBlacklistStep());
            p.AppendStep(new DynamicDependencyLookupStep());
            p.AppendStep(new EarlyReportGenerationStep(_originalArguments));
            p.AppendStep(new CaptureInputSnapshot(linkerOptions));
            p.AppendStep(new BuildTestBundle(linkerOptions, _originalArguments));
            p.AppendStep(new ResolveTestsStep());
            p.AppendStep(new ResolveFromPreserveAttribute());
            p.AppendStep(new UnityTypeMapStep());
            p.AppendStep(new BeforeMarkReportGenerationStep());
            p.AppendStep(new UnityMarkStep());
            p.AppendStep(new ValidateVirtualMethodAnnotationsStep());
            p.AppendStep(new ProcessWarningsStep());
            p.AppendStep(new UnitySweepStep());
            p.AppendStep(new UnityCodeRewriterStep());
            p.AppendStep(new CleanStep());
            p.AppendStep(new StubifyStep());
            p.AppendStep(new AddUnresolvedStubsStep());
            p.AppendStep(new RegenerateGuidStep());
            p.AppendStep(new UnityOutputStep());
            p.AppendStep(new LinkerToEditorDataGenerationStep());
            p.AppendStep(new ReportGenerationStep());
            p.AppendStep(new CaptureOutputSnapshot());
            p.AppendStep(new ProcessSnapshots());

            return p;
         }

        /// <summary>
        /// Defaults that ParseArguments overrides: both actions are always re-parsed, and the
        /// output directory is replaced when Out is given.
        /// </summary>
        protected override LinkContext GetDefaultContext(Pipeline pipeline)
        {
            return new UnityLinkContext(pipeline, _typeComparer, _methodComparer)
            {
                CoreAction = AssemblyAction.Skip,
                UserAction = AssemblyAction.Link,
                OutputDirectory = "output"
            };
        }

        /// <summary>
        /// Prints the linker name, the error when one is given and the option help, then exits the
        /// process with code 1.
        /// </summary>
        static void Usage(string msg)
        {
            Console.WriteLine(LinkerName);
            if (msg != null)
            {
                Console.WriteLine("Error: " + msg);
            }
            OptionsParser.DisplayHelp(typeof(LinkerOptions).Assembly);

            Environment.Exit(1);
        }

        static void Version()
        {
            Console.WriteLine("{0} Version {1}", LinkerName, Assembly.GetExecutingAssembly().GetName().Version);
            Environment.Exit(1);
        }

        /// <summary>
        /// Keeps only values of the form "IL" followed by a number that fits in a ushort. "IL2026"
        /// yields 2026. "CS0168", a bare "IL", and "IL70000", which overflows, are skipped without
        /// error.
        /// </summary>
        static IEnumerable<int> ProcessWarningCodes(List<string> values)
        {
            foreach (string s in values)
            {
                ushort code;
                if (s.StartsWith("IL", StringComparison.Ordinal) && ushort.TryParse(s.Substring(2), out code))
                {
                    yield return code;
                }
            }
        }

        /// <summary>
        /// Accepts only integer text whose value lies between WarnVersion.Lowest and
        /// WarnVersion.Latest. Anything else, such as "abc", logs error 1016, sets the version to
        /// Lowest and returns false.
        /// </summary>
        static bool GetWarnVersion(UnityLinkContext context, string text, out WarnVersion version)
        {
            int parsed;
            if (int.TryParse(text, out parsed))
            {
                version = (WarnVersion)parsed;
                if (version >= WarnVersion.Lowest && version <= WarnVersion.Latest)
                {
                    return true;
                }
            }
            context.LogError("Invalid warning version '" + text + "'", 1016);
            version = WarnVersion.Lowest;
            return false;
        }
    }
}
