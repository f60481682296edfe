namespace Pelnolia.VPSystem.VPCommandImpl
{
    /// <summary>
    /// Image ids of the tools, simulation and theme menu entries, resolved by the icon manager like
    /// the numeric ids of the other menus. The first commit holds neither these ids nor the icons;
    /// the numbers are this build's own and free in every part.
    /// </summary>
    public static class VPImageID
    {
        public const int CommandInstall = 3300;
        public const int CommandInstall2 = 3301;
        public const int XmlFile = 3302;
        public const int VpwzFileInstall = 3303;
        public const int DeviceProperties = 3304;
        public const int Consistency = 3305;
        public const int Settings = 3306;
        public const int ProjectExport = 3307;
        public const int SimulationStart = 3308;
        public const int SimulationStop = 3309;
        public const int SimulationSettings = 3310;
        public const int ThemeCommand = 3311;
    }
}
