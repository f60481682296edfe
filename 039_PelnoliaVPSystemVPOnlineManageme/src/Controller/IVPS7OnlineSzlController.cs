/*
 * Declares a controller contract for a disposable device session, with asynchronous login,
 * device-state query, raw byte reads addressed by SZL id and index or by record number and
 * address, a custom error slot, and logout.
 */
using Pelnolia.VPSystem.VPManagement.OnlineManagement;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Pelnolia.Communication.Core.Interfaces;

namespace Pelnolia.VPSystem.VPOnlineManagement.Controller
{
    public interface IVPS7OnlineSzlController: IDisposable
    {
        Task<bool> LogInAsync();
        Task<bool> GetDeviceStateAsync();
        IVPCustomError CustomError
        {
            get;
            set;
        }
        
        void LogOut();

        Task<Byte[]> ReadSzlAsync(UInt16 szlId, UInt16 szlIdx);
        Task<byte[]> ReadRecordAsync(UInt16 recordNumber, UInt16 recordAddress);

        /// <summary>
        /// Each notification carries a batch of values.
        /// </summary>
        IObservable<IEnumerable<IVPValue>> ReadValuesCyclicAsync(IEnumerable<IVPValue> values);

    }
}
