using System.Collections.Generic;
using System.Threading.Tasks;
using Pelnolia.BuildEnvironment.Contracts;
using Pelnolia.S7System.CompilerManagement.Arguments;
using Pelnolia.S7System.S7Compiler.Controller;
using Xunit;

namespace EtherCATManager.Tests
{
    public class PelnoliaS7SystemS7CompilerTests
    {
        // The import service as the build environment hands it in: two stations, of which only
        // station 0 can be read.
        private class ImportService : IVPSimaticImportService
        {
            public VPGetNumberOfStationsResponse GetNumberOfStations() =>
                new VPGetNumberOfStationsResponse { CountOfStations = 2 };

            public VPGetInfoAboutStationResponse GetInfoAboutStation(VPGetInfoAboutStationRequest request) =>
                new VPGetInfoAboutStationResponse { Success = request.StationNumber == 0, Name = "CPU 315", CountOB = 3, CountDB = 7 };

            public VPGetBlocksOfStationResponse GetBlocksOfStation(VPGetBlocksOfStationRequest request) => new VPGetBlocksOfStationResponse();

            public VPReadBlocksResponse ReadBlocks(VPReadBlocksRequest request) => new VPReadBlocksResponse();

            public VPReadSymbolicFileOfStationResponse ReadSymbolicFileOfStation(VPReadSymbolicFileOfStationRequest request) =>
                new VPReadSymbolicFileOfStationResponse { Name = "Symbols of " + request.StationNumber };
        }

        [Fact]
        public async Task StationReadReportsEveryReadableStation()
        {
            var stations = new List<SVPSimaticImportStationInfo>();
            // Each readable station is passed to stations.Add. The other arguments stay null.
            var arg = new VPCompilerImportStationArguments(null, "Project", stations.Add, null, new ImportService());

            Assert.True(await new VPS7ImportControllerSimatic().CallAsync(arg));

            // StationCount is the total from the service, which includes the unreadable station 1,
            // while only station 0 is reported.
            Assert.Equal(2, arg.StationCount);
            var station = Assert.Single(stations);
            Assert.Equal("CPU 315", station.Name);
            Assert.Equal(7, station.DbCount);
            Assert.Equal(3, station.ObCount);
        }

        [Fact]
        public void SymbolReadNamesTheTablesOfTheStation()
        {
            // Symbol reading uses only ReadSymbolicFileOfStation. Station 1 succeeds here even
            // though its info read fails.
            var arg = new VPCompilerImportSymbolicArguments(null, 1, "symbols.sdf", null, new ImportService());

            Assert.True(new VPS7ImportControllerSimatic().Call(arg));
            // NameOfTables takes the Name of the response: "Symbols of " followed by the station
            // number.
            Assert.Equal("Symbols of 1", arg.NameOfTables);
        }
    }
}
