/*
 * Wraps FtpWebRequest for the FTP server named in the app settings. Every request goes through
 * CreateRequest, which adds the configured credentials and this instance's connection group;
 * Dispose then closes that group to release the pooled connections. Paths are appended straight to
 * the server URL, so they start with "/". FileOrDirExists lists the parent directory and looks for
 * the last path segment, MakeDir uses it to create each missing level in turn, and DeleteFile
 * treats a missing file as success.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;

namespace BelmeniaReference
{
    /// <summary>
    /// FTPサーバへのアクセス(パスはFTPのルートから)
    /// </summary>
    public class FtpAccess : IDisposable
    {
        /// <summary>
        /// These paths end in "/" so a file name can be appended directly.
        /// </summary>
        public static string FtpAppServerManagerPath = "/ServerManager/App/";
        public static string FtpLogServerManagerPath = "/ServerManager/Log/";

        public static string DairitenIdListFileName = "dairiten_id_list.txt";

        /// <summary>
        /// このインスタンスの接続グループ(Disposeで閉じる)
        /// </summary>
        private string connectionGroupName = Guid.NewGuid().ToString();

        /// <summary>
        /// ファイルまたはディレクトリがあるか(親ディレクトリの一覧で確認)
        /// </summary>
        public bool FileOrDirExists(string prmPath)
        {
            // For example, "/ServerManager/App/" gives path "/ServerManager/App", parent
            // "/ServerManager/" and name "App".
            string path = prmPath.TrimEnd('/');
            string parent = path.Substring(0, path.LastIndexOf('/') + 1);
            string name = path.Substring(path.LastIndexOf('/') + 1);

            try
            {
                using (StreamReader reader = new StreamReader(GetResponse(parent, WebRequestMethods.Ftp.ListDirectory).GetResponseStream()))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Taking the text after the last "/" compares the same way whether a
                        // listing line is a bare name or a path.
                        line = line.TrimEnd('/');
                        if (line.Substring(line.LastIndexOf('/') + 1) == name)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (WebException)
            {
                // 親ディレクトリがない
            }

            return false;
        }

        /// <summary>
        /// ディレクトリ作成(親から順に)
        /// </summary>
        public void MakeDir(string prmPath)
        {
            string path = "";

            // For example, "/a/b/" yields "a" and "b", so "/a" and then "/a/b" are checked and
            // created if absent. Empty segments from leading, trailing or doubled slashes are
            // skipped.
            foreach (string name in prmPath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                path += "/" + name;

                if (!FileOrDirExists(path))
                {
                    GetResponse(path, WebRequestMethods.Ftp.MakeDirectory).Close();
                }
            }
        }

        /// <summary>
        /// ファイル削除(ファイルがなければ何もしない)
        /// </summary>
        public void DeleteFile(string prmPath)
        {
            try
            {
                GetResponse(prmPath, WebRequestMethods.Ftp.DeleteFile).Close();
            }
            catch (WebException ex)
            {
                FtpWebResponse response = ex.Response as FtpWebResponse;
                // ActionNotTakenFileUnavailable (550) means the file was not there. Any other
                // status, or an error with no FTP response, is rethrown.
                if (response == null || response.StatusCode != FtpStatusCode.ActionNotTakenFileUnavailable)
                {
                    throw;
                }
            }
        }

        public void UploadFileToFtp(string prmLocalPath, string prmFtpPath)
        {
            FtpWebRequest request = CreateRequest(prmFtpPath, WebRequestMethods.Ftp.UploadFile);

            // 書込み中のログファイルも読めるように共有して開く
            using (FileStream file = new FileStream(prmLocalPath, FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite))
            using (Stream stream = request.GetRequestStream())
            {
                file.CopyTo(stream);
            }

            // The upload completes only when the server's reply is read after the request stream
            // is closed.
            request.GetResponse().Close();
        }

        public void RenameFile(string prmFromPath, string prmToPath)
        {
            FtpWebRequest request = CreateRequest(prmFromPath, WebRequestMethods.Ftp.Rename);
            request.RenameTo = prmToPath;
            request.GetResponse().Close();
        }

        /// <summary>
        /// ダウンロード(全て受信してから保存する)
        /// </summary>
        public void DownloadFileFromFtp(string prmSavePath, string prmFtpPath)
        {
            using (WebResponse response = GetResponse(prmFtpPath, WebRequestMethods.Ftp.DownloadFile))
            using (MemoryStream memory = new MemoryStream())
            {
                // The whole file is buffered in memory first, so a failed transfer leaves no
                // partial file at the save path; an existing file there is overwritten.
                response.GetResponseStream().CopyTo(memory);
                File.WriteAllBytes(prmSavePath, memory.ToArray());
            }
        }

        /// <summary>
        /// 代理店IDリストをプログラムのフォルダへダウンロード
        /// </summary>
        public void GetDairitenIdList()
        {
            try
            {
                // Saved next to the executable.
                DownloadFileFromFtp(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DairitenIdListFileName), FtpAppServerManagerPath + DairitenIdListFileName);
            }
            catch (Exception ex)
            {
                // Errors are logged, not thrown, so callers continue with whatever copy is already
                // on disk.
                Log.Output(Log.LogKindError, "代理店IDリストダウンロード時にエラー発生", ex.ToString(), false);
            }
        }

        public void Dispose()
        {
            // This must use the same base URI as CreateRequest, so that the service point it finds
            // is the one holding this group.
            ServicePointManager.FindServicePoint(new Uri(ConfigurationManager.AppSettings["FtpServer"])).CloseConnectionGroup(connectionGroupName);
        }

        private WebResponse GetResponse(string prmPath, string prmMethod)
        {
            return CreateRequest(prmPath, prmMethod).GetResponse();
        }

        private FtpWebRequest CreateRequest(string prmPath, string prmMethod)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(ConfigurationManager.AppSettings["FtpServer"] + prmPath);
            request.Method = prmMethod;
            request.Credentials = new NetworkCredential(ConfigurationManager.AppSettings["FtpUser"], ConfigurationManager.AppSettings["FtpPassword"]);
            request.ConnectionGroupName = connectionGroupName;
            return request;
        }
    }
}
