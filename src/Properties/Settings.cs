using System.Configuration;

namespace BusLink2.Properties
{
    /// <summary>
    /// The user's saved settings. Paths may hold %VARIABLES%; the readers expand them.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>A culture name that is also a column of db.sqlite's translation table.</summary>
        [UserScopedSetting, DefaultSettingValue("en-US")]
        public string Language { get => (string)this[nameof(Language)]; set => this[nameof(Language)] = value; }

        /// <summary>"UNIT_SYSTEM_METRIC" or "UNIT_SYSTEM_IMPERIAL".</summary>
        [UserScopedSetting, DefaultSettingValue("UNIT_SYSTEM_METRIC")]
        public string UnitSystem { get => (string)this[nameof(UnitSystem)]; set => this[nameof(UnitSystem)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ExpandHelp { get => (bool)this[nameof(ExpandHelp)]; set => this[nameof(ExpandHelp)] = value; }

        /// <summary>Timeouts in a row after which the connection is dropped.</summary>
        [UserScopedSetting, DefaultSettingValue("10")]
        public uint FailedRequests { get => (uint)this[nameof(FailedRequests)]; set => this[nameof(FailedRequests)] = value; }

        /// <summary>Loads the simulator build of the adapter driver (after a restart).</summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SimulationMode { get => (bool)this[nameof(SimulationMode)]; set => this[nameof(SimulationMode)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool PreventPowerManagement { get => (bool)this[nameof(PreventPowerManagement)]; set => this[nameof(PreventPowerManagement)] = value; }

        /// <summary>"Classic" or "Enhanced".</summary>
        [UserScopedSetting, DefaultSettingValue("Classic")]
        public string MagicFrameChecksumType { get => (string)this[nameof(MagicFrameChecksumType)]; set => this[nameof(MagicFrameChecksumType)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool AutoLogEnabled { get => (bool)this[nameof(AutoLogEnabled)]; set => this[nameof(AutoLogEnabled)] = value; }

        [UserScopedSetting, DefaultSettingValue("%USERPROFILE%\\Documents")]
        public string AutoLogFilePath { get => (string)this[nameof(AutoLogFilePath)]; set => this[nameof(AutoLogFilePath)] = value; }

        /// <summary>The file name ending of an auto log: ".csv", ".png" or ".svg".</summary>
        [UserScopedSetting, DefaultSettingValue(".csv")]
        public string AutoLogFileType { get => (string)this[nameof(AutoLogFileType)]; set => this[nameof(AutoLogFileType)] = value; }

        /// <summary>Seconds between two auto logs.</summary>
        [UserScopedSetting, DefaultSettingValue("60")]
        public int AutoLogSaveInterval { get => (int)this[nameof(AutoLogSaveInterval)]; set => this[nameof(AutoLogSaveInterval)] = value; }

        /// <summary>Milliseconds the LIN line is held low by a wake pulse.</summary>
        [UserScopedSetting, DefaultSettingValue("100")]
        public int LinLowTime { get => (int)this[nameof(LinLowTime)]; set => this[nameof(LinLowTime)] = value; }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int Logins { get => (int)this[nameof(Logins)]; set => this[nameof(Logins)] = value; }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowApplyConfigMessage { get => (bool)this[nameof(ShowApplyConfigMessage)]; set => this[nameof(ShowApplyConfigMessage)] = value; }

        [UserScopedSetting, DefaultSettingValue("%USERPROFILE%\\Documents")]
        public string SequenceStepsPath { get => (string)this[nameof(SequenceStepsPath)]; set => this[nameof(SequenceStepsPath)] = value; }

        [UserScopedSetting, DefaultSettingValue("%USERPROFILE%\\Documents")]
        public string SnapshotPath { get => (string)this[nameof(SnapshotPath)]; set => this[nameof(SnapshotPath)] = value; }

        [UserScopedSetting, DefaultSettingValue("%USERPROFILE%\\Documents")]
        public string PdfPath { get => (string)this[nameof(PdfPath)]; set => this[nameof(PdfPath)] = value; }

        [UserScopedSetting, DefaultSettingValue("%USERPROFILE%\\Documents")]
        public string ConfigurationPath { get => (string)this[nameof(ConfigurationPath)]; set => this[nameof(ConfigurationPath)] = value; }
    }
}
