/*
 * Data classes kept as XML files, with thin accessors that pass them to FileAccess. A missing
 * schedule or settings file reads as a new empty object or list. The settings file is at
 * Define.SettingSavePath and holds one entry per server.
 */
using System;
using System.Collections.Generic;
using VelroTec;

namespace BelmeniaReference
{
    /// <summary>
    /// バージョンファイルの内容
    /// </summary>
    public class Version
    {
        public string FileVersion { get; set; }
    }

    public static class VersionFileAccess
    {
        public static void SetVersionToXml(Version prmVersion, string prmPath)
        {
            FileAccess.WriteXml(prmVersion, prmPath);
        }
    }

    /// <summary>
    /// バージョンアップスケジュール
    /// </summary>
    public class UpSchedule
    {
        public string Version { get; set; }
        /// <summary>
        /// Stays at DateTime.MinValue when the element is absent from the file.
        /// </summary>
        public DateTime ExecutionDate { get; set; }
    }

    public static class UpScheduleFileAccess
    {
        public static UpSchedule GetUpScheduleFromXml(string prmPath)
        {
            return FileAccess.ReadXml<UpSchedule>(prmPath);
        }
    }

    /// <summary>
    /// サーバごとの割当数(settings.xml)
    /// </summary>
    public class Settings
    {
        public int ServerID { get; set; }
        public int DispatchNum { get; set; }
    }

    public static class SettingsFileAccess
    {
        public static List<Settings> GetSettingsFromXml()
        {
            return FileAccess.ReadXml<List<Settings>>(Define.SettingSavePath);
        }

        public static void SetSettingsToXml(List<Settings> prmSettings)
        {
            // Rewrites the whole file, so callers must pass the full list, not only the changed
            // entries.
            FileAccess.WriteXml(prmSettings, Define.SettingSavePath);
        }
    }
}
