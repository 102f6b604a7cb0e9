/*
 * Builds the program's folder and file paths under CommonDefine.MyDocumentPath by string
 * concatenation, plus two numeric settings. Static initializers run in declaration order, so each
 * path may only build on fields declared above it.
 */
using System.Collections.Generic;

using BelmeniaReference;

namespace VelroTec
{
  public static class Define
  {
    /// <summary>
    /// Derived paths are computed once, so reassigning this field later does not update them.
    /// </summary>
    public static string BelmeNiaFolderPath = CommonDefine.MyDocumentPath + "\\VelroTec";
    public static string LogFolderPath = BelmeNiaFolderPath + "\\Log";
    public static string VersionFolderPath = BelmeNiaFolderPath + "\\Version";

    /// <summary>
    /// Holds the three folders, parent folder first.
    /// </summary>
    public static List<string> DirList = new List<string>
    {
      BelmeNiaFolderPath,
      LogFolderPath,
      VersionFolderPath
    };

    public static string SettingSavePath = BelmeNiaFolderPath + "\\settings.xml";

    public static string LogFileNameBase = "log.xml";
    public static string LogSavePath = LogFolderPath + "\\" + LogFileNameBase;

    public static string VersionFileName = "version.xml";
    public static string VersionSavePath = VersionFolderPath + "\\" + VersionFileName;

    public static string UpScheduleFileName = "upschedule.xml";
    public static string UpScheduleSavePath = VersionFolderPath + "\\" + UpScheduleFileName;

    public static string ApplicationFileName = "VelroTec.exe";

    public static int Interval = 10;
    public static int MaxShopNum = 50;
  } 
}
