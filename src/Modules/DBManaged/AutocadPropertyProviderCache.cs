/*
 * Caches results computed by AutocadPropertyProvider objects for one database, keyed by the ids of
 * the provider's two target objects. Equality results go into one map. Whole providers are split
 * across three maps, chosen by the provider's ComparablePropertiesOnly and DifferencesOnly flags,
 * so a lookup only returns a provider collected under the same flags. Each insert keeps the first
 * entry for a pair and ignores later ones. CacheManager creates one instance per block table id
 * and forwards its calls here.
 */
using System;
using System.Collections.Generic;

using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.RalteLix.PropertyManagement
{
    class AutocadPropertyProviderCache
    {
        /// <summary>
        /// Providers with ComparablePropertiesOnly false, whatever their DifferencesOnly value.
        /// </summary>
        Dictionary<AecObjectIdPair, AutocadPropertyProvider> m_mapPropertiesAll =
            new Dictionary<AecObjectIdPair, AutocadPropertyProvider>();
        /// <summary>
        /// Providers with both ComparablePropertiesOnly and DifferencesOnly set.
        /// </summary>
        Dictionary<AecObjectIdPair, AutocadPropertyProvider> m_mapPropertiesDifferences =
            new Dictionary<AecObjectIdPair, AutocadPropertyProvider>();
        /// <summary>
        /// Providers with ComparablePropertiesOnly set and DifferencesOnly clear.
        /// </summary>
        Dictionary<AecObjectIdPair, AutocadPropertyProvider> m_mapPropertiesComparableOnly =
            new Dictionary<AecObjectIdPair, AutocadPropertyProvider>();
        Dictionary<AecObjectIdPair, bool> m_mapEquality = new Dictionary<AecObjectIdPair, bool>();

        public AutocadPropertyProviderCache()
        {
        }
        #region equality functions
        public void insertEquality(AutocadPropertyProvider provider, bool equal)
        {
            if (provider == null)
                throw new ArgumentNullException("provider");

            AecObjectIdPair pair = new AecObjectIdPair(provider.objectIdAt((int)ProviderBase.ObjectIndex.TargetObjectIndex1),
                provider.objectIdAt((int)ProviderBase.ObjectIndex.TargetObjectIndex2)); 

            // An existing entry is kept, so a later call with a different result for the same pair
            // has no effect.
            if (!m_mapEquality.ContainsKey(pair))
            {
                m_mapEquality.Add(pair, equal);
            }
        }
        public bool findEquality(AutocadPropertyProvider provider, out bool equal)
        {
            if (provider == null)
                throw new ArgumentNullException("provider");

            AecObjectIdPair pair = new AecObjectIdPair(provider.objectIdAt((int)ProviderBase.ObjectIndex.TargetObjectIndex1),
                provider.objectIdAt((int)ProviderBase.ObjectIndex.TargetObjectIndex2)); 

            return m_mapEquality.TryGetValue(pair, out equal);
        }
        #endregion

        #region Property function for providing in GetProperties

        public void insertProperties(AutocadPropertyProvider provider)
        {
            if ( provider == null )
                throw new ArgumentNullException("provider");

            AecObjectIdPair pair = new AecObjectIdPair(provider.objectIdAt((int)ProviderBase.ObjectIndex.TargetObjectIndex1),
                provider.objectIdAt((int)ProviderBase.ObjectIndex.TargetObjectIndex2)); 

            // don't allow empty IDs
            if (pair.FirstId.Id.IsNull && pair.SecondId.Id.IsNull)
                return;

            // ComparablePropertiesOnly false goes to the all-properties map before DifferencesOnly
            // is looked at. Otherwise DifferencesOnly picks the differences map, else the
            // comparable-only map. findProperties tests the flags in this same order.
            if (!provider.ComparablePropertiesOnly)
            {
                if (!m_mapPropertiesAll.ContainsKey(pair))
                {
                    m_mapPropertiesAll[pair] = provider;
                }
                return;
            }

            if (provider.DifferencesOnly)
            {
                if (!m_mapPropertiesDifferences.ContainsKey(pair))
                {
                    m_mapPropertiesDifferences[pair] = provider;
                }
                return;
            }

            // else comparable only
            if (!m_mapPropertiesComparableOnly.ContainsKey(pair))
            {
                m_mapPropertiesComparableOnly[pair] = provider;
            }
        }
        public AutocadPropertyProvider findProperties(AutocadPropertyProvider provider)
        {
            AutocadPropertyProvider cachedProvider = null;

            AecObjectIdPair pair = new AecObjectIdPair(provider.objectIdAt((int)ProviderBase.ObjectIndex.TargetObjectIndex1),
                provider.objectIdAt((int)ProviderBase.ObjectIndex.TargetObjectIndex2)); 

            if (!provider.ComparablePropertiesOnly)
            {
                m_mapPropertiesAll.TryGetValue(pair, out cachedProvider);
            }
            else if (provider.DifferencesOnly)
            {
                m_mapPropertiesDifferences.TryGetValue(pair, out cachedProvider);
            }
            else
            {
                m_mapPropertiesComparableOnly.TryGetValue(pair, out cachedProvider);
            }

            // The key holds only the two ids, so a hit is still rejected unless the cached
            // provider has the same Name as the one asked for.
            if (cachedProvider != null && cachedProvider.Name == provider.Name)
                return cachedProvider;

            return null;
        }
        #endregion
    }
}
