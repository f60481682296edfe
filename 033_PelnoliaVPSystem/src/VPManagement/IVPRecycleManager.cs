using System;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// The interface IVPRecycleManager
    /// </summary>
    public interface IVPRecycleManager
    {
        /// <summary>
        /// Getter for the max generation count
        /// </summary>
        int GenerationCount { get; }

        /// <summary>
        /// Setter or getter the generation up to which is collected
        /// </summary>
        int CollectUntilGeneration { get; set; }

        /// <summary>
        /// Getter for generation 0 counter
        /// </summary>
        int CounterGen0 { get; }

        /// <summary>
        /// Getter for generation 1 counter
        /// </summary>
        int CounterGen1 { get; }

        /// <summary>
        /// Getter for generation 2 counter
        /// </summary>
        int CounterGen2 { get; }

        /// <summary>
        /// Getter for generation 3 counter
        /// </summary>
        int CounterGen3 { get; }

        /// <summary>
        /// Getter of allocated memory per garbage collect
        /// </summary>
        long AllocatedMemorySizeInKByte { get;}

        /// <summary>
        /// Getter of allocated memory per garbage collect
        /// </summary>
        long AllocatedMemorySizeInMByte { get; }

        /// <summary>
        /// Getter of Largeobject heap size
        /// </summary>
        long LargeObjectHeapSize { get; }

        /// <summary>
        /// Getter of gen0 heap size
        /// </summary>
        long Generation0HeapSize { get; }

        /// <summary>
        /// Getter of gen1 heap size
        /// </summary>
        long Generation1HeapSize { get; }

        /// <summary>
        /// Getter of gen2 heap size
        /// </summary>
        long Generation2HeapSize { get; }

        /// <summary>
        /// Setter or getter the CollectionMode <see cref="GCCollectionMode"/>
        /// </summary>
        GCCollectionMode CollectionMode { get; set; }

        /// <summary>
        /// Is the garbage collector actived, then yes
        /// </summary>
        bool IsRunningAsync { get; }

        /// <summary>
        /// Setter or getter the interval in milliseconds
        /// </summary>
        int IntervalInMsec { get; set; }

        /// <summary>
        /// Handler, event raised if callback raised insufficent memory handling see also <see cref="DVPInsufficientMemory"/>
        /// </summary>
        event DVPInsufficientMemory InsufficientMemory;

        /// <summary>
        /// Start background garbage collector
        /// </summary>
        /// <param name="intervalInMsec">Interval for collection</param>
        /// <returns>true, if succeeded otherwise false</returns>
        bool StartBackgroundCollect(int intervalInMsec);

        /// <summary>
        /// Stop background garbage collector
        /// </summary>
        /// <returns>true, if succeeded otherwise false</returns>
        bool StopBackgroundCollect();

        /// <summary>
        /// Method call to run synchron garbage collector
        /// </summary>
        void CollectSynchron();

        /// <summary>
        /// Method call to run asynchron garbage collector
        /// </summary>
        void Collect();

        /// <summary>
        /// Method returns true, if memory size insufficent, otherwise false  
        /// </summary>
        /// <param name="testSizeInMb">The test size in mb.</param>
        /// <returns>True, if is insufficent, otherwise false</returns>
        bool IsMemoryInsufficent(int testSizeInMb);

        /// <summary>
        /// Method for queue collecting
        /// </summary>
        /// <param name="objToDispose">The object to dispose.</param>
        /// <returns>True, if successfull, otherwise false</returns>
        bool QueueObjectToDisposing(IVPObject objToDispose);
    }
}
