namespace Pelnolia.VPSystem.VPCommandImpl
{
    /// <summary>
    /// Text ids of the tools, simulation, theme and language menus, resolved through the language
    /// managers like the numeric ids of the other menus. The first commit holds neither these ids
    /// nor the language files; the numbers are this build's own and free in every part.
    /// </summary>
    public static class VPLanguageID
    {
        public const int ToolsMenuTitle = 100000200;
        public const int GsdFileInstall = 100000201;
        public const int GsdmlFileInstall = 100000202;
        public const int EtherCATDeviceFileInstall = 100000203;
        public const int InstallVpwzFile = 100000204;
        public const int EditEthernetDevices = 100000205;
        public const int ConsistencyCheckRepair = 100000206;
        public const int ApplicationSettings = 100000207;
        public const int MultiProjectExport = 100000208;
        public const int SimulationMenuTitle = 100000209;
        public const int StartPlcSimulation = 100000210;
        public const int StopPlcSimulation = 100000211;
        public const int SimulationSettings = 100000212;
        public const int ThemeMenuTitle = 100000213;
        public const int LanguageMenuTitle = 100000214;
        public const int PlcSimulationSettingsInputGesture = 13000060;
    }
}
