/*
 * Reads a TCI file into a VPTciData in one call, so callers see only
 * VPTciDataDeserializationException on failure.
 */
using System;
using Pelnolia.ToolJunction.DataProvider.Tci.Exceptions;

namespace Pelnolia.ToolJunction.DataProvider.Tci
{
    public static class VPTciDataProvider
    {
        public static VPTciData GetTciDataFromXmlFile(string xmlFile)
        {
            try
            {
                VPTciData readTciData = new VPTciData(xmlFile);
                readTciData.InitializeAndReturnData();

                return readTciData;
            }
            catch (VPTciDataDeserializationException)
            {
                throw;
            }
            catch (Exception exception)
            {
                // Wraps any other failure, such as an unsupported tool, keeping its message and
                // inner exception.
                throw new VPTciDataDeserializationException(exception);
            }
        }
    }
}
