using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace VelroTec
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        /// <param name="args">バージョンアップ後の再起動時は "/up" と旧プロセスのID</param>
        [STAThread]
        static void Main(string[] args)
        {
            // バージョンアップによる再起動なら旧プロセスの終了を待つ
            if (args.Length == 2 && args[0] == "/up")
            {
                try
                {
                    Process.GetProcessById(int.Parse(args[1])).WaitForExit();
                }
                catch (ArgumentException)
                {
                    // 既に終了済み
                }
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FrmMain());
        }
    }
}
