/*
 * Keeps one process-wide map from owner objects to named delegates, so event handlers can be
 * attached, read and removed per owner and key. Add combines a handler into the delegate stored
 * under an owner's key, Remove takes it out, Fetch and FetchGroup return stored delegates as a
 * requested delegate type, and ClearDelegates drops everything for one owner. CleanUp and
 * CleanUpProjectEventMapping prune entries and then ask the recycle manager to collect. A
 * background worker set up at construction can remove owners whose key map is empty. Most public
 * members swallow exceptions and fall back to doing nothing or returning default.
 */
namespace Pelnolia.VPSystem.VPManagement
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Pelnolia.VPSystem.VPManagement.Caching;
    using Pelnolia.VPSystem.VPTypes.Interfaces;
    using System.Collections.Concurrent;
    #endregion
    public sealed class VPEventHandlerCache : IVPEventCache
    {
        /// <summary>
        /// Worker whose handlers, wired in InitKiller, remove owners that have an empty key map.
        /// </summary>
        private VPBackgroundWorker _weakKiller;
        /// <summary>
        /// The outer key is the owner instance and the inner key is the handler name. An inner
        /// value can be null after Remove takes out a key's last handler, and stays null until
        /// CleanUp removes it.
        /// </summary>
        private readonly ConcurrentDictionary<object, ConcurrentDictionary<string, Delegate>> _cache = new ConcurrentDictionary<object, ConcurrentDictionary<string, Delegate>>();


        /// <summary>
        /// Private, so the static Instance is the only cache.
        /// </summary>
        private VPEventHandlerCache()
        {
            InitKiller();
        }

        #region IVPEventHandlerCache Members

        /// <summary>
        /// Works on a snapshot of the outer map, so entries added meanwhile wait for a later call.
        /// It first drops owners mapped to a null dictionary. It then removes null delegates and
        /// delegates with an empty invocation list, and drops owners left with no keys. The finally
        /// block asks the recycle manager to collect even when the cache was empty or a step threw.
        /// </summary>
        public void CleanUp()
        {
            try
            {
                if (Count == 0)
                    return;

                var handlerMappings = _cache.ToList();

                #region Remove null objects

                // identify and clear null entries
                foreach (var mapEntry in handlerMappings.Where(entry => entry.Key != null && entry.Value == null))
                {
                    ConcurrentDictionary<string, Delegate> item;
                    _cache.TryRemove(mapEntry.Key, out item);
                }
                #endregion

                #region Remove empty dictionaries

                // identify and clear any empty Helper delegate entries
                foreach (var helperMapping in handlerMappings.Where(entry => entry.Value != null))
                {
                    var dictionary = helperMapping.Value;
                    if (dictionary.Count > 0)
                    {
                        // lookup any empty delegate lists
                        foreach (var de in dictionary.ToList())
                        {
                            // If the value (i.e. a delegate) is null then remove this entry from the dictionary
                            if (de.Value == null || (de.Value as MulticastDelegate) != null && !(de.Value as MulticastDelegate).GetInvocationList().Any())
                            {
                                Delegate temp;
                                dictionary.TryRemove(de.Key, out temp);
                            }
                        }
                    }

                    // If there are no delegates left in the dictionary then remove the 'target' key from
                    // the root dictionary
                    if (dictionary.Count == 0)
                    {
                        ConcurrentDictionary<string, Delegate> item;
                        _cache.TryRemove(helperMapping.Key, out item);
                    }
                }
                #endregion
            }
            catch (Exception)
            {
            }
            finally
            {
                if (VPBindingManager.Instance.ModelViewManager != null && VPBindingManager.Instance.ModelViewManager.RecycleManager != null)
                    VPBindingManager.Instance.ModelViewManager.RecycleManager.Collect();
            }
        }

        public void CleanUpProjectEventMapping()
        {
            try
            {
                if (Count == 0)
                    return;

                var handlerMappings = _cache.ToList();

                // Picks owners that implement IVPGlobalEventCacheOwner and report
                // IsProjectChildren; ClearDelegates empties each one and removes it from the
                // cache.
                var listProjectList = handlerMappings.Where(entry => entry.Key is IVPGlobalEventCacheOwner && ((IVPGlobalEventCacheOwner)entry.Key).IsProjectChildren);

                foreach (var map in listProjectList.ToList())
                    ClearDelegates(map.Key);

            }
            catch (Exception)
            {
            }
            finally
            {
                if (VPBindingManager.Instance.ModelViewManager != null && VPBindingManager.Instance.ModelViewManager.RecycleManager != null)
                    VPBindingManager.Instance.ModelViewManager.RecycleManager.Collect();
            }
        }

        public static Pelnolia.VPSystem.VPManagement.Caching.IVPEventCache Instance { get; } = new VPEventHandlerCache();

        /// <summary>
        /// Counts owner instances, not keys or delegates.
        /// </summary>
        public int Count
        {
            get { return _cache.Count; }
        }

        /// <summary>
        /// A null owner is ignored. Delegate.Combine with a null current value returns handler
        /// itself, so the first Add for a key stores handler and later calls build a multicast
        /// delegate. Adding the same handler twice stores it twice.
        /// </summary>
        public void Add(Delegate handler, object instance, String key)
        {
            if (instance == null) return;
            try
            {
                ConcurrentDictionary<string, Delegate> dictionary = GetOrCreateHandlerMappings(instance);

                Delegate current;
                dictionary.TryGetValue(key, out current);

                dictionary[key] = Delegate.Combine(current, handler);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Delegate.Remove takes out the last matching occurrence of handler and returns null once
        /// nothing is left. That null is written back, so the key stays with a null value; a
        /// missing key is also written back as null.
        /// </summary>
        public void Remove(Delegate handler, object instance, String key)
        {
            if (instance == null) return;
            try
            {
                ConcurrentDictionary<string, Delegate> dictionary = GetHandlerMappings(instance);
                if (dictionary == null)
                    return;

                Delegate current;
                dictionary.TryGetValue(key, out current);

                dictionary[key] = current = Delegate.Remove(current, handler);
                var multicastDelegate = current as MulticastDelegate;
                if (multicastDelegate != null && !multicastDelegate.GetInvocationList().Any())
                {
                    ConcurrentDictionary<string, Delegate> item;
                    _cache.TryRemove(key, out item);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns default when the owner, key, owner map or a matching delegate is missing, or
        /// when anything throws.
        /// </summary>
        public TResult Fetch<TResult>(object instance, String key)
        {
            if (instance == null || key == null) return default(TResult);

            try
            {
                ConcurrentDictionary<string, Delegate> dictionary = GetHandlerMappings(instance);
                if (dictionary == null)
                    return default(TResult);

                return Fetch<TResult>(dictionary, key);
            }
            catch (Exception)
            {
            }
            return default(TResult);
        }

        private TResult Fetch<TResult>(ConcurrentDictionary<string, Delegate> dictionary, String key)
        {
            if (key == null)
                return default(TResult);

            Delegate value;
            dictionary.TryGetValue(key, out value);

            // The is test fails for null and for a delegate of another type. For example, asking
            // for an EventHandler from a key that holds a PropertyChangedEventHandler returns null
            // rather than throwing.
            if (!(value is TResult))
                return default(TResult);

            return (TResult)(object)value;
        }

        /// <summary>
        /// Lazily yields one result per owner whose map contains key. The owner list is taken as a
        /// snapshot on first enumeration. An owner whose delegate is not a TResult yields default
        /// instead of being skipped.
        /// </summary>
        public IEnumerable<TResult> FetchGroup<TResult>(String key)
        {
            if (key == null) yield break;

            // Get each instance in the cache that has this key
            foreach (ConcurrentDictionary<string, Delegate> dictionary in _cache.Select(entry => entry.Value).Where(entry => entry.ContainsKey(key)).ToList())
                yield return Fetch<TResult>(dictionary, key);
        }

        /// <summary>
        /// Removes every handler in each key's invocation list one at a time through Remove, then
        /// drops the owner's whole entry. Keys whose value is null or not a MulticastDelegate are
        /// skipped by the inner loop but still go away with the owner entry.
        /// </summary>
        public void ClearDelegates(Object instance)
        {
            if (instance == null) return;
            try
            {
                ConcurrentDictionary<string, Delegate> dictionary = GetHandlerMappings(instance);

                if (dictionary == null)
                    return;

                // Clear the dictionary
                foreach (KeyValuePair<String, Delegate> pair in dictionary)
                {
                    // Get the multi-cast delegate
                    MulticastDelegate multicast = Fetch<MulticastDelegate>(instance, pair.Key);
                    if (multicast == null) continue;
                    foreach (Delegate del in multicast.GetInvocationList())
                        // Remove the handler from the dictionary
                        Remove(del, instance, pair.Key);
                }

                // Remove this instance from the handler mapping cache
                ConcurrentDictionary<string, Delegate> item;
                _cache.TryRemove(instance, out item);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the owner's existing map, or stores a new empty one under the owner and returns
        /// that.
        /// </summary>
        private ConcurrentDictionary<string, Delegate> GetOrCreateHandlerMappings(Object instance)
        {
            ConcurrentDictionary<string, Delegate> dictionary = GetHandlerMappings(instance);

            if (dictionary == null)
            {
                dictionary = new ConcurrentDictionary<String, Delegate>();
                _cache[instance] = dictionary;
            }

            return dictionary;
        }

        /// <summary>
        /// Returns null when the owner has no entry; callers check for a null instance first
        /// because ConcurrentDictionary throws on a null key.
        /// </summary>
        private ConcurrentDictionary<string, Delegate> GetHandlerMappings(Object instance)
        {
            ConcurrentDictionary<string, Delegate> outDict;
            _cache.TryGetValue(instance, out outDict);
            return outDict;
        }

        #endregion

        #region INTERNAL

        private void InitKiller()
        {
            _weakKiller = new VPBackgroundWorker();
            _weakKiller.Instance.WorkerReportsProgress = true;
            _weakKiller.Instance.WorkerSupportsCancellation = true;

            // Walks a snapshot and reports each owner whose map is empty as the progress user
            // state, with a rising progress number.
            _weakKiller.DoWork += delegate(DoWorkEventArgs args)
            {
                int progress = 0;
                foreach (var entry in _cache.Where(entry => entry.Value != null).ToList())
                {
                    if (entry.Value.Count == 0)
                    {
                        _weakKiller.Instance.ReportProgress(progress++, entry.Key);
                    }
                }
            };

            // Removes the owner passed as user state without checking its map again, so an owner
            // that gained keys after being reported is still removed.
            _weakKiller.DoProcessing += delegate(ProgressChangedEventArgs args)
            {
                try
                {
                    if (args.UserState == null)
                        return;
                    ConcurrentDictionary<string, Delegate> item;
                    _cache.TryRemove(args.UserState, out item);
                }
                catch (Exception)
                {
                }
            };

            _weakKiller.DoComplete += delegate(RunWorkerCompletedEventArgs args)
            {
                return;
            };
        }

        /// <summary>
        /// Copies the cache into new plain dictionaries that callers can change without touching
        /// the cache; the delegate objects themselves are shared.
        /// </summary>
        public Dictionary<object, Dictionary<String, Delegate>> GetEntries()
        {
            return _cache.ToDictionary(kv => kv.Key, kv => kv.Value.ToDictionary(ikv => ikv.Key, ikv => ikv.Value));
        }

        #endregion
    }
}
