/*
 * Drives the main window's buttons, grid menu and dialogs by calling their private handlers
 * through reflection on the shared UI thread. It then checks the tables, the settings file, the
 * log generations and the record files those handlers leave. Each test first resets the tables
 * with Servers, whose rows hold id, state and minutes since the heartbeat, and which turns each id
 * into a 10.0.0.id address and a userid login. Modal dialogs are answered by Answering, which also
 * checks that exactly as many appeared as answers were given.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using BelmeniaReference;
using Xunit;
using static VelroTec.Tests.Stage;

namespace VelroTec.Tests
{
    /// <summary>
    /// The buttons and right-click menu of the main window, and the dialogs they open.
    /// </summary>
    public class DialogTests
    {
        [Fact]
        public void AddServerIdRefusesBadIdsAndSavesAddsAndDeletes()
        {
            // Server 2 exists beforehand so that adding "2" reaches the already-registered check.
            Servers(new object[] { 1, "1", 1 }, new object[] { 2, "1", 1 });
            FrmAddServerIdDialog dialog = OnUi(() => { FrmAddServerIdDialog form = new FrmAddServerIdDialog(); form.Show(); return form; });
            TextBox id = Get<TextBox>(dialog, "TxtId");
            // Each pair is an input and the one message it must raise: empty, non-numeric, "00"
            // (which parses to zero), an eleven-digit value refused like "1a", and the registered
            // id 2.
            foreach (string[] refused in new[] { new[] { "", "IDを入力してください" }, new[] { "1a", "設定できるのは数値のみです" }, new[] { "00", "ID 0 は無効です" }, new[] { "99999999999", "設定できるのは数値のみです" }, new[] { "2", "すでに登録済みです" } })
            {
                // Answering with one Ok closes the message box and fails if the attempt raised
                // none or more than one.
                Assert.Equal(new[] { refused[1] }, Answering(() => { id.Text = refused[0]; Call(dialog, "BtnAdd_Click"); }, Ok));
            }
            Assert.Equal(new[] { "登録されていないIDです" }, Answering(() => { id.Text = "7"; Call(dialog, "BtnDelete_Click"); }, Ok));

            // The text box still holds "7" from the failed delete, so the first add registers 7;
            // then 2 and 1 are removed and "01" re-adds 1. No Answering wraps this block, so a
            // message box from any step would block the UI thread and hang the test.
            OnUi(() =>
            {
                Call(dialog, "BtnAdd_Click");
                id.Text = "2";
                Call(dialog, "BtnDelete_Click");
                id.Text = "1";
                Call(dialog, "BtnDelete_Click");
                id.Text = "01";
                Call(dialog, "BtnAdd_Click");
                Call(dialog, "BtnSave_Click");
            });

            // Worked result: 2 is gone, while 1 (back through "01") and 7 are both saved with
            // state 1, giving "1:1 7:1".
            Assert.Equal("1:1 7:1", Scalar("SELECT GROUP_CONCAT(server_id, ':', server_state ORDER BY server_id SEPARATOR ' ') FROM server_master"));
            Assert.True(dialog.IsDisposed);
        }

        [Fact]
        public void DispatchCountsAreSavedToSettings()
        {
            Servers(new object[] { 1, "1", 1 }, new object[] { 3, "1", 1 });
            // Removing the settings file leaves only what this test saves in it.
            System.IO.File.Delete(Define.SettingSavePath);
            FrmAddServerIdDialog dialog = OnUi(() => { FrmAddServerIdDialog form = new FrmAddServerIdDialog(); form.Show(); return form; });
            OnUi(() => Get<TextBox>(dialog, "TxtId").Text = "4");
            OnUi(() => Call(dialog, "BtnAdd_Click"));

            // The counts dialog is modal, so its grid is edited inside the answer, which must
            // close the dialog itself after saving.
            Answering(() => Call(dialog, "btnChangeDispachNum_Click"), Ok, counts =>
            {
                DataGridView grid = Get<DataGridView>(counts, "dgvIdNumList");
                // Id 4 is listed even though the add dialog was never saved.
                Assert.Equal(new[] { "1", "3", "4" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));
                // Both the eleven-digit count and the negative count are expected back as 0, while
                // "5" is kept.
                grid.Rows[0].Cells[1].Value = "99999999999";
                grid.Rows[1].Cells[1].Value = "5";
                grid.Rows[2].Cells[1].Value = "-1";
                Call(counts, "BtnSave_Click");
                counts.Close();
            });
            OnUi(() => dialog.Dispose());

            Assert.Equal(new[] { "1:0", "3:5", "4:0" }, SettingsFileAccess.GetSettingsFromXml().Select(s => s.ServerID + ":" + s.DispatchNum));
            // Server 4 reaches server_master with state 1 although the add dialog's BtnSave_Click
            // never ran.
            Assert.Equal("1", Scalar("SELECT server_state FROM server_master WHERE server_id = 4"));
        }

        [Fact]
        public void DispatchMovesValidShopsToTheLeastLoadedRunningServerAndClearsInvalidOnes()
        {
            // Servers 1 and 2 run (state "1") and server 3 is stopped. Customer x has an empty
            // password, shop 5 names no customer, shop 6 has an empty id, and shop 2 starts
            // unassigned on server 0.
            Servers(new object[] { 1, "1", 1 }, new object[] { 2, "1", 1 }, new object[] { 3, "0", 1 });
            Sql("INSERT INTO customer_master (belmenia_id, belmenia_password) VALUES ('a', 'pw'), ('b', 'pw'), ('c', 'pw'), ('x', '')");
            Sql("INSERT INTO shop_master (shop_id, belmenia_id, server_id) VALUES (1, 'a', 1), (2, 'b', 0), (3, 'c', 3), (4, 'x', 1), (5, 'none', 2), (6, '', 0)");
            using (MainWindow main = new MainWindow())
            {
                OnUi(() => Call(main.Form, "BtnDispatch_Click"));

                // Worked result: shops 4, 5 and 6 are cleared to 0, shops 1 and 3 end on server 1
                // and shop 2 on server 2. The stopped server 3 loses shop 3, and the one-each tie
                // falls to server 1.
                Assert.Equal("1:1 2:2 3:1 4:0 5:0 6:0", Scalar("SELECT GROUP_CONCAT(shop_id, ':', server_id ORDER BY shop_id SEPARATOR ' ') FROM shop_master"));
                // The grid's ShopNum column is refreshed to the new counts 2, 1 and 0.
                OnUi(() => Assert.Equal(new object[] { 2, 1, 0 }, main.Control<DataGridView>("DgvServerList").Rows.Cast<DataGridViewRow>().Select(r => r.Cells["ShopNum"].Value)));
            }
        }

        [Fact]
        public void DispatchWithNoRunningServerLeavesValidShopsWhereTheyAre()
        {
            // The only server has state "2", so none counts as running.
            Servers(new object[] { 1, "2", 1 });
            Sql("INSERT INTO customer_master (belmenia_id, belmenia_password) VALUES ('a', 'pw')");
            Sql("INSERT INTO shop_master (shop_id, belmenia_id, server_id) VALUES (1, 'a', 1), (2, 'b', 1)");
            using (MainWindow main = new MainWindow())
            {
                OnUi(() => Call(main.Form, "BtnDispatch_Click"));

                // Shop 1 stays on server 1 for want of a target, while shop 2, whose customer b is
                // missing, is still cleared to 0.
                Assert.Equal("1:1 2:0", Scalar("SELECT GROUP_CONCAT(shop_id, ':', server_id ORDER BY shop_id SEPARATOR ' ') FROM shop_master"));
            }
        }

        [Fact]
        public void ShopListShowsOneServersShopsOrAll()
        {
            Servers(new object[] { 1, "1", 1 }, new object[] { 2, "1", 1 });
            Sql("INSERT INTO shop_master (shop_id, belmenia_id, server_id) VALUES (1, 'a', 1), (2, 'b', 2), (3, 'c', 1)");
            using (MainWindow main = new MainWindow())
            {
                // Column 1 holds the shop's belmenia id and column 2 its server id.
                Func<Form, string> shops = list => string.Join(" ", Get<DataGridView>(list, "DgvShopList").Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].Value + ":" + r.Cells[2].Value));
                string one = null, all = null;

                // Row 0 is server 1, so only shops a and c are expected there; the all-shops
                // button adds b.
                Answering(() => { Select(main, 0); Call(main.Form, "SmiShowShopList_Click"); }, list => { one = shops(list); list.Close(); });
                Answering(() => Call(main.Form, "BtnShowAllShop_Click"), list => { all = shops(list); list.Close(); });

                Assert.Equal("a:1 c:1", one);
                Assert.Equal("a:1 b:2 c:1", all);
            }
        }

        [Fact]
        public void EditSavesTheServerAndLogsTheStateChangeAndDeleteAsksFirst()
        {
            Servers(new object[] { 1, "1", 1 }, new object[] { 2, "1", 1 });
            using (MainWindow main = new MainWindow())
            {
                // The time is taken a second early so that Logged accepts the entry written by the
                // commit.
                DateTime since = DateTime.Now.AddSeconds(-1);
                Answering(() => { Select(main, 0); Call(main.Form, "SmiEdit_Click"); }, edit =>
                {
                    Get<TextBox>(edit, "TxtIpAddress").Text = "10.1.1.1";
                    Get<TextBox>(edit, "TxtNote").Text = "メモ";
                    // Stop is stored as server_state 0, and the log detail records the change as
                    // old⇒new, here 1⇒0.
                    Get<ComboBox>(edit, "CmbStatus").SelectedValue = CommonDefine.ServerStatusStop;
                    Call(edit, "BtnCommit_Click");
                });

                Assert.Equal("10.1.1.1 0 メモ", Scalar("SELECT CONCAT_WS(' ', ip_address, server_state, server_note) FROM server_master WHERE server_id = 1"));
                Assert.Equal("1⇒0", Logged("ステータス変更", since).Detail);
                OnUi(() => Assert.Equal(CommonDefine.ServerStatusStopStr, main.Control<DataGridView>("DgvServerList").Rows[0].Cells["Status"].Value));

                // Row 1 is server 2; cancelling the confirmation must leave both rows in the
                // table.
                Assert.Equal(new[] { "サーバID[2]を削除します\r\nよろしいですか?" }, Answering(() => { Select(main, 1); Call(main.Form, "SmiDelete_Click"); }, Cancel));
                Assert.Equal("2", Scalar("SELECT COUNT(*) FROM server_master"));
                // This second delete relies on row 1 still being selected after the cancelled one.
                Answering(() => Call(main.Form, "SmiDelete_Click"), Ok);
                Assert.Equal("1", Scalar("SELECT GROUP_CONCAT(server_id) FROM server_master"));
            }
        }

        [Fact]
        public void RemoteDesktopControlPanelAndIdPassUseTheSelectedServer()
        {
            // Only server 1 gets a control-panel URL; server 2's is stored as an empty string.
            Servers(new object[] { 1, "1", 1, "http://127.0.0.1:8180/panel" }, new object[] { 2, "1", 1 });
            using (MainWindow main = new MainWindow())
            {
                // Both record readers are taken before the calls, so they read only what is
                // appended afterwards.
                var mstsc = Record("mstsc.log");
                var browser = Record("browser.log");
                string[] idPass = null;

                OnUi(() =>
                {
                    Select(main, 0);
                    Call(main.Form, "SmiOpenRemoteDeskTop_Click");
                    Call(main.Form, "SmiJumpToControlPanel_Click");
                });
                Answering(() => Call(main.Form, "SmiConfirmIdPass_Click"), confirm =>
                {
                    idPass = new[] { Get<TextBox>(confirm, "TxtLoginId").Text, Get<TextBox>(confirm, "TxtPassword").Text };
                    Call(confirm, "BtnClose_Click");
                });

                Assert.Equal("/v:10.0.0.1\n", mstsc(text => text != ""));
                Assert.Equal("http://127.0.0.1:8180/panel\n", browser(text => text != ""));
                Assert.Equal(new[] { "user1", "pw" }, idPass);
                // Selecting server 2, whose URL is empty, raises a message instead.
                Assert.Equal(new[] { "URLが未設定です" }, Answering(() => { Select(main, 1); Call(main.Form, "SmiJumpToControlPanel_Click"); }, Ok));
            }
        }

        [Fact]
        public void LogViewShowsEachGenerationNewestFirst()
        {
            Servers();
            Generations("second generation");
            using (MainWindow main = new MainWindow())
            {
                DateTime since = DateTime.Now.AddSeconds(-1);
                Log.Output(Log.LogKindInfo, "older", "", false);
                Log.Output(Log.LogKindError, "newer", "detail", false);
                Logged("newer", since);
                string first = null, second = null;

                Answering(() => Call(main.Form, "BtnLogView_Click"), view =>
                {
                    first = Get<RichTextBox>(view, "RtbLog").Text;
                    // RdoLog2 shows the next older generation, the log1 file that Generations
                    // wrote, which holds none of today's entries.
                    Get<RadioButton>(view, "RdoLog2").Checked = true;
                    second = Get<RichTextBox>(view, "RtbLog").Text;
                    view.Close();
                });

                Assert.True(first.IndexOf("newer") < first.IndexOf("older"));
                // An error entry names its kind as エラー and lists the calling method, here this
                // test, under 関数名.
                Assert.Contains("【種別】エラー\r\n【関数名】\r\nLogViewShowsEachGenerationNewestFirst", first);
                Assert.Contains("second generation", second);
                Assert.DoesNotContain("newer", second);
            }
        }

        [Fact]
        public void FullLogIsRotatedIntoTheOlderGenerations()
        {
            Servers();
            Generations("generation 1", "generation 2", "generation 3");
            using (MainWindow main = new MainWindow())
            {
                DateTime since = DateTime.Now.AddSeconds(-1);
                // One entry whose detail is LotateSize characters long brings log0 to the rotation
                // size.
                Log.Output(Log.LogKindInfo, "fill", new string('x', (int)Log.LotateSize), false);
                // Waiting for this entry before writing "after" keeps the two in separate writes,
                // so "after" becomes the only entry of a fresh log0.
                Logged("fill", since);

                Log.Output(Log.LogKindInfo, "after", "", false);

                Logged("after", since);
                // Generation i is the log file with i before ".xml"; titles joins that file's
                // entry titles in order.
                Func<int, string> titles = i => string.Join(" ", LogFileAccess.GetLogFromXml(Define.LogSavePath.Replace(".xml", i + ".xml")).Select(l => l.Title));
                Assert.Equal("after", titles(0));
                // Log1 holds the full generation, which also has the entries written at start
                // before fill; each older file moved down one place.
                Assert.EndsWith("fill", titles(1));
                Assert.Equal("generation 1", titles(2));
                Assert.Equal("generation 2", titles(3));
            }
        }

        [Fact]
        public void TestButtonsSendSlackAndMail()
        {
            Servers();
            using (MainWindow main = new MainWindow())
            {
                var slack = Record("slack.log");
                var smtp = Record("smtp.log");

                OnUi(() => Call(main.Form, "btnTestSlack_Click"));
                Assert.Equal(new[] { "メール送信しました。受信確認してください" }, Answering(() => Call(main.Form, "btnTestMail_Click"), Ok));

                // The Slack record holds the payload as a JSON string.
                Assert.Equal("\":sparkles:Slack通知テスト\"\n", slack(text => text != ""));
                var mails = Mails(smtp(text => Mails(text).Count == 2));
                // The first mail goes to two recipients and the second to one; Mails decodes the
                // Base64 body.
                Assert.Equal("ops.alpha@mail.example, support@service.example", mails[0][0]);
                Assert.Equal(new[] { "ops.alpha@mail.example", "【更新革命】メール送信(1件)テスト", "メール送信テストです。" }, mails[1]);
            }
        }

        [Fact]
        public void ClosingAsksOnlyDuringWorkAndAbortKeepsTheWindowOpen()
        {
            Servers();
            using (MainWindow main = new MainWindow())
            {
                DateTime since = DateTime.Now.AddSeconds(-1);
                // workStatus 1 marks work in progress, which makes closing ask first.
                Set(main.Form, "workStatus", 1);
                FormClosingEventArgs abort = new FormClosingEventArgs(CloseReason.UserClosing, false);
                FormClosingEventArgs ignore = new FormClosingEventArgs(CloseReason.UserClosing, false);

                // Abort cancels the close, which keeps the window open, and is logged as a manual
                // end.
                Answering(() => Call(main.Form, "Main_FormClosing", null, abort), form => form.DialogResult = DialogResult.Abort);
                Logged("手動で終了されました", since);
                // A Retry answer is followed by a second question; Ignore then lets the close
                // proceed, so Cancel stays false.
                Answering(() => Call(main.Form, "Main_FormClosing", null, ignore), form => form.DialogResult = DialogResult.Retry, form => form.DialogResult = DialogResult.Ignore);

                Assert.True(abort.Cancel);
                Assert.False(ignore.Cancel);
                // The next tick after an abort sets workStatus to -1.
                Call(main.Form, "MainLoop", (object)null);
                Assert.Equal(-1, Get<int>(main.Form, "workStatus"));

                // a finished tick leaves no work running
                Set(main.Form, "workStatus", 0);
                Call(main.Form, "MainLoop", (object)null);
                // With no answers given, Answering passes only if closing opens no dialog.
                Answering(() => Call(main.Form, "Main_FormClosing", null, new FormClosingEventArgs(CloseReason.UserClosing, false)));
            }
        }

        /// <summary>
        /// Before the window starts: an empty log0, and one entry in each older generation given.
        /// </summary>
        private static void Generations(params string[] titles)
        {
            // Deleting log0 gives the window a fresh current log. Title i goes to generation i +
            // 1, so the titles fill log1 onward.
            System.IO.File.Delete(Define.LogSavePath.Replace(".xml", "0.xml"));
            for (int i = 0; i < titles.Length; i++)
            {
                LogFileAccess.SetLogToXml(new System.Collections.Generic.List<LogData> { new LogData { Title = titles[i] } }, Define.LogSavePath.Replace(".xml", (i + 1) + ".xml"));
            }
        }

        private static void Select(MainWindow main, int row)
        {
            DataGridView grid = main.Control<DataGridView>("DgvServerList");
            // Clearing first leaves exactly one selected row for the menu handlers to read.
            grid.ClearSelection();
            grid.Rows[row].Selected = true;
        }
    }
}
