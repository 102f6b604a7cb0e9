/*
 * Starts the application. When it is launched with "/up" and a process id, it first waits for that
 * process to exit. It then sets up rendering and runs the main window, whose handle is created
 * before Run so that Load starts while the form is still hidden.
 */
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
            // Both rendering calls must come before any window is created, which is why they
            // precede the construction of FrmMain.
            Application.SetCompatibleTextRenderingDefault(false);

            // Monoは表示と同時にハンドルを作るとその作成中にLoadを呼び、Loadで始めたスレッドのInvokeが
            // UIスレッドへ渡らない。先に非表示のままハンドルを作っておく
            FrmMain frmMain = new FrmMain();
            IntPtr handle = frmMain.Handle;
            Application.Run(frmMain);
        }
    }
}
