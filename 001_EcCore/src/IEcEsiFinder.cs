using System;

namespace EcCore
{
	/// <summary>
	/// Interface with methods for finding actual emi file and absolut path
	/// </summary>
	public interface IEcEsiFinder
	{
	  /// <summary>
	  /// Get the name of the ESI file belonging to provided device with provided vendor ID, product code, and revisition number
	  /// </summary>
	  /// <param name="device"></param>
	  /// <param name="vendorId"></param>
	  /// <param name="productCode"></param>
	  /// <param name="revisionNo"></param>
	  /// <returns></returns>
	  string GetEsiFileName(EcDevice device, UInt32 vendorId, UInt32 productCode, UInt32 revisionNo);
	}
}
