/*
 * Log.Output only builds a LogData with the caller's method name and pushes it onto a synchronized
 * queue; writing is left to whoever drains the queue. LogLotate shifts the generations, log0.xml
 * to log1.xml and so on, once log0 grows past 1 MB. LogFileAccess reads and writes one generation
 * as a List<LogData>.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace BelmeniaReference
{
    /// <summary>
    /// ログ1件
    /// </summary>
    public class LogData
    {
        public DateTime Date { get; set; }
        public string Kind { get; set; }
        public string Function { get; set; }
        public string Title { get; set; }
        public string Detail { get; set; }
    }

    /// <summary>
    /// ログ出力(キューに積み、書込みは呼び出し元のスレッドが行う)
    /// </summary>
    public static class Log
    {
        public const string LogKindInfo = "情報";
        public const string LogKindError = "エラー";

        /// <summary>
        /// 世代数(log0.xml～log3.xml)
        /// </summary>
        public const int Generation = 4;

        /// <summary>
        /// ローテートするlog0.xmlのサイズ
        /// </summary>
        public const long LotateSize = 1024 * 1024;

        /// <summary>
        /// Queue.Synchronized makes Enqueue and Dequeue safe to call from several threads.
        /// </summary>
        public static Queue LogQueue = Queue.Synchronized(new Queue());

        public static List<List<LogData>> WholeLogList = new List<List<LogData>>();

        /// <summary>
        /// ログをキューに積む
        /// </summary>
        /// <param name="prmKind">種別</param>
        /// <param name="prmTitle">タイトル</param>
        /// <param name="prmDetail">詳細</param>
        /// <param name="prmFlag">フラグ</param>
        public static void Output(string prmKind, string prmTitle, string prmDetail, bool prmFlag)
        {
            LogData logData = new LogData();
            logData.Date = DateTime.Now;
            logData.Kind = prmKind;
            // Frame 1 is the direct caller of Output, and its name is recorded as Function.
            logData.Function = new StackFrame(1).GetMethod().Name;
            logData.Title = prmTitle;
            logData.Detail = prmDetail;

            LogQueue.Enqueue(logData);
        }

        /// <summary>
        /// log0が一定サイズを超えたら世代をずらす(最古は削除)
        /// </summary>
        /// <param name="prmPath">ログファイルのパス(log.xml)</param>
        public static void LogLotate(string prmPath)
        {
            // For example, "log.xml" becomes "log0.xml".
            FileInfo fileInfo = new FileInfo(prmPath.Replace(".xml", "0.xml"));

            // Rotation happens only above 1,048,576 bytes.
            if (!fileInfo.Exists || fileInfo.Length <= LotateSize)
            {
                return;
            }

            // With Generation 4, the oldest file, log3.xml, is deleted first so that log2 can take
            // its name.
            File.Delete(prmPath.Replace(".xml", (Generation - 1).ToString() + ".xml"));

            // Counting down from 2 to 0 frees each target name before it is used: log2 moves to
            // log3, log1 to log2 and log0 to log1. Afterwards log0 no longer exists.
            for (int i = Generation - 2; i >= 0; i--)
            {
                string path = prmPath.Replace(".xml", i.ToString() + ".xml");

                if (File.Exists(path))
                {
                    File.Move(path, prmPath.Replace(".xml", (i + 1).ToString() + ".xml"));
                }
            }
        }
    }

    /// <summary>
    /// ログファイル(XML)
    /// </summary>
    public static class LogFileAccess
    {
        public static List<LogData> GetLogFromXml(string prmPath)
        {
            // A missing file yields an empty list.
            return FileAccess.ReadXml<List<LogData>>(prmPath);
        }

        public static void SetLogToXml(List<LogData> prmLogList, string prmPath)
        {
            FileAccess.WriteXml(prmLogList, prmPath);
        }
    }
}
