/*
 * Extends the engine's mark step with an ordered list of marking extensions. Each yes/no hook asks
 * the extensions in list order and takes the answer of the first one that claims to decide,
 * falling back to the base mark step when none does. Each processing and unresolved-reference hook
 * is passed to every extension in turn. Every method whose body is not parsed, whoever made that
 * choice, is recorded in the annotations' StubbedTokens set.
 */
using System;
using System.Collections.Generic;
using AlreTro.Steps.Marking;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Linker.Steps;

namespace AlreTro.Steps
{
    /// <summary>
    /// The engine's mark step asking the program's marking extensions at each hook.
    /// </summary>
    public class UnityMarkStep : MarkStep, IMarkStepCallbacks
    {
        /// <summary>
        /// Order matters, because Decide stops at the first extension that decides, so earlier
        /// entries override later ones.
        /// </summary>
        readonly List<BaseMarkStepExtension> _extensions = new List<BaseMarkStepExtension>();

        /// <summary>
        /// Hides the base Context, and the cast throws unless the link runs with a
        /// UnityLinkContext.
        /// </summary>
        public new UnityLinkContext Context => (UnityLinkContext)base.Context;

        protected override void Initialize()
        {
            // These four are added on every run and in this order, ahead of the optional profile
            // extensions, so those can only decide hooks that the first four leave open.
            _extensions.Add(new StrippingControlsMarking(this));
            _extensions.Add(new StubbingMarking(this));
            _extensions.Add(new UnresolvedStubMarking(this));
            _extensions.Add(new UnityMarking(this));
            // DotnetProfile may be null, and then the tiny-profile extension is not added.
            if (Context.DotnetProfile?.IsTiny == true)
                _extensions.Add(new TinyProfileMarking(this));
            if (Context.TinyStandardGenerationMode)
                _extensions.Add(new TinyStandardMarking(this));
            // Initialize runs only after the list is complete, in the same order.
            _extensions.ForEach(e => e.Initialize());
        }

        /// <summary>
        /// If no extension sets Decided, this returns null and the caller uses the base result. If
        /// the second of four extensions returns (true, false), the result is false and the last
        /// two are never asked.
        /// </summary>
        bool? Decide(Func<BaseMarkStepExtension, (bool Decided, bool Value)> ask)
        {
            foreach (var extension in _extensions)
            {
                var answer = ask(extension);
                if (answer.Decided)
                    return answer.Value;
            }
            return null;
        }

        /// <summary>
        /// Each extension's out value is packed into the tuple, so a single call reports both
        /// whether it decided and what it answered.
        /// </summary>
        protected override bool ShouldMarkCustomAttribute(CustomAttribute attribute, ICustomAttributeProvider provider) =>
            Decide(e => (e.ShouldMarkCustomAttribute(attribute, provider, out var value), value)) ?? base.ShouldMarkCustomAttribute(attribute, provider);

        protected override bool ShouldMarkTopLevelCustomAttribute(CustomAttribute attribute, ICustomAttributeProvider provider, MethodDefinition resolvedConstructor) =>
            Decide(e => (e.ShouldMarkTopLevelCustomAttribute(attribute, provider, resolvedConstructor, out var value), value)) ?? base.ShouldMarkTopLevelCustomAttribute(attribute, provider, resolvedConstructor);

        protected override bool ShouldMarkInterfaceImplementation(TypeDefinition type, InterfaceImplementation iface, TypeDefinition resolvedInterfaceType) =>
            Decide(e => (e.ShouldMarkInterfaceImplementation(type, iface, resolvedInterfaceType, out var value), value)) ?? base.ShouldMarkInterfaceImplementation(type, iface, resolvedInterfaceType);

        protected override bool ShouldMarkSystemObjectFinalize() =>
            Decide(e => (e.ShouldMarkSystemObjectFinalize(out var value), value)) ?? base.ShouldMarkSystemObjectFinalize();

        protected override bool ShouldParseMethodBody(MethodDefinition method)
        {
            var parse = Decide(e => (e.ShouldParseMethodBody(method, out var value), value)) ?? base.ShouldParseMethodBody(method);
            // A skipped body is added to StubbedTokens whether an extension or the base step
            // decided. The set keeps each method once.
            if (!parse)
                Context.Annotations.StubbedTokens.Add(method);
            return parse;
        }

        /// <summary>
        /// Unlike the Should hooks, these hooks have no early stop: every extension is called, in
        /// list order.
        /// </summary>
        protected override void DoAdditionalProcessing() => _extensions.ForEach(e => e.DoAdditionalProcessing());

        protected override void DoAdditionalTypeProcessing(TypeDefinition type) => _extensions.ForEach(e => e.DoAdditionalTypeProcessing(type));

        protected override void DoAdditionalMethodProcessing(MethodDefinition method) => _extensions.ForEach(e => e.DoAdditionalMethodProcessing(method));

        protected override void DoAdditionalFieldProcessing(FieldDefinition field) => _extensions.ForEach(e => e.DoAdditionalFieldProcessing(field));

        protected override void DoAdditionalPropertyProcessing(PropertyDefinition property) => _extensions.ForEach(e => e.DoAdditionalPropertyProcessing(property));

        protected override void DoAdditionalEventProcessing(EventDefinition evt) => _extensions.ForEach(e => e.DoAdditionalEventProcessing(evt));

        protected override void DoAdditionalMethodBodyProcessing(MethodBody body) => _extensions.ForEach(e => e.DoAdditionalMethodBodyProcessing(body));

        protected override void HandleUnresolvedType(TypeReference type) => _extensions.ForEach(e => e.HandleUnresolvedType(type));

        protected override void HandleUnresolvedMethod(MethodReference method) => _extensions.ForEach(e => e.HandleUnresolvedMethod(method));
    }
}
