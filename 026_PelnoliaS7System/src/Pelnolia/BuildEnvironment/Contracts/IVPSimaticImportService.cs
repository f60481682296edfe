namespace Pelnolia.BuildEnvironment.Contracts
{
    /// <summary>
    /// The service that reads stations and blocks of an imported project.
    /// </summary>
    public interface IVPSimaticImportService
    {
        VPGetNumberOfStationsResponse GetNumberOfStations();
        VPGetInfoAboutStationResponse GetInfoAboutStation(VPGetInfoAboutStationRequest request);
        VPGetBlocksOfStationResponse GetBlocksOfStation(VPGetBlocksOfStationRequest request);
        VPReadBlocksResponse ReadBlocks(VPReadBlocksRequest request);
        VPReadSymbolicFileOfStationResponse ReadSymbolicFileOfStation(VPReadSymbolicFileOfStationRequest request);
    }
}
