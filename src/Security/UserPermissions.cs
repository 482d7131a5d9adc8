using System;

namespace TALDEZA.TaldeTro.Security
{
    /// <summary>
    /// The parts of the panel a user may edit.
    /// </summary>
    [Flags]
    public enum UserPermissions
    {
        None = 0,
        Commands = 1,
        Zones = 2,
        PageStations = 4,
        Priorities = 8,
        Users = 16,
        Schedule = 32,
        AudioFiles = 64,
        Settings = 128,
        All = Commands | Zones | PageStations | Priorities | Users | Schedule | AudioFiles | Settings,
    }
}
