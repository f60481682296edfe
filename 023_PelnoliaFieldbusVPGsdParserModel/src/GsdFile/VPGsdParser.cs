/*
 * Collects parsed GSD stations in one shared list. Parse and ParseMajorInformations each read a
 * file, build its entry dictionary, fill a new station from it and append that station with the
 * next running number. Parse fills all station values and wraps the work in profiler start and end
 * calls, while ParseMajorInformations reads only catalog-level data. The lookup methods find
 * stations by file name, and File keeps the most recently parsed file.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Pelnolia.VPSystem.VPManagement.Catalogmanagement;


namespace Pelnolia.Fieldbus.VPGsdParser.Model.GsdFile
{
    public class VPGsdParser
    {
        /// <summary>
        /// This shared instance's station list grows with every parse until Clear replaces it.
        /// </summary>
        public static VPGsdParser Instance = new VPGsdParser();

        public VPGsdFile File { get; set; }                       /// Die einzulesende GSD-Datei

        public Collection<VPGsdStation> GsdStations { get; set; }        /// Rueckgabe

        public VPGsdParser()
        {
            GsdStations = new Collection<VPGsdStation>();
        }

        public void Clear()
        {
            GsdStations = new Collection<VPGsdStation>();
        }

        /// <summary>
        /// Methode zum Analysieren einer GSD-Datei
        /// </summary>
        public void Parse(VPGsdFile file)
        {
            VPCatalogProfiler.Instance.LoadObjectStart(this, file.FileName);
            File = file;
            // Data must be read and the dictionary built before the station queries values from
            // the file.
            File.ReadData();
            File.GenerateEntryDictionary();
            
            VPGsdStation gsdStation = new VPGsdStation();
            // Numbers start at 1 and follow the list count, so numbering restarts at 1 after
            // Clear.
            gsdStation.Number = GsdStations.Count + 1;
            gsdStation.GsdFile = file;
            gsdStation.ReadStationValues();
            GsdStations.Add(gsdStation);
            VPCatalogProfiler.Instance.LoadObjectEnd(this, file.FileName);

        }

        public void ParseMajorInformations(VPGsdFile file)
        {
            File = file;
            File.ReadData();
            File.GenerateEntryDictionary();

            VPGsdStation gsdStation = new VPGsdStation();
            gsdStation.Number = GsdStations.Count + 1;
            gsdStation.GsdFile = file;
            gsdStation.ReadMajorInformations();
            GsdStations.Add(gsdStation);
        }

        public bool Contains(VPGsdFile gsdFile)
        {
            // Parsing the same file twice adds a second station with the same file name; this
            // check does not prevent that.
            return GsdStations.Any(gsdStation => gsdStation.GsdFile.FileName == gsdFile.FileName);
        }

        public VPGsdStation GetStation(VPGsdFile gsdFile)
        {
            // Returns the first station whose file name matches, or null when none does.
            return GsdStations.FirstOrDefault(gsdStation => gsdStation.GsdFile.FileName == gsdFile.FileName);
        }

        public VPGsdStation GetStation(string gsdFileName)
        {
            return GsdStations.FirstOrDefault(gsdStation => gsdStation.GsdFile.FileName == gsdFileName);
        }

        public VPGsdModule GetModuleOfStation(VPGsdStation gsdStation, string gsdModuleName)
        {
            return gsdStation.Modules.FirstOrDefault(m => m.Name == gsdModuleName);
        }
    }
}
