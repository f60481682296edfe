/*
 * Picks an element factory for a data object and remembers which factory last worked for each
 * classification. The cache is an ordered list of creator entries. CreateElementFromFactory first
 * retries the entry whose stored hash matches the data object's classification. If that fails, it
 * asks every entry in list order and stamps the hash on the first one that returns an element.
 * Insert puts new creators at the front, so later registrations come first in that scan.
 */
using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPTypes.Constants;
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPException;

namespace Pelnolia.VPSystem.VPManagement.Caching
{
    public class VPElementFactoryCacheItem
    {
        public VPElementFactoryCreator Creator { get; set; }
        /// <summary>
        /// Hash of the last classification this creator produced an element for; stays 0 until
        /// CreateElementFromFactory stamps it.
        /// </summary>
        public int ClassificationHash { get; set; }

        public VPElementFactoryCacheItem(VPElementFactoryCreator creator)
        {
            Creator = creator;
        }
    }

    public class VPElementFactoryCache : List<VPElementFactoryCacheItem>
    {
        #region Private Members

        private static int GetClassificationByData(IVPItemDataObject dataObject)
        {
            int classificationHash = 0;
            if (dataObject != null)
            {
                // Joins the four classification values with underscores and hashes that string,
                // e.g. values A, B, C, D give the hash of "A_B_C_D".
                classificationHash = string.Format("{0}_{1}_{2}_{3}", dataObject.ItemBaseType.Value, dataObject.ItemType.Value, dataObject.ItemCategory.Value, dataObject.ItemGroup.Value).GetHashCode();
            }
            return classificationHash;
        }

        #endregion

        #region Public Members

        public VPElement CreateElementFromFactory(IVPItemOwner owner, IVPItemDataObject dataObject, IVPProject ownerProject)
        {
            if (dataObject == null)
                return null;

            VPElement item = null;
            int classificationHash = GetClassificationByData(dataObject);

            // Find returns the first entry with a matching hash; if that creator now returns null,
            // the full scan below still runs.
            VPElementFactoryCacheItem lastCreator = Find(creator => creator.ClassificationHash.Equals(classificationHash));
            if(lastCreator != null)
                item = lastCreator.Creator.Create(owner, dataObject, ownerProject);

            if (item == null)
            {
                foreach (VPElementFactoryCacheItem creator in this)
                {
                    item = creator.Creator.Create(owner, dataObject, ownerProject);

                    if (item == null) 
                        continue;
                    
                    // Overwrites this creator's previous hash, so each entry remembers only its
                    // latest successful classification.
                    creator.ClassificationHash = classificationHash;
                    break;
                }
            }

            return item;
        }

        public bool Insert(VPElementFactoryCacheItem creator)
        {
            if (creator == null) return false;

            try
            {
                // Duplicates are detected by Equals on the creator, not on the cache item.
                if (Exists(creator.Creator)) return false;
                Insert(0, creator);
                return true;
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch (Exception)
            {
                ;
            }
            return false;
        }

        public bool Exists(VPElementFactoryCreator key)
        {
            return (key != null) && this.Any(creator => Equals(creator.Creator, key));
        }

        #endregion        
    }
}
