/*
 * File helpers: a delete that waits until the file is gone, and generic XML reading and writing
 * through XmlSerializer, used for the log, version, schedule and settings files.
 */
using System.IO;
using System.Threading;
using System.Xml.Serialization;

namespace BelmeniaReference
{
    /// <summary>
    /// ファイル操作
    /// </summary>
    public static class FileAccess
    {
        /// <summary>
        /// ファイルを削除し、消えるまで待つ
        /// </summary>
        /// <param name="prmPath">ファイルパス</param>
        public static void DeleteFileSync(string prmPath)
        {
            File.Delete(prmPath);

            // Polls every 10 ms until the file no longer exists, with no timeout, so the caller
            // blocks until then.
            while (File.Exists(prmPath))
            {
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// XMLファイルを読み込む(ファイルがなければ新しいインスタンス)
        /// </summary>
        internal static T ReadXml<T>(string prmPath) where T : new()
        {
            if (!File.Exists(prmPath))
            {
                return new T();
            }

            // ReadWrite sharing lets the file be read while another handle has it open for
            // writing.
            using (FileStream stream = new FileStream(prmPath, FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        /// <summary>
        /// XMLファイルに書き込む
        /// </summary>
        internal static void WriteXml<T>(T prmData, string prmPath)
        {
            // FileMode.Create truncates an existing file, so its old content is replaced, not
            // appended to.
            using (FileStream stream = new FileStream(prmPath, FileMode.Create))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, prmData);
            }
        }
    }
}
