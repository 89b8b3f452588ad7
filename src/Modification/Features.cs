/*
 * Keeps a private set of enabled Feature values. AnyEnabled is true once the set has at least one
 * member, and IsEnabledForAny tests one member.
 */
using System.Collections.Generic;
using AlreTro.Api;

namespace AlreTro.Modification
{
    /// <summary>
    /// The code modifications the options enable.
    /// </summary>
    public class Features
    {
        readonly HashSet<Feature> _enabled = new HashSet<Feature>();

        public bool AnyEnabled => _enabled.Count > 0;

        public void PopulateFromOptions(LinkRequest options)
        {
        }

        public bool IsEnabledForAny(Feature feature) => _enabled.Contains(feature);
    }
}
