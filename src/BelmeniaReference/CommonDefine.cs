/*
 * Shared constants: the user's Documents folder path, DateTime.MinValue as the marker for a
 * database NULL date, and the server state codes "0", "1" and "2" with their display labels.
 */
using System;

namespace BelmeniaReference
{
    /// <summary>
    /// 共通定義
    /// </summary>
    public static class CommonDefine
    {
        /// <summary>
        /// Resolved once, when the class is first used.
        /// </summary>
        public static string MyDocumentPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

        /// <summary>
        /// 日付なし(DBのNULL)
        /// </summary>
        public static DateTime NullDate = DateTime.MinValue;

        // サーバ状態
        public const string ServerStatusStop = "0";
        public const string ServerStatusMove = "1";
        public const string ServerStatusAbort = "2";

        public const string ServerStatusStopStr = "停止中";
        public const string ServerStatusMoveStr = "稼働中";
        public const string ServerStatusAbortStr = "利用中止";
    }
}
