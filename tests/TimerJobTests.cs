/*
 * Calls each timer job of the main window directly, as a tick would, using a MainWindow whose own
 * timer is stopped. It then checks the tables, the log and what the Slack and SMTP record files
 * gained. The last test instead runs the built program as a separate mono process to check a whole
 * self-update and restart.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelmeniaReference;
using Newtonsoft.Json;
using Xunit;
using static VelroTec.Tests.Stage;

namespace VelroTec.Tests
{
    /// <summary>
    /// The jobs the one-second timer starts, called as MainLoop calls them.
    /// </summary>
    public class TimerJobTests
    {
        [Fact]
        public void ServerCheckAbortsStaleServersRestoresLiveOnesAndAlerts()
        {
            // Server 1's heartbeat is 20 minutes old and server 2's is 2 minutes old, so 1 is
            // stale and 2, marked state 2, is alive again.
            Servers(new object[] { 1, "1", 20 }, new object[] { 2, "2", 2 });
            using (MainWindow main = new MainWindow())
            {
                // Alerts and automatic dispatch are both on; the next test shows that with both
                // off no state is written.
                OnUi(() => main.Control<CheckBox>("chkIsAlert").Checked = main.Control<CheckBox>("chkIsAutoDispatch").Checked = true);
                DateTime since = DateTime.Now.AddSeconds(-1);
                var slack = Record("slack.log");
                var smtp = Record("smtp.log");

                Call(main.Form, "CheckExistence", DateTime.Now);

                // Worked result: server 1 goes from 1 to 2 with the note 更新停止を検知, and server 2
                // goes from 2 back to 1.
                Assert.Equal("2 更新停止を検知", Scalar("SELECT CONCAT(server_state, ' ', server_note) FROM server_master WHERE server_id = 1"));
                Assert.Equal("1", Scalar("SELECT server_state FROM server_master WHERE server_id = 2"));
                Logged("サーバID[1]利用中止", since);
                Logged("サーバID[2]復帰", since);
                // Both Slack messages may arrive in one read or in two, so the wait lasts until
                // the text holds both ids.
                string messages = slack(text => text.Contains("ID[1]") && text.Contains("ID[2]"));
                Assert.Contains(":fire:サーバID[1]が動作停止しました。再起動してください。", messages);
                Assert.Contains(":heavy_check_mark:サーバID[2]が動作復帰しました。", messages);
                var mails = Mails(smtp(text => Mails(text).Count == 2));
                // The down mail goes to three recipients, one more than the test button's mail,
                // while the recovery mail carries its message as the body.
                Assert.Contains(mails, m => m[1] == "【※※危険※※】【更新革命】サーバID[1]ダウン" && m[0] == "ops.alpha@mail.example, support@service.example, ops.beta@mail.example");
                Assert.Contains(mails, m => m[1] == "【更新革命】サーバID[2]復帰" && m[2] == "サーバID[2]が動作復帰しました。");
            }
        }

        [Fact]
        public void ServerCheckWritesNoStateAndSendsNothingWithBothBoxesUnchecked()
        {
            Servers(new object[] { 1, "1", 20 });
            using (MainWindow main = new MainWindow())
            {
                DateTime since = DateTime.Now.AddSeconds(-1);
                var slack = Record("slack.log");

                Call(main.Form, "CheckExistence", DateTime.Now);

                // The stop is still logged with both boxes unchecked.
                Logged("サーバID[1]利用中止", since);
                Assert.Equal("1", Scalar("SELECT server_state FROM server_master WHERE server_id = 1"));
                // This reader returns at its first read, so it checks that nothing had been
                // appended right after the call.
                Assert.Equal("", slack(text => true));
            }
        }

        [Fact]
        public void ShopCountChangesOnItsOrderDate()
        {
            Servers();
            // Customer due's order date has passed and later's is tomorrow; both start at 1 shop
            // with a pending new count.
            Sql("INSERT INTO customer_master (belmenia_id, belmenia_password, shop_num, change_shop_num, order_date) VALUES ('due', 'pw', 1, 5, @p0), ('later', 'pw', 1, 3, @p1)",
                DateTime.Now.AddMinutes(-1), DateTime.Now.AddDays(1));
            using (MainWindow main = new MainWindow())
            {
                DateTime since = DateTime.Now.AddSeconds(-1);

                Call(main.Form, "ChangeShopNum", DateTime.Now);

                // Worked result: due takes 5 as shop_num, change_shop_num drops to 0 and
                // order_date becomes NULL, which IFNULL turns into the empty last field.
                Assert.Equal("5 0 ", Scalar("SELECT CONCAT_WS(' ', shop_num, change_shop_num, IFNULL(order_date, '')) FROM customer_master WHERE belmenia_id = 'due'"));
                Assert.Equal("1 3", Scalar("SELECT CONCAT_WS(' ', shop_num, change_shop_num) FROM customer_master WHERE belmenia_id = 'later'"));
                Assert.Equal("1⇒5", Logged("契約店舗数変更", since).Detail);
            }
        }

        [Fact]
        public void HourlyReportMailsErrorRatesOverThresholdAndMemory()
        {
            Servers(new object[] { 1, "1", 1 });
            // S1 has 2 E1 errors among 5 rows, a rate of 40 percent; S2's single E2 error has no
            // threshold row.
            Sql("INSERT INTO error_log (sub_content_id, sub_content_name, error_code, error_text) VALUES ('S1', '出品', 'E1', 'タイムアウト'), ('S1', '出品', 'E1', 'タイムアウト'), ('S1', '出品', '0', '正常'), ('S1', '出品', '0', '正常'), ('S1', '出品', '0', '正常'), ('S2', '在庫', 'E2', '認証失敗')");
            // The third column is the mail threshold and the fourth the Slack one, as the expected
            // 30 and 35 show; code 0 has neither, so it gives no line.
            Sql("INSERT INTO kakumei_alert_master VALUES ('S1', 'E1', 30, 35), ('S1', '0', NULL, NULL)");
            using (MainWindow main = new MainWindow())
            {
                OnUi(() => main.Control<CheckBox>("chkIsAlert").Checked = true);
                DateTime since = DateTime.Now.AddSeconds(-1);
                var slack = Record("slack.log");
                var smtp = Record("smtp.log");

                Call(main.Form, "SendReport");

                var mails = Mails(smtp(text => Mails(text).Count == 2));
                string report = "エラー割合の閾値を超過しました\n\n出品[タイムアウト(E1)][2件][40/{0}]" + Environment.NewLine;
                // The first mail carries only the error lines; the second appends each server's
                // id, address, version and memory.
                Assert.Equal(new[] { "support@service.example", "【更新革命】エラーレポート", string.Format(report, 30) }, mails[0]);
                Assert.Equal(new[] { "ops.alpha@mail.example", "【更新革命】エラーレポート", mails[0][2] + "\r\n\r\n1[10.0.0.1] Ver[1.0.0.0] Mem[4096]Bytes" + Environment.NewLine }, mails[1]);
                Assert.Equal(":exclamation:" + string.Format(report, 35), JsonConvert.DeserializeObject<string>(slack(text => text != "")));
                // The S2/E2 pair without a threshold row is logged rather than reported.
                Logged("閾値取得失敗[S2][E2]", since);
            }
        }

        [Fact]
        public void HourlyReportUnderThresholdSendsOnlyTheRegularReport()
        {
            Servers(new object[] { 1, "1", 1 });
            // Worked example: 1 E1 error in 2 rows is 50 percent, equal to the threshold of 50,
            // which does not count as over it. The NULL Slack threshold leaves Slack empty.
            Sql("INSERT INTO error_log (sub_content_id, sub_content_name, error_code, error_text) VALUES ('S1', '出品', 'E1', 'タイムアウト'), ('S1', '出品', '0', '正常')");
            Sql("INSERT INTO kakumei_alert_master VALUES ('S1', 'E1', 50, NULL)");
            using (MainWindow main = new MainWindow())
            {
                OnUi(() => main.Control<CheckBox>("chkIsAlert").Checked = true);
                var slack = Record("slack.log");
                var smtp = Record("smtp.log");

                Call(main.Form, "SendReport");

                var mails = Mails(smtp(text => Mails(text).Count == 1));
                Assert.Equal(new[] { "ops.alpha@mail.example", "【更新革命】定期レポート", "1[10.0.0.1] Ver[1.0.0.0] Mem[4096]Bytes" + Environment.NewLine }, mails[0]);
                Assert.Equal("", slack(text => true));
            }
        }

        [Fact]
        public void LogFilesAreUploaded()
        {
            Servers();
            using (MainWindow main = new MainWindow())
            {
                DateTime since = DateTime.Now.AddSeconds(-1);
                // Ticks make the title unique, so an older run's upload can't match it.
                Log.Output(Log.LogKindInfo, "upload " + since.Ticks, "", false);
                Logged("upload " + since.Ticks, since);

                Call(main.Form, "UploadLogFile");

                Assert.Contains("upload " + since.Ticks, File.ReadAllText(Path.Combine(Run, "ftp/ServerManager/Log/log0.xml")));
            }
        }

        [Fact]
        public void UpdateWaitsForItsDate()
        {
            Servers();
            using (MainWindow main = new MainWindow())
            {
                // A schedule dated tomorrow must not start the update, so no VelroTec.old appears
                // in the working folder.
                File.WriteAllText(Define.UpScheduleSavePath, "<UpSchedule><Version>9.9.9.9</Version><ExecutionDate>" + DateTime.Now.AddDays(1).ToString("s") + "</ExecutionDate></UpSchedule>");
                try
                {
                    Call(main.Form, "VersionUp", DateTime.Now);
                }
                finally
                {
                    // Deleting the schedule in finally keeps it from reaching later tests.
                    File.Delete(Define.UpScheduleSavePath);
                }

                Assert.False(File.Exists("VelroTec.old"));
            }
        }

        [Fact]
        public void SelfUpdateReplacesTheExeAndRestartsIt()
        {
            Servers();
            string dir = Path.Combine(Run, "update");
            string app = Path.Combine(Run, "ftp/ServerManager/App");
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
            // The folder gets a copy of the built program and its config, plus its own HOME, under
            // which the child's log is expected.
            Directory.CreateDirectory(Path.Combine(dir, "home"));
            string built = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string file in Directory.GetFiles(built, "*.dll").Concat(new[] { Path.Combine(built, "VelroTec.exe") }))
            {
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            }
            File.Copy(Path.Combine(Run, "../src/App.config"), Path.Combine(dir, "VelroTec.exe.config"));
            // The FTP exe is the same program plus 16 zero bytes, so the final byte comparison
            // shows that the local exe was replaced.
            File.WriteAllBytes(Path.Combine(app, "VelroTec.exe"), File.ReadAllBytes(Path.Combine(dir, "VelroTec.exe")).Concat(new byte[16]).ToArray());
            string schedule = "<UpSchedule><Version>{0}</Version><ExecutionDate>" + DateTime.Now.AddMinutes(-1).ToString("s") + "</ExecutionDate></UpSchedule>";
            File.WriteAllText(Path.Combine(app, "upschedule.xml"), string.Format(schedule, "9.9.9.9"));
            // The child runs with its own timer still going, so it too starts away from the 5- and
            // 10-minute marks.
            AwayFromMarks();
            ProcessStartInfo start = new ProcessStartInfo("mono", "VelroTec.exe") { WorkingDirectory = dir, UseShellExecute = false };
            start.EnvironmentVariables["HOME"] = Path.Combine(dir, "home");
            Process first = Process.Start(start);
            try
            {
                Until(() => File.Exists(Path.Combine(dir, "VelroTec.old")));
                // the new exe is the same program: its schedule now names its own version
                File.WriteAllText(Path.Combine(app, "upschedule.xml"), string.Format(schedule, "1.0.0.0"));

                Assert.True(first.WaitForExit(30000));
                string log = Path.Combine(dir, "home/VelroTec/Log/log0.xml");
                // Two VelroTec起動 entries, which split the text into three parts, mean that both
                // the first run and the restarted one started.
                Until(() => File.Exists(log) && File.ReadAllText(log).Split(new[] { "VelroTec起動" }, StringSplitOptions.None).Length == 3);
                Assert.Equal(File.ReadAllBytes(Path.Combine(app, "VelroTec.exe")), File.ReadAllBytes(Path.Combine(dir, "VelroTec.exe")));
            }
            finally
            {
                File.Delete(Path.Combine(app, "upschedule.xml"));
                // The restarted process was launched with /up and the first process's id, which is
                // how pkill finds it.
                Process.Start("pkill", "-f \"VelroTec.exe /up " + first.Id + "\"").WaitForExit();
                if (!first.HasExited)
                {
                    first.Kill();
                }
            }
        }
    }
}
