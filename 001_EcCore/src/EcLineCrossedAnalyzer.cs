/*
 * Lists the slaves found on the bus for a device, marking which ones are wrongly connected. Create
 * hands the device to a private Analyzer, which reads the master unit's slave list inside a
 * one-step progress bar. It turns each bus slave into an Item holding its auto-increment address,
 * a type label and the line-crossed flag.
 */
using System.Collections.Generic;
using EcEniEngine;
using EcResources;
using Logger = EcResources.Logger;

namespace EcCore
{
    public class EcLineCrossedAnalyzer
    {
        public class Item
        {
            public string AutoIncAddress { get; set; }
            public string BusSlaveType { get; set; }
            public bool LineCrossed { get; set; }
        }

        public static List<Item> Create(EcDevice device)
        {
            return Analyzer.CreateList(device);
        }

        private class Analyzer
        {
            private readonly EcDevice _device;

            private Analyzer(EcDevice device)
            {
                _device = device;
            }

            public static List<Item> CreateList(EcDevice device)
            {
                // When the check on a null device reports a failure, null is returned instead of a
                // list.
                if (Logger.InternalError.AssertArgument(device != null, "EcLineCrossedAnalyzer.CreateList: device is null!"))
                    return null;

                var analyzer = new Analyzer(device);
                var slaveBusList = new List<Item>();
                analyzer.ReadSlaveLists(slaveBusList);
                return slaveBusList;
            }

            private void ReadSlaveLists(List<Item> slaveBusList)
            {
                ReadSlaveLists(_device, slaveBusList);
            }

            private void ReadSlaveLists(EcDevice device, List<Item> slaveBusList)
            {
                using (var progressBar = EcProgressBar.Create(1))
                {
                    var bslaves = device.MasterUnit.ReadList();
                    // If the progress update returns false, the method stops here and the caller
                    // gets the empty list rather than null.
                    if (!progressBar.Update())
                        return;
                    foreach (var bslave in bslaves)
                    {
                        var o = new Item
                        {
                            AutoIncAddress = bslave.AutoIncAddress,
                            BusSlaveType = GetSlaveType(device, bslave.VendorId, bslave.ProductCode, bslave.RevisionNo),
                            LineCrossed = bslave.WrongConnected
                        };
                        slaveBusList.Add(o);
                    }
                }
            }

            private string GetSlaveType(EcDevice device, uint vendorId, uint productCode, uint revisionNo)
            {
                var xmlType = device.AppInstance.EsiManager.GetSlaveType(vendorId, productCode, revisionNo);
                // Without a known ESI type, the label is the vendor id as 4 hex digits and the
                // product code as 8, e.g. vendorId 2 and productCode 0x10 give "0002:00000010".
                return (xmlType != null) ? string.Format("{0}", xmlType) : string.Format("{0:X4}:{1:X8}", vendorId, productCode);
            }
        }
    }
}
