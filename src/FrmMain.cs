/*
 * Watches a set of registered servers from one window. On load it creates folders, starts a
 * log-writing loop, builds the grid's table and loads shop, customer and server records, then
 * starts a one-second System.Threading.Timer. Each tick runs its per-minute work only when the
 * minute value changes. On minutes divisible by Define.Interval it reloads the data, marks each
 * server running or aborted from its UpdateDate, may write states back and reassign shops, applies
 * due shop-count changes, and sends reports and logs. Every fifth minute it fetches an update
 * schedule that can make the program replace and restart itself. The timer, the log loop, the
 * label updater and the closing handler share workStatus.
 */
using BelmeniaReference;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace VelroTec
{
    public partial class FrmMain : Form
    {
        #region 定数宣言

        /// <summary>
        /// Values held in workStatus: 0 between ticks, 1 while a timer tick owns the work, -1 once
        /// shutdown has begun. Nothing sets -1 back to another value, and -1 ends the log loop and
        /// stops label updates.
        /// </summary>
        private const int StatusWaiting = 0;
        private const int StatusWorking = 1; // 作業中
        private const int StatusClosing = -1; // 終了中

        #endregion 定数宣言

        #region プロパティ宣言

        #endregion プロパティ宣言

        #region 変数宣言

        /// <summary>
        /// Created once in BgwTimerCheck_DoWork with due time 0 and period 1000 ms, so MainLoop
        /// runs on thread-pool threads. Keeping it in a field keeps the timer referenced so it is
        /// not collected and stopped.
        /// </summary>
        private System.Threading.Timer mainTimer = null;

        /// <summary>
        /// InitializeComponent assigns these controls and attaches the handlers below, so renaming
        /// a handler also means changing the designer file.
        /// </summary>
        private DataGridView DgvServerList;
        private Button BtnLogView;
        private BackgroundWorker BgwTimerCheck;
        private ContextMenuStrip CmsRightClick;
        private ToolStripMenuItem SmiDelete;
        private ToolStripMenuItem SmiOpenRemoteDeskTop;
        private ToolStripMenuItem SmiJumpToControlPanel;
        private ToolStripMenuItem SmiConfirmIdPass;
        private ToolStripMenuItem SmiShowShopList;
        private Label LblAnotation;
        private ToolStripMenuItem SmiEdit;
        private Button BtnDispatch;
        private Button BtnSetting;
        private Label LblNoRegistShopNum;
        private Button BtnShowAllShop;
        private BackgroundWorker BgwLogWrite;
        private BackgroundWorker BgwLoading;
        /// <summary>
        /// Docked to fill the whole client area. BgwLoading_ProgressChanged shows it over the grid
        /// during the first load.
        /// </summary>
        public PictureBox PicLoading;
        private Label LblVersion;
        private Button btnTestSlack;
        /// <summary>
        /// Read from the timer thread in CheckExistence. When it is unchecked, state changes stay
        /// in memory only and no shop dispatch runs on the periodic check.
        /// </summary>
        private CheckBox chkIsAutoDispatch;
        /// <summary>
        /// Controls all alert mail and Slack messages in CheckExistence, and whether SendReport
        /// sends anything at all.
        /// </summary>
        private CheckBox chkIsAlert;
        private Button btnTestMail;

        /// <summary>
        /// diff is the milliseconds already elapsed in the current Interval-minute window, and wait
        /// is the seconds left until the next window starts. With an Interval of 5 at 12:03:20,
        /// diff = 3*60000 + 20000 = 200000 and wait = (300000 - 200000) / 1000 = 100.
        /// </summary>
        private int diff = 0;
        private int wait = 0;

        /// <summary>
        /// The time the next server check is due. NullDate means it has not been computed yet,
        /// which MainLoop handles on its first tick. CheckExistence and ChangeShopNum receive it as
        /// the reference time.
        /// </summary>
        private DateTime executeTime = CommonDefine.NullDate;

        /// <summary>
        /// The grid's DataSource. Main_Load creates its columns, and ChangeCellColor and the
        /// context-menu handlers read cells by these column names.
        /// </summary>
        private DataTable serverListDt = new DataTable();

        /// <summary>
        /// Rebuilt by every GetDataFromDB, keyed by ServerID. A duplicate ServerID makes Add throw;
        /// the catch there logs it and the remaining servers are not added to the table. SmiEdit
        /// and SmiConfirmIdPass look up the selected row's ID here.
        /// </summary>
        private Dictionary<int, ServerMasterEntity> serverDic = new Dictionary<int, ServerMasterEntity>();

        /// <summary>
        /// Replaced on each GetDataFromDB. ChangeShopNum edits these objects in place and writes
        /// each changed one back.
        /// </summary>
        private List<CustomerMasterEntity> customerList = new List<CustomerMasterEntity>();

        private List<ShopMasterEntity> shopList = new List<ShopMasterEntity>();

        /// <summary>
        /// Replaced on each GetDataFromDB and again after each server write in CheckExistence.
        /// DispatchShops reads running servers from this list.
        /// </summary>
        private List<ServerMasterEntity> serverList = new List<ServerMasterEntity>();

        /// <summary>
        /// Changed with Interlocked.CompareExchange in MainLoop, and assigned directly by VersionUp
        /// and Main_FormClosing.
        /// </summary>
        private int workStatus = StatusWaiting;

        //確認時刻格納用
        private int oldMin = -1;

        #endregion 変数宣言

        #region コンストラクタ

        public FrmMain()
        {
            InitializeComponent();
        }

        #endregion コンストラクタ

        #region イベント制御

        /// <summary>
        /// Runs once on the UI thread. If the framework check fails, only a message box appears: no
        /// database setup, workers, table or timer are started.
        /// </summary>
        private void Main_Load(object sender, EventArgs e)
        {
            // ディレクトリ作成
            foreach (string dir in Define.DirList)
            {
                // Folders are created before anything else so that the log, version and schedule
                // files written later have a place to go.
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
            }

            // .NET Framework確認
            string frameWorkVer = FrameworkUtil.GetFrameworkVersion();
            // Only a version string that contains "4.8" passes.
            if (!frameWorkVer.Contains("4.8"))
            {
                MessageBox.Show(".NET Framework4.8以上が必要です");
            }
            else
            {
                // 初期化(mysql5.7用に文字コード変更)
                DBAccess.Initialize();

                // ドメインファイルを落としとく
                using (FtpAccess ftpAcs = new FtpAccess())
                {
                    // Runs once, synchronously, before any worker starts. The using block disposes
                    // the FtpAccess afterwards.
                    ftpAcs.GetDairitenIdList();
                }

                // The log writer starts before the loading and timer workers, so entries queued by
                // their startup steps are written to file.
                BgwLogWrite.RunWorkerAsync();

                // 名列名追加
                serverListDt = new DataTable();
                // The columns are added in this order, which fixes indexes 0 to 9 used for widths
                // and headers below. The Rows.Add in GetDataFromDB passes its values in the same
                // order.
                serverListDt.Columns.Add("ServerId", Type.GetType("System.Int32"));
                serverListDt.Columns.Add("ShopNum", Type.GetType("System.Int32"));
                serverListDt.Columns.Add("IP", Type.GetType("System.String"));
                serverListDt.Columns.Add("UserId", Type.GetType("System.String"));
                serverListDt.Columns.Add("UserPass", Type.GetType("System.String"));
                serverListDt.Columns.Add("ControlPanelUrl", Type.GetType("System.String"));
                serverListDt.Columns.Add("Status", Type.GetType("System.String"));
                serverListDt.Columns.Add("Note", Type.GetType("System.String"));
                serverListDt.Columns.Add("RegistDate", Type.GetType("System.DateTime"));
                serverListDt.Columns.Add("UpdateDate", Type.GetType("System.DateTime"));

                // 名列名表示
                DgvServerList.DataSource = serverListDt;
                DgvServerList.RowHeadersVisible = false;
                DgvServerList.ColumnHeadersVisible = true;

                // Columns are addressed by index, so these settings depend on the Add order above.
                DgvServerList.Columns[0].Width = 25;
                DgvServerList.Columns[0].HeaderText = "ID";
                DgvServerList.Columns[1].Width = 50;
                DgvServerList.Columns[1].HeaderText = "登録数";
                DgvServerList.Columns[2].Width = 100;
                DgvServerList.Columns[2].HeaderText = "サーバIP";
                DgvServerList.Columns[3].Width = 100;
                DgvServerList.Columns[3].HeaderText = "ID";
                // The ID, password and URL columns are hidden, but they stay in the table;
                // SmiJumpToControlPanel still reads the ControlPanelUrl cell of the selected row.
                DgvServerList.Columns[3].Visible = false;
                DgvServerList.Columns[4].Width = 100;
                DgvServerList.Columns[4].HeaderText = "PASS";
                DgvServerList.Columns[4].Visible = false;
                DgvServerList.Columns[5].Width = 150;
                DgvServerList.Columns[5].HeaderText = "コントロールパネルURL";
                DgvServerList.Columns[5].Visible = false;
                DgvServerList.Columns[6].Width = 100;
                DgvServerList.Columns[6].HeaderText = "状態";
                DgvServerList.Columns[7].Width = 200;
                DgvServerList.Columns[7].HeaderText = "備考";

                DgvServerList.Columns[8].Width = 100;
                DgvServerList.Columns[8].HeaderText = "登録日";
                DgvServerList.Columns[9].Width = 100;
                DgvServerList.Columns[9].HeaderText = "更新日";

                // ドメイン生成時にSSL証明書エラーが出るためプロトコル追加
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                // Loading starts only after the grid is bound, so the rows GetDataFromDB adds
                // appear directly in the grid.
                BgwLoading.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Runs on a worker thread. Progress 0 shows the overlay, GetDataFromDB fills the table on
        /// the UI thread, and only then does the timer worker start, so the first tick already sees
        /// loaded data.
        /// </summary>
        private void BgwLoading_DoWork(object sender, DoWorkEventArgs e)
        {
            BgwLoading.ReportProgress(0);

            // Invoke inside GetDataFromDB blocks this worker until the UI thread has finished the
            // whole load.
            GetDataFromDB();

            BgwTimerCheck.RunWorkerAsync();

            BgwLoading.ReportProgress(100);
        }

        /// <summary>
        /// Raised on the UI thread. Only the values 0 (show overlay) and 100 (hide it) are
        /// reported.
        /// </summary>
        private void BgwLoading_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 0)
            {
                PicLoading.Visible = true;
                // PicLoading is added to Controls last, which puts it at the back of the z-order;
                // BringToFront is what makes it cover the grid and buttons.
                PicLoading.BringToFront();
            }
            if (e.ProgressPercentage == 100)
            {
                PicLoading.Visible = false;
            }
        }

        #endregion イベント制御

        #region 一般メソッド

        /// <summary>
        /// The whole body runs through Invoke, so the remote reads happen on the UI thread and
        /// every caller, including the timer thread, waits until the table, serverDic, the lists
        /// and the label are updated. Called from the UI thread it runs directly.
        /// </summary>
        private void GetDataFromDB()
        {
            this.Invoke(new MethodInvoker(() =>
            {
                try
                {
                    // Lets pending window messages, such as painting the overlay, be handled
                    // before the blocking reads.
                    Application.DoEvents();

                    if (serverListDt.Rows.Count > 0)
                    {
                        serverListDt.Clear();
                    }

                    // allShopNum counts every shop. useShopNum adds up the shops whose ServerID
                    // matches a listed server, so shops pointing to no listed server, including ID
                    // 0, count as unregistered.
                    shopList = PhpAccess.FindShopMaster();

                    int allShopNum = shopList.Count;
                    int useShopNum = 0;

                    customerList = PhpAccess.FindCustomerMaster();

                    serverList = PhpAccess.FindServerMaster();

                    serverDic = new Dictionary<int, ServerMasterEntity>();

                    // For each server the whole shop list is scanned, so the cost grows with
                    // servers times shops.
                    foreach (ServerMasterEntity serverEntity in serverList)
                    {
                        // Add throws on a repeated ServerID, which ends the loop through the catch
                        // below.
                        serverDic.Add(serverEntity.ServerID, serverEntity);

                        List<ShopMasterEntity> serverShopList = new List<ShopMasterEntity>();

                        foreach (ShopMasterEntity shopEntity in shopList)
                        {
                            if (shopEntity.ServerID == serverEntity.ServerID)
                            {
                                serverShopList.Add(shopEntity);
                            }
                        }

                        useShopNum += serverShopList.Count;

                        // Any ServerState other than the three known values leaves the text empty,
                        // and ChangeCellColor then gives that row no colour.
                        string stateStr = "";

                        if (serverEntity.ServerState == CommonDefine.ServerStatusStop)
                        {
                            stateStr = CommonDefine.ServerStatusStopStr;
                        }
                        else if (serverEntity.ServerState == CommonDefine.ServerStatusMove)
                        {
                            stateStr = CommonDefine.ServerStatusMoveStr;
                        }
                        else if (serverEntity.ServerState == CommonDefine.ServerStatusAbort)
                        {
                            stateStr = CommonDefine.ServerStatusAbortStr;
                        }

                        // The value order must match the column order set in Main_Load.
                        serverListDt.Rows.Add(new object[] {
                    serverEntity.ServerID,
                    serverShopList.Count,
                    serverEntity.IPAddress,
                    serverEntity.UserID,
                    serverEntity.UserPassword,
                    serverEntity.ControlPanelUrl,
                    stateStr,
                    serverEntity.ServerNote,
                    serverEntity.RegistDate,
                    serverEntity.UpdateDate});

                        // Handles queued window messages after each row so the window keeps
                        // repainting during a long load.
                        Application.DoEvents();
                    }


                    // 店舗登録漏れがあるか確認
                    if (useShopNum < allShopNum)
                    {
                        // Shown only when fewer shops were matched than exist. For example, 120
                        // shops with 110 matched shows a count of 10.
                        LblNoRegistShopNum.Visible = true;
                        LblNoRegistShopNum.Text = "未登録店舗:" + (allShopNum - useShopNum).ToString() + "件";
                    }
                    else
                    {
                        LblNoRegistShopNum.Visible = false;
                    }

                    // Clearing and refilling the table rebuilds the grid rows and drops their
                    // styles, so the status colours are applied again after every load.
                    ChangeCellColor();
                }
                catch (Exception ex)
                {
                    // Errors are only logged. The table may be left with only the rows added
                    // before the failure.
                    Log.Output(Log.LogKindError, "サーバ一覧更新時にエラー発生", ex.ToString(), false);
                }
            }));
        }

        /// <summary>
        /// Colours each row by its Status text: stopped gray, running blue, aborted red. Rows with
        /// other text keep the default colour. rowCount follows the foreach order, so
        /// Rows[rowCount] is the same row as row.
        /// </summary>
        private void ChangeCellColor()
        {
            try
            {
                int rowCount = 0;

                foreach (DataGridViewRow row in DgvServerList.Rows)
                {
                    if (row.Cells["Status"].Value.ToString() == CommonDefine.ServerStatusStopStr)
                    {
                        DgvServerList.Rows[rowCount].DefaultCellStyle.BackColor = Color.Gray;
                    }

                    if (row.Cells["Status"].Value.ToString() == CommonDefine.ServerStatusMoveStr)
                    {
                        DgvServerList.Rows[rowCount].DefaultCellStyle.BackColor = Color.Blue;
                    }

                    if (row.Cells["Status"].Value.ToString() == CommonDefine.ServerStatusAbortStr)
                    {
                        DgvServerList.Rows[rowCount].DefaultCellStyle.BackColor = Color.Red;
                    }

                    rowCount++;
                }

                // Makes the selection colours equal the row's own colours, so a selected row still
                // shows its status colour instead of the standard highlight.
                foreach (DataGridViewRow row in DgvServerList.SelectedRows)
                {
                    row.DefaultCellStyle.SelectionBackColor = row.DefaultCellStyle.BackColor;
                    row.DefaultCellStyle.SelectionForeColor = row.DefaultCellStyle.ForeColor;
                }
            }
            catch (Exception ex)
            {
                Log.Output(Log.LogKindError, "セル色変更時にエラー発生", ex.ToString(), false);
            }
        }

        /// <summary>
        /// Repeats the selection-colour copy each time the selection moves, for the newly selected
        /// row.
        /// </summary>
        private void DgvServerList_SelectionChanged(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in DgvServerList.SelectedRows)
            {
                row.DefaultCellStyle.SelectionBackColor = row.DefaultCellStyle.BackColor;
                row.DefaultCellStyle.SelectionForeColor = row.DefaultCellStyle.ForeColor;
            }
        }

        /// <summary>
        /// Sorting by a header reorders the bound rows, so the colours are applied again.
        /// </summary>
        private void DgvServerList_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            ChangeCellColor();
        }

        /// <summary>
        /// Runs once on a worker thread after the first load. It logs the start, publishes this
        /// build's version, fetches the update schedule, and then starts the timer; DoWork returns
        /// while the timer keeps firing.
        /// </summary>
        private void BgwTimerCheck_DoWork(object sender, DoWorkEventArgs e)
        {
            Log.Output(Log.LogKindInfo, "VelroTec起動", "", false);

            // バージョンアップ確認
            UploadVersionFile();

            DownloadUpScheduleFile();

            // 起動したら1秒で動かす
            mainTimer = new System.Threading.Timer(MainLoop, null, 0, 1000);
        }

        /// <summary>
        /// Called every second on a pool thread, and a slow tick can overlap the next one. A tick
        /// that finds workStatus not waiting gets working == false but still runs the body. Only
        /// the tick that set workStatus to working resets it.
        /// </summary>
        private void MainLoop(object prmObject)
        {
            bool working = false;
            try
            {
                // 待機中なら作業中にする(終了中はそのまま)
                working = Interlocked.CompareExchange(ref workStatus, StatusWorking, StatusWaiting) == StatusWaiting;

                // サーバをチェックすべき時刻が未設定なら
                // サーバをチェックすべき時刻を計算しなおし
                if (DateTime.Compare(executeTime, CommonDefine.NullDate) == 0)
                {
                    // On the first tick, executeTime is set to the start of the next Interval
                    // window. With an Interval of 5 at 12:03:20, wait is 100 and executeTime
                    // becomes 12:05:00.
                    diff = ((DateTime.Now.Minute % Define.Interval) * 60 * 1000) + (DateTime.Now.Second * 1000);
                    wait = ((Define.Interval * 60 * 1000) - diff) / 1000;

                    executeTime = DateTime.Now.AddSeconds(wait);
                }

                //現在時刻を取得
                DateTime dt = DateTime.Now;

                //時刻を確認して、前回確認した時刻から1分経過していたら実行
                if (dt.Minute != oldMin)
                {
                    // Because the timer fires about sixty times a minute, storing the minute makes
                    // the block below run once per minute value.
                    oldMin = dt.Minute;

                    //指定分の時間が「0」の時は更新する。
                    if (dt.Minute % Define.Interval == 0)
                    {
                        // 文字を変更
                        ChangeAnotation(0);

                        //サーバの生存確認
                        CheckExistence(executeTime);

                        //契約データ店舗数を変更
                        ChangeShopNum(executeTime);

                        // 毎時0分時はレポートを送信
                        if (dt.Minute == 0)
                        {
                            // The report is sent on its own thread so slow mail or Slack calls do
                            // not hold up this tick. Minute 0 is a multiple of every Interval, so
                            // this runs at each full hour.
                            Thread reportThread = new Thread(() =>
                            {
                                SendReport();
                            });
                            reportThread.Start();
                        }

                        // ログファイルアップロード
                        Thread uploadLogThread = new Thread(() =>
                        {
                            // Log upload also runs on its own thread, once per Interval window.
                            UploadLogFile();
                        });
                        // Neither thread is joined; they run independently of workStatus.
                        uploadLogThread.Start();

                        // サーバをチェックすべき時刻を計算しなおし
                        diff = ((DateTime.Now.Minute % Define.Interval) * 60 * 1000) + (DateTime.Now.Second * 1000);
                        // Recomputed right after the check, so executeTime moves to the next
                        // window. With an Interval of 5, a check ending at 12:05:03 gives diff =
                        // 3000, wait = 297 and executeTime = 12:10:00.
                        wait = ((Define.Interval * 60 * 1000) - diff) / 1000;

                        executeTime = DateTime.Now.AddSeconds(wait);
                    }

                    // 5分毎にバージョンアップサーバから情報取得
                    if (dt.Minute % 5 == 0)
                    {
                        // スケジュールファイル落とす
                        DownloadUpScheduleFile();
                    }

                    // .exeバージョンアップ実施
                    VersionUp(dt);
                }

                // サーバをチェックするべき時刻が来てなかったら次回までの時間を表示
                if (DateTime.Compare(executeTime, DateTime.Now) > 0)
                {
                    // Updates the countdown on every tick while the due time is still ahead. For
                    // 12:08:15 with an Interval of 5: diff = 195000 and wait = 105.
                    diff = ((DateTime.Now.Minute % Define.Interval) * 60 * 1000) + (DateTime.Now.Second * 1000);
                    wait = ((Define.Interval * 60 * 1000) - diff) / 1000;
                }

                // diff is always below a full interval, so wait here is at least 1 and the
                // countdown form of the label is shown. The fetching text comes from the
                // ChangeAnotation(0) call before the check.
                ChangeAnotation(wait);
            }
            catch (Exception ex)
            {
                // The exception is only logged, so the timer keeps firing and the next tick tries
                // again.
                Log.Output(Log.LogKindError, "メインタイマーでエラー発生", ex.ToString(), false);
            }
            finally
            {
                // 作業中にした回だけ待機中に戻す
                if (working)
                {
                    // The status goes back to waiting only if it is still working, so a closing
                    // status set during the tick by VersionUp or Main_FormClosing is kept.
                    Interlocked.CompareExchange(ref workStatus, StatusWaiting, StatusWorking);
                }
            }
        }

        /// <summary>
        /// prmDate is the scheduled check time (executeTime). A server counts as running if its
        /// UpdateDate is no earlier than eight minutes before it. For a check at 12:10:00 the
        /// cutoff is 12:02:00: an UpdateDate of 12:03:30 counts as running and 12:01:59 counts as
        /// aborted.
        /// </summary>
        private void CheckExistence(DateTime prmDate)
        {
            // Recipients of the down and recovery alert mails.
            List<string> mailAddressList = new List<string>()
            {
                "ops.alpha@mail.example",
                "support@service.example",
                "ops.beta@mail.example"
            };

            try
            {
                //更新のためDB最新を取得
                GetDataFromDB();

                // Works on the objects that GetDataFromDB has just placed in serverDic. Changes
                // reach the store only through UpdateServerMaster when auto dispatch is checked;
                // otherwise they last until the next reload replaces these objects.
                foreach (ServerMasterEntity serverEntity in serverDic.Values)
                {
                    // Info : 5分間隔のサーバチェックで監視漏れを防ぎたいから、サーバ稼働中の判定を広げておく。

                    // 書込時刻より8分後までに作業が来てれば通常復帰の意味で保持カウントを0に戻す
                    if (DateTime.Compare(serverEntity.UpdateDate, prmDate.AddMinutes(-8)) >= 0)
                    {
                        // 異常復帰したとき
                        if (serverEntity.ServerState == CommonDefine.ServerStatusAbort)
                        {
                            // Recovery means the state loaded for this round was aborted while the
                            // update time is now recent. It is logged at error level, and alerts
                            // go out only when chkIsAlert is checked.
                            Log.Output(Log.LogKindError, "サーバID[" + serverEntity.ServerID.ToString() + "]復帰 [最終書込：" + serverEntity.UpdateDate.ToString("yyyy/MM/dd HH:mm:ss") + "]", "", false);

                            int serverId = serverEntity.ServerID;

                            // alert ON の場合はメール送信
                            if (this.chkIsAlert.Checked)
                            {
                                // メール送信
                                try
                                {
                                    string mailTitle = string.Format("【更新革命】サーバID[{0}]復帰", serverId);
                                    string mailContent = string.Format("サーバID[{0}]が動作復帰しました。", serverId);

                                    // If the mail fails, a Slack message reports the mail failure,
                                    // and a failing Slack call is only logged. The Slack recovery
                                    // notice below is sent whether or not the mail worked.
                                    MailUtil.SendMultipleMail(mailAddressList, mailTitle, mailContent);
                                }
                                catch (Exception ex)
                                {
                                    Log.Output(Log.LogKindError, "メール送信処理でエラー", "ID:" + serverEntity.ServerID.ToString() + "\n\n" + ex.ToString(), false);
                                    try
                                    {
                                        string message = "メール送信失敗しました。sendgrid確認してください";
                                        SlackUtil.SendMessage(message);
                                    }
                                    catch (Exception exEx)
                                    {
                                        Log.Output(Log.LogKindError, "Slack通知処理でエラー", exEx.ToString(), false);
                                    }
                                }

                                // Slack通知
                                try
                                {
                                    string SlackAlertMessage = string.Format(":heavy_check_mark:サーバID[{0}]が動作復帰しました。", serverId);

                                    SlackUtil.SendMessage(SlackAlertMessage);
                                }
                                catch (Exception ex)
                                {
                                    Log.Output(Log.LogKindError, "Slack通知処理でエラー", "ID:" + serverEntity.ServerID.ToString() + "\n\n" + ex.ToString(), false);
                                }
                            }
                        }

                        // Any state other than running, including stopped, is switched to running
                        // whenever the update time is recent, and the note is cleared.
                        if (serverEntity.ServerState != CommonDefine.ServerStatusMove)
                        {
                            serverEntity.ServerState = CommonDefine.ServerStatusMove;
                            serverEntity.ServerNote = "";

                            // NOTE: chkIsAutoDispatch がオンの場合自動振り分けをする
                            if (this.chkIsAutoDispatch.Checked)
                            {
                                PhpAccess.UpdateServerMaster(serverEntity);
                                // serverList is reloaded after the write, but serverDic is not, so
                                // this loop keeps using its own objects.
                                serverList = PhpAccess.FindServerMaster();
                            }
                        }
                    }
                    else
                    {
                        // Log and alerts fire only for a server whose state loaded for this round
                        // is not already aborted.
                        if (serverEntity.ServerState != CommonDefine.ServerStatusAbort)
                        {
                            // 異常動作と判定
                            Log.Output(Log.LogKindError, "サーバID[" + serverEntity.ServerID.ToString() + "]利用中止 [最終書込：" + serverEntity.UpdateDate.ToString("yyyy/MM/dd HH:mm:ss") + "]", "", false);

                            serverEntity.ServerState = CommonDefine.ServerStatusAbort;
                            serverEntity.ServerNote = "更新停止を検知";

                            // The check time is stored as UpdateDate before the optional
                            // write-back.
                            serverEntity.UpdateDate = prmDate;

                            // NOTE: chkIsAutoDispatch がオンの場合自動振り分けをする
                            if (this.chkIsAutoDispatch.Checked)
                            {
                                // Same write-and-reload path as for recovery, and likewise only
                                // when auto dispatch is checked.
                                PhpAccess.UpdateServerMaster(serverEntity);
                                serverList = PhpAccess.FindServerMaster();
                            }

                            int serverId = serverEntity.ServerID;

                            // alert ON の場合はメール送信。
                            if (this.chkIsAlert.Checked)
                            {
                                // メール送信
                                try
                                {
                                    string mailTitle = string.Format("【※※危険※※】【更新革命】サーバID[{0}]ダウン", serverId);
                                    string mailContent = string.Format("サーバID[{0}]が動作停止しました。再起動してください。", serverId);

                                    MailUtil.SendMultipleMail(mailAddressList, mailTitle, mailContent);
                                }
                                catch (Exception ex)
                                {
                                    Log.Output(Log.LogKindError, "メール送信処理でエラー", "ID:" + serverEntity.ServerID.ToString() + "\n\n" + ex.ToString(), false);
                                    try
                                    {
                                        string message = "メール送信失敗しました。sendgrid確認してください";
                                        SlackUtil.SendMessage(message);
                                    }
                                    catch (Exception exEx)
                                    {
                                        Log.Output(Log.LogKindError, "Slack通知処理でエラー", exEx.ToString(), false);
                                    }
                                }

                                // Slack通知
                                try
                                {
                                    string SlackAlertMessage = string.Format(":fire:サーバID[{0}]が動作停止しました。再起動してください。", serverId);

                                    SlackUtil.SendMessage(SlackAlertMessage);
                                }
                                catch (Exception ex)
                                {
                                    Log.Output(Log.LogKindError, "Slack通知処理でエラー", "ID:" + serverEntity.ServerID.ToString() + "\n\n" + ex.ToString(), false);
                                }
                            }
                        }
                    }
                }

                // NOTE: chkIsAutoDispatch がオンの場合自動振り分け処理実施
                if (this.chkIsAutoDispatch.Checked)
                {
                    // Shop reassignment runs once after all servers are handled, so it sees the
                    // states written above.
                    DispatchShopsSimple();
                }
            }
            catch (Exception ex)
            {
                // Any exception that escapes, including one from GetDataFromDB's callers or a
                // write, is logged and ends the whole check. Servers not yet looked at keep their
                // state until the next check.
                Log.Output(Log.LogKindError, "サーバ生存確認中にエラー発生", ex.ToString(), false);
            }
        }

        // NOTE: 定期監視時に呼び出し DispatchShopsSimple
        private void DispatchShopsSimple()
        {
            // Calls the two DBAccess operations in this order on one instance. The reload
            // afterwards refreshes the grid's shop counts.
            using (DBAccess dbAcs = new DBAccess())
            {
                dbAcs.DispatchServerIdToEnableShops();

                dbAcs.DisableServerIdOfInvalidShops();
            }
            GetDataFromDB();
        }

        /// <summary>
        /// Assigns shops round-robin over servers whose state is running, with a per-server cap
        /// from the settings XML. Shops with an invalid ID and password pair are set to server 0.
        /// Only changed shops are written, and the data is reloaded only if something was written.
        /// </summary>
        private void DispatchShops()
        {
            // サーバIDを割り振りなおして動作するか確認
            try
            {
                bool isReflect = false;

                // 稼働中のサーバ
                List<int> workServerIdList = new List<int>();

                // Running servers are taken from serverList, which CheckExistence reloads after
                // each write.
                foreach (ServerMasterEntity serverEntity in serverList)
                {
                    if (serverEntity.ServerState == CommonDefine.ServerStatusMove)
                    {
                        workServerIdList.Add(serverEntity.ServerID);
                    }
                }

                // With no running server nothing is changed, so shops keep their current ServerID.
                if (workServerIdList.Count > 0)
                {
                    int cnt = 0;
                    int[] workServerId = workServerIdList.ToArray();
                    // cntShopId[k] counts the shops given to workServerId[k] in this pass. cnt is
                    // a cursor that persists across shops, so assignment keeps rotating.
                    int[] cntShopId = new int[workServerIdList.Count];

                    // Each setting's DispatchNum is the cap for the server with the same ServerID.
                    List<Settings> settings = SettingsFileAccess.GetSettingsFromXml();

                    foreach (ShopMasterEntity shopEntity in shopList)
                    {
                        // The password comes from the first customer with the same ID. If none
                        // matches, it stays empty and goes to the validity check like that.
                        string belmeniaId = shopEntity.BelmeniaID;
                        string belmeniaPw = "";

                        foreach (CustomerMasterEntity cusEntity in customerList)
                        {
                            if (cusEntity.BelmeniaID == belmeniaId)
                            {
                                belmeniaPw = cusEntity.BelmeniaPassword;
                                break;
                            }
                        }

                        // An invalid shop takes no slot: it is set to server 0 (written only if it
                        // was not already 0) and the loop moves to the next shop.
                        if (!Check.IsValidId(belmeniaId, belmeniaPw))
                        {
                            if (shopEntity.ServerID != 0)
                            {
                                shopEntity.ServerID = 0;
                                shopEntity.UpdateDate = DateTime.Now;

                                List<string> columns = new List<string>()
                        {
                            "server_id"
                            ,"update_date"
                        };

                                PhpAccess.UpdateShopMaster(shopEntity, columns);
                                isReflect = true;
                            }

                            continue;
                        }

                        int serverId = 0;

                        //空いてるサーバを見つける
                        for (int i = 0; i < workServerId.Count(); i++)
                        {
                            // Tries at most one full round of servers, starting at the cursor. A
                            // server with no setting or a DispatchNum of 0 has no cap and is taken
                            // at once. A server below its cap is taken. A full server moves the
                            // cursor on.
                            serverId = workServerId[cnt];
                            int upperNum = 0;

                            foreach (Settings setting in settings)
                            {
                                if (setting.ServerID == serverId)
                                {
                                    upperNum = setting.DispatchNum;
                                    break;
                                }
                            }

                            // Example with servers [3, 7] and caps 2 and 0. Shops A, B, C and D
                            // alternate 3, 7, 3, 7. For shop E, server 3 already has 2, so the
                            // cursor moves and E goes to 7.
                            if (upperNum == 0)
                            {
                                break;
                            }
                            else
                            {
                                if (cntShopId[cnt] < upperNum)
                                {
                                    break;
                                }
                                else
                                {
                                    // serverId is reset so that, if every server turns out to be
                                    // full, the check below sees 0.
                                    cnt = (cnt + 1) % workServerId.Count();
                                    serverId = 0;
                                }
                            }
                        }

                        // When every server is at its cap, the whole shop loop ends, and the
                        // remaining shops keep their current ServerID.
                        if (serverId == 0)
                        {
                            // 割当出来るサーバがない
                            break;
                        }
                        else
                        {
                            // A write happens only when the assignment differs, and isReflect then
                            // triggers a single reload at the end.
                            if (shopEntity.ServerID != serverId)
                            {
                                shopEntity.ServerID = serverId;
                                shopEntity.UpdateDate = DateTime.Now;

                                List<string> columns = new List<string>()
                        {
                            "server_id"
                            ,"update_date"
                        };

                                PhpAccess.UpdateShopMaster(shopEntity, columns);
                                isReflect = true;
                            }
                        }

                        // The count and the cursor advance even when the shop already had this
                        // server, so unchanged shops still fill slots.
                        cntShopId[cnt]++;

                        cnt = (cnt + 1) % workServerId.Count();
                    }
                }

                if (isReflect)
                {
                    GetDataFromDB();
                }
            }
            catch (Exception ex)
            {
                Log.Output(Log.LogKindError, "サーバ振り分け処理でエラー発生", ex.ToString(), false);
            }
        }

        /// <summary>
        /// Applies pending shop-count changes whose OrderDate has arrived. The new count is copied
        /// into ShopNum, the pending fields are cleared, and each customer is written back.
        /// MainLoop calls this right after CheckExistence, so customerList is freshly loaded. An
        /// exception stops the remaining customers until the next check.
        /// </summary>
        private void ChangeShopNum(DateTime prmDate)
        {
            try
            {
                foreach (var item in customerList)
                {
                    // NullDate marks a customer with no pending change.
                    if (item.OrderDate != CommonDefine.NullDate)
                    {
                        if (DateTime.Compare(item.OrderDate, prmDate) <= 0)
                        {
                            Log.Output(Log.LogKindInfo, "契約店舗数変更", item.ShopNum.ToString() + "⇒" + item.ChangeShopNum.ToString(), false);
                            item.ShopNum = item.ChangeShopNum;
                            item.OrderDate = CommonDefine.NullDate;
                            item.ChangeShopNum = 0;
                            item.UpdateDate = prmDate;

                            PhpAccess.UpdateCustomerMaster(item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Output(Log.LogKindError, "店舗数変更時にエラー発生", ex.ToString(), false);
            }
        }

        /// <summary>
        /// Called from timer threads, so the label is set through Invoke. In the closing state it
        /// does nothing, which avoids invoking onto a form that is shutting down.
        /// </summary>
        private void ChangeAnotation(int prmSecond)
        {
            try
            {
                // workStatus is read twice without locking, so the chosen text reflects the
                // moments of those reads.
                if (workStatus != StatusClosing)
                {
                    if (workStatus == StatusWaiting)
                    {
                        this.Invoke(new MethodInvoker(() =>
                        {
                            LblAnotation.Text = "待機中";
                        }));
                    }
                    else
                    {
                        // 0 shows the fetching text; any other value is shown as a countdown.
                        if (prmSecond == 0)
                        {
                            this.Invoke(new MethodInvoker(() =>
                            {
                                LblAnotation.Text = "取得中";
                            }));
                        }
                        else
                        {
                            this.Invoke(new MethodInvoker(() =>
                            {
                                // Seconds are shown as mm:ss. For example, 105 becomes 01:45.
                                LblAnotation.Text = "次回確認まで【" + (prmSecond / 60).ToString("00") + ":" + (prmSecond % 60).ToString("00") + "】";
                            }));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Output(Log.LogKindError, "作業メッセージ変更時にエラー発生", ex.ToString(), false);
            }
        }

        /// <summary>
        /// Runs on the UI thread whatever chkIsAutoDispatch says. DispatchShopsSimple reloads again
        /// after dispatching.
        /// </summary>
        private void BtnDispatch_Click(object sender, EventArgs e)
        {
            // Info : 強制実行するときはDB最新の状態にさせる
            GetDataFromDB();

            DispatchShopsSimple();
        }

        /// <summary>
        /// Runs on its own thread at each full hour. The error report mail goes to one recipient.
        /// The summary always goes to another, titled as an error report when errors exist, with
        /// the error text followed by the memory lines. Lines over the high thresholds also go to
        /// Slack.
        /// </summary>
        private void SendReport()
        {
            // chkIsAlert is read from this non-UI thread.
            if (!this.chkIsAlert.Checked)
            {
                return;
            }
            try
            {
                string reportBody = "";
                List<ErrorRateViewEntity> errorRateList = null;
                List<KakumeiAlertMasterEntity> kakumeiAlertList = null;

                // 解析用DBからエラーレートのViewを取得
                using (DBAccess dbAcs = new DBAccess())
                {
                    // The thresholds and the error rates are read in the same DBAccess scope.
                    kakumeiAlertList = dbAcs.FindKakumeiAlertMaster();
                    errorRateList = dbAcs.FindErrorRateView();
                }

                // エラー率
                string errorReport = this.GetErrorReport(errorRateList, kakumeiAlertList);
                // Same rates, compared against ThresholdHigh instead of ThresholdNormal.
                string errorReportHigh = this.GetErrorReport(errorRateList, kakumeiAlertList, true);

                // メモリ
                string memoryReport = this.GetMemoryReport();

                string reportMailTo = "ops.alpha@mail.example";
                string errorReportMailTo = "support@service.example";
                string mailTitle = "【更新革命】定期レポート";

                // An empty string means no rate went over its threshold; GetErrorReport adds its
                // header only when at least one line exists.
                if (!string.IsNullOrEmpty(errorReport))
                {
                    mailTitle = "【更新革命】エラーレポート";
                    reportBody = errorReport + "\r\n\r\n";
                    try
                    {
                        // If this mail fails, a Slack message reports it and the method goes on to
                        // the summary.
                        MailUtil.SendMail(errorReportMailTo, mailTitle, errorReport);
                    }
                    catch (Exception)
                    {
                        try
                        {
                            string message = "定期レポート メール送信失敗しました。sendgrid確認してください";
                            SlackUtil.SendMessage(message);
                        }
                        catch (Exception exEx)
                        {
                            Log.Output(Log.LogKindError, "Slack通知処理でエラー", exEx.ToString(), false);
                        }
                    }
                }

                // When there are no errors, the body is just the memory lines.
                reportBody += memoryReport;

                // A failure here throws to the outer catch, so the Slack high-threshold message
                // below is then not sent.
                MailUtil.SendMail(reportMailTo, mailTitle, reportBody);

                // Slack gets only the high-threshold lines, prefixed with an emoji code.
                if (!string.IsNullOrEmpty(errorReportHigh))
                {
                    SlackUtil.SendMessage(":exclamation:" + errorReportHigh);
                }
            }
            catch (Exception ex)
            {
                Log.Output(Log.LogKindError, "レポート送信で例外発生", ex.ToString(), false);
            }
        }

        /// <summary>
        /// エラー率取得
        /// </summary>
        /// <param name="prmIsHigh"></param>
        /// <returns></returns>
        private string GetErrorReport(List<ErrorRateViewEntity> prmErrorRateList, List<KakumeiAlertMasterEntity> prmKakumeiAlertList, bool prmIsHigh = false)
        {
            string retstr = "";

            // レポート格納
            StringBuilder sbReport = new StringBuilder();

            // For each rate row, the first threshold row with the same SubContentID and ErrorCode
            // is used. With no threshold row the rate is logged and skipped; with a null threshold
            // it is skipped silently.
            foreach (ErrorRateViewEntity errRateEntity in prmErrorRateList)
            {
                string subContentId = errRateEntity.SubContentID;
                string errorCode = errRateEntity.ErrorCode;

                // 閾値
                KakumeiAlertMasterEntity thresholdEntity = prmKakumeiAlertList.Where(x => x.SubContentID == subContentId && x.ErrorCode == errorCode).FirstOrDefault();

                // The log entry repeats for each hourly call until a threshold row exists.
                if (thresholdEntity == null)
                {
                    // 閾値取得失敗
                    Log.Output(Log.LogKindError, "閾値取得失敗[" + subContentId + "][" + errorCode + "]", "", false);
                    continue;
                }

                // prmIsHigh selects which of the two thresholds applies.
                int? threshold = prmIsHigh ? thresholdEntity.ThresholdHigh : thresholdEntity.ThresholdNormal;
                // A null threshold means this level is not watched for this pair.
                if (threshold == null)
                {
                    continue;
                }

                // 閾値チェック
                if (errRateEntity.Rate > (int)threshold)
                {
                    // 閾値以上の項目は警告を出す。
                    string subContentName = errRateEntity.SubContentName;
                    int errorCount = errRateEntity.ErrorCount;

                    // 出力ログ整形
                    sbReport.AppendLine(string.Format("{0}[{1}({2})][{3}件][{4}/{5}]", subContentName, errRateEntity.ErrorText, errorCode, errorCount, errRateEntity.Rate, threshold));
                }
            }

            retstr = sbReport.ToString();

            if (!string.IsNullOrEmpty(retstr))
            {
                // The header is added only when at least one line exceeded its threshold. A
                // strictly greater rate is required: rate 12 with threshold 10 is reported, rate
                // 10 is not.
                retstr = "エラー割合の閾値を超過しました\n\n" + retstr;
            }

            return retstr;
        }

        /// <summary>
        /// Builds one line per server read through DBAccess, in the form ID[IP] Ver[...]
        /// Mem[...]Bytes. An empty server list gives an empty string.
        /// </summary>
        private string GetMemoryReport()
        {
            string retstr = "";

            // レポート格納
            StringBuilder sbReport = new StringBuilder();

            List<ServerMasterEntity> serverMasterList = new List<ServerMasterEntity>();

            // サーバからメモリ情報取得
            using (DBAccess dbAcs = new DBAccess())
            {
                // The server records for this report come from DBAccess, not from PhpAccess like
                // the grid.
                serverMasterList = dbAcs.FindServerMaster();
            }

            foreach (ServerMasterEntity serverMasterEntity in serverMasterList)
            {
                // The values are joined as they are stored, with no unit conversion.
                sbReport.AppendLine(serverMasterEntity.ServerID.ToString() + "[" + serverMasterEntity.IPAddress + "] Ver[" + serverMasterEntity.Version + "] Mem[" + serverMasterEntity.Memory + "]Bytes");
            }

            retstr = sbReport.ToString();

            return retstr;
        }

        /// <summary>
        /// Runs on its own thread every Interval minutes. Each local log generation that exists is
        /// uploaded under a temporary name and then renamed over the final name, so the final file
        /// is replaced only after a complete upload. Any exception is logged and ends the remaining
        /// generations for this round.
        /// </summary>
        private void UploadLogFile()
        {
            try
            {
                string tmp = "tmp";

                string ftpLogServerManagerPath = FtpAccess.FtpLogServerManagerPath;

                using (FtpAccess ftpAcs = new FtpAccess())
                {
                    // The remote folder is created on demand, so the first upload works on an
                    // empty server.
                    if (!ftpAcs.FileOrDirExists(ftpLogServerManagerPath))
                    {
                        ftpAcs.MakeDir(ftpLogServerManagerPath);
                    }

                    for (int i = 0; i < Log.Generation; i++)
                    {
                        // The generation number goes before the extension; a base of log.xml would
                        // give log0.xml, log1.xml and so on.
                        string logFileName = Define.LogFileNameBase.Replace(".xml", i.ToString() + ".xml");
                        string logFilePath = Define.LogFolderPath + @"\" + logFileName;

                        // Every generation uses the same temporary name in turn, so the steps for
                        // one file must finish before the next starts.
                        string uploadFilePath = ftpLogServerManagerPath + tmp;
                        string fixFilePath = ftpLogServerManagerPath + logFileName;

                        // Missing local generations are skipped, so fewer files than
                        // Log.Generation may be uploaded.
                        if (File.Exists(logFilePath))
                        {
                            // Deleting the temporary name first clears one left by an interrupted
                            // run.
                            ftpAcs.DeleteFile(uploadFilePath);
                            ftpAcs.UploadFileToFtp(logFilePath, uploadFilePath);

                            // The old final file is removed before the rename puts the new one in
                            // its place.
                            ftpAcs.DeleteFile(fixFilePath);
                            ftpAcs.RenameFile(uploadFilePath, fixFilePath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Output(Log.LogKindError, "ログファイルアップロード時にエラー発生", ex.ToString(), false);
            }
        }

        /// <summary>
        /// Every row gets the same context menu.
        /// </summary>
        private void DgvServerList_RowContextMenuStripNeeded(object sender, DataGridViewRowContextMenuStripNeededEventArgs e)
        {
            e.ContextMenuStrip = CmsRightClick;
        }

        /// <summary>
        /// A right click selects the row under the pointer, so the menu handlers that read
        /// SelectedRows[0] act on that row.
        /// </summary>
        private void DgvServerList_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // RowIndex is -1 on the header row, which is ignored.
                if (e.RowIndex >= 0)
                {
                    DgvServerList.ClearSelection();
                    DgvServerList.Rows[e.RowIndex].Selected = true;
                }
            }
        }

        /// <summary>
        /// MultiSelect is off and selection is by full row, so SelectedRows[0] is the single
        /// selected row.
        /// </summary>
        private void SmiShowShopList_Click(object sender, EventArgs e)
        {
            int serverId = (int)DgvServerList.SelectedRows[0].Cells["ServerId"].Value;

            FrmShopListDialog frmShopListDialog = new FrmShopListDialog(serverId);
            frmShopListDialog.ShowDialog();
            frmShopListDialog.Dispose();
        }

        private void SmiEdit_Click(object sender, EventArgs e)
        {
            int serverId = (int)DgvServerList.SelectedRows[0].Cells["ServerId"].Value;

            // serverDic and the grid rows are built in the same GetDataFromDB pass, so the
            // selected row's ID is a key there.
            FrmEditDialog frmEditDialog = new FrmEditDialog(serverDic[serverId]);
            frmEditDialog.ShowDialog();
            frmEditDialog.Dispose();

            // Reloaded after the dialog closes so edits made in it show in the grid.
            GetDataFromDB();
        }

        /// <summary>
        /// Asks for confirmation first; only OK goes on to delete and reload.
        /// </summary>
        private void SmiDelete_Click(object sender, EventArgs e)
        {
            int serverId = (int)DgvServerList.SelectedRows[0].Cells["ServerId"].Value;

            DialogResult result = MessageBox.Show("サーバID[" + serverId.ToString() + "]を削除します\r\nよろしいですか?", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);

            // Closing the box is reported as Cancel for OKCancel, so it also returns here.
            if (result == DialogResult.Cancel)
            {
                return;
            }

            // The grid is reloaded afterwards so the removed server's row disappears.
            PhpAccess.DeleteServerMaster(serverId);

            GetDataFromDB();
        }

        /// <summary>
        /// Starts the Windows Remote Desktop client aimed at the selected row's IP. Failures are
        /// only logged.
        /// </summary>
        private void SmiOpenRemoteDeskTop_Click(object sender, EventArgs e)
        {
            try
            {
                string serverIP = DgvServerList.SelectedRows[0].Cells["IP"].Value.ToString();

                Process process = new Process();
                process.StartInfo.FileName = "mstsc";
                // /v: names the host to connect to.
                process.StartInfo.Arguments = @"/v:" + serverIP;
                process.Start();
            }
            catch (Exception ex)
            {
                Log.Output(Log.LogKindError, "リモートデスクトップ接続時にエラー発生", ex.ToString(), false);
            }
        }

        /// <summary>
        /// Opens the hidden ControlPanelUrl of the selected row in the default browser. Any
        /// exception, including one from the browser lookup, shows the same message asking for a
        /// default browser.
        /// </summary>
        private void SmiJumpToControlPanel_Click(object sender, EventArgs e)
        {
            try
            {
                string controlPanelUrl = DgvServerList.SelectedRows[0].Cells["ControlPanelUrl"].Value.ToString();

                // A DBNull cell converts to an empty string, so a missing URL is caught here as
                // well.
                if (string.IsNullOrEmpty(controlPanelUrl))
                {
                    MessageBox.Show("URLが未設定です", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // 規定のブラウザを起動
                string browserExePath = Browser.GetDefaultBrowserExePath();

                Process process = new Process();
                process.StartInfo.FileName = browserExePath;
                process.StartInfo.Arguments = controlPanelUrl;
                process.Start();
            }
            catch
            {
                // The exception details are not logged here.
                MessageBox.Show("規定のブラウザを設定してください。", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// The dialog receives the server object from serverDic, not the hidden grid cells.
        /// </summary>
        private void SmiConfirmIdPass_Click(object sender, EventArgs e)
        {
            int serverId = (int)DgvServerList.SelectedRows[0].Cells["ServerId"].Value;

            FrmConfirmIdPassDialog frmConfirmIdPassDialog = new FrmConfirmIdPassDialog(serverDic[serverId]);
            frmConfirmIdPassDialog.ShowDialog();
            frmConfirmIdPassDialog.Dispose();
        }

        /// <summary>
        /// The grid is not reloaded after this dialog; a newly added server appears at the next
        /// reload.
        /// </summary>
        private void BtnAddServer_Click(object sender, EventArgs e)
        {
            FrmAddServerIdDialog frmAddSrvIdDialog = new FrmAddServerIdDialog();
            frmAddSrvIdDialog.ShowDialog();
            frmAddSrvIdDialog.Dispose();
        }

        private void BtnShowAllShop_Click(object sender, EventArgs e)
        {
            // ID 0 is passed here, in place of a server ID.
            FrmShopListDialog frmShopListDialog = new FrmShopListDialog(0);
            frmShopListDialog.ShowDialog();
            frmShopListDialog.Dispose();
        }

        private void BtnLogView_Click(object sender, EventArgs e)
        {
            // The outer list is copied, so later replacement of Log.WholeLogList by the log loop
            // does not change what the dialog was given; the inner lists are shared.
            FrmLogDialog frmLogDialog = new FrmLogDialog(new List<List<LogData>>(Log.WholeLogList));
            frmLogDialog.ShowDialog();
            frmLogDialog.Dispose();
        }

        /// <summary>
        /// Runs for the life of the program. It first loads every generation file into memory, then
        /// polls the queue every 100 ms. For each entry it checks rotation, appends the entry to
        /// the generation 0 file, and rebuilds the in-memory list from all files. It handles one
        /// entry per pass and stops when workStatus becomes closing.
        /// </summary>
        private void BgwLogWrite_DoWork(object sender, DoWorkEventArgs e)
        {
            // ログをクリア
            Log.LogQueue.Clear();
            Log.WholeLogList.Clear();

            // XMLファイルからログを取得
            for (int i = 0; i < Log.Generation; i++)
            {
                // ログを入れる
                Log.WholeLogList.Add(LogFileAccess.GetLogFromXml(Define.LogSavePath.Replace(".xml", i.ToString() + ".xml")));
            }

            // Entries still queued when closing begins are not written.
            while (true)
            {
                if (workStatus != StatusClosing)
                {
                    // Only one entry is written per pass, so a burst of n entries takes about n
                    // times 100 ms.
                    if (Log.LogQueue.Count > 0)
                    {
                        // ローテートする必要があるか確認
                        Log.LogLotate(Define.LogSavePath);

                        //表示
                        LogData setLogData = (LogData)Log.LogQueue.Dequeue();
                        // The whole generation 0 file is read and written back for each entry, so
                        // the cost grows with the file until rotation starts a new one.
                        List<LogData> settingList = LogFileAccess.GetLogFromXml(Define.LogSavePath.Replace(".xml", "0.xml"));
                        settingList.Add(setLogData);
                        LogFileAccess.SetLogToXml(settingList, Define.LogSavePath.Replace(".xml", "0.xml"));
                        List<List<LogData>> wholeLogList = new List<List<LogData>>();
                        for (int i = 0; i < Log.Generation; i++)
                        {
                            wholeLogList.Add(LogFileAccess.GetLogFromXml(Define.LogSavePath.Replace(".xml", i.ToString() + ".xml")));
                        }
                        // A new list is assigned instead of changing the old one, so a copy taken
                        // by BtnLogView_Click stays unchanged.
                        Log.WholeLogList = wholeLogList;
                    }
                }
                else
                {
                    break;
                }

                // The poll delay applies whether or not an entry was written.
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Writes this build's FileVersion to a local XML file, shows it in LblVersion and uploads
        /// the file using the temporary-name-then-rename steps. Everything runs through Invoke on
        /// the UI thread because of the label update, so the UI waits for the upload.
        /// </summary>
        private void UploadVersionFile()
        {
            try
            {
                // Called from the timer worker, so Invoke blocks it until the upload is done.
                this.Invoke(new MethodInvoker(() =>
                {
                    // 自身のバージョンを格納
                    BelmeniaReference.Version version = new BelmeniaReference.Version();
                    version.FileVersion = this.GetFileVersion();

                    // バージョンデータを格納したXMLファイルを作成
                    VersionFileAccess.SetVersionToXml(version, Define.VersionSavePath);

                    // The label shows the version even if the upload below fails.
                    this.LblVersion.Text = version.FileVersion;

                    string ftpAppServerManagerPath = FtpAccess.FtpAppServerManagerPath;

                    string tmp = "tmp";

                    // 作成したデータをFTPサーバへアップロード
                    using (FtpAccess ftpAcs = new FtpAccess())
                    {
                        if (!ftpAcs.FileOrDirExists(ftpAppServerManagerPath))
                        {
                            ftpAcs.MakeDir(ftpAppServerManagerPath);
                        }

                        string verFileName = Define.VersionFileName;

                        string uploadFilePath = Define.VersionSavePath;

                        // The temporary name shares its folder with the final file, so the rename
                        // stays within that folder.
                        string uploadFileFtpPath = ftpAppServerManagerPath + tmp;
                        string fixFileFtpPath = ftpAppServerManagerPath + verFileName;

                        // Deleting first clears a temporary file left from an earlier attempt.
                        ftpAcs.DeleteFile(uploadFileFtpPath);
                        ftpAcs.UploadFileToFtp(uploadFilePath, uploadFileFtpPath);

                        ftpAcs.DeleteFile(fixFileFtpPath);
                        ftpAcs.RenameFile(uploadFileFtpPath, fixFileFtpPath);
                    }
                }));
            }
            catch (Exception ex)
            {
                Log.Output(Log.LogKindError, "バージョンファイルアップロード時にエラー発生", ex.ToString(), false);
            }
        }

        /// <summary>
        /// Saves the update schedule to the local path that VersionUp reads. It runs at start-up
        /// and on every fifth minute. Failures are only logged.
        /// </summary>
        private void DownloadUpScheduleFile()
        {
            try
            {
                string fileName = Define.UpScheduleFileName;

                string downloadFTPPath = FtpAccess.FtpAppServerManagerPath + fileName;
                string saveFilePath = Define.UpScheduleSavePath;

                using (FtpAccess ftpAcs = new FtpAccess())
                {
                    // Note the argument order: local path first, remote path second.
                    ftpAcs.DownloadFileFromFtp(saveFilePath, downloadFTPPath);
                }
            }
            catch (Exception ex)
            {
                Log.Output(Log.LogKindError, "バージョンアップスケジュールファイルダウンロード時にエラー発生", ex.ToString(), false);
            }
        }

        /// <summary>
        /// Returns true unless the download threw; the result only reports whether an exception
        /// occurred.
        /// </summary>
        private bool DownloadExeFile()
        {
            bool retbool = true;

            try
            {
                string fileName = Define.ApplicationFileName;

                string downloadFTPPath = FtpAccess.FtpAppServerManagerPath + fileName;
                // The download target is the running assembly's own path.
                string saveFilePath = Assembly.GetExecutingAssembly().Location;

                using (FtpAccess ftpAcs = new FtpAccess())
                {
                    ftpAcs.DownloadFileFromFtp(saveFilePath, downloadFTPPath);
                }
            }
            catch (Exception ex)
            {
                Log.Output(Log.LogKindError, ".exeファイルダウンロード時にエラー発生", ex.ToString(), false);
                // false tells VersionUp to move the saved old executable back.
                retbool = false;
            }

            return retbool;
        }

        /// <summary>
        /// Checked every minute. When the schedule names a version that differs from this build and
        /// its ExecutionDate has arrived, the current executable is moved to a .old name, the new
        /// one is downloaded, and the new one is started with /up and this process ID before this
        /// process exits. Windows lets a running executable be renamed but not overwritten, which
        /// is why the rename comes before the download.
        /// </summary>
        private void VersionUp(DateTime prmDate)
        {
            // For example, a name ending in .exe such as app.exe becomes app.old.
            string oldFileName = Define.ApplicationFileName.Replace(".exe", ".old");

            // バージョンアップスケジュールを転換
            UpSchedule upSchedule = UpScheduleFileAccess.GetUpScheduleFromXml(Define.UpScheduleSavePath);

            // An empty Version means there is no scheduled update.
            if (!string.IsNullOrEmpty(upSchedule.Version))
            {
                // バージョンアップバージョンが現在バージョンと同じならスルー
                if (upSchedule.Version != this.GetFileVersion())
                {
                    // Runs when ExecutionDate is now or already past.
                    if (DateTime.Compare(upSchedule.ExecutionDate, prmDate) <= 0)
                    {
                        bool result = true;

                        try
                        {
                            // The previous .old file is removed first so the move below has a free
                            // target name.
                            BelmeniaReference.FileAccess.DeleteFileSync(oldFileName);

                            // exe名変更
                            File.Move(Define.ApplicationFileName, oldFileName);

                            // 新しい.exeをダウンロード
                            result = this.DownloadExeFile();

                            // Only a download without an exception leads to a restart.
                            if (result)
                            {
                                Log.Output(Log.LogKindInfo, "アプリケーション再起動", "", false);
                                // The closing status stops the log loop and label updates, and
                                // MainLoop's finally leaves it in place. It also makes
                                // Main_FormClosing skip its prompt when Application.Exit raises
                                // FormClosing.
                                workStatus = StatusClosing;
                                // The new process receives this process's ID after /up.
                                Process.Start(Define.ApplicationFileName, "/up " + Process.GetCurrentProcess().Id.ToString());
                                // Ends the message loop, which raises FormClosing first.
                                Application.Exit();
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Output(Log.LogKindError, "バージョンアップ処理時にエラー発生", ex.ToString(), false);
                            result = false;
                        }
                        finally
                        {
                            // On a failed download or an exception, the old executable is moved
                            // back so the next start still finds it.
                            if (!result)
                            {
                                // The existence check covers a failure in the first move, when no
                                // .old file was created.
                                if (File.Exists(oldFileName))
                                {
                                    File.Move(oldFileName, Define.ApplicationFileName);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the Win32 file version of the running assembly. VersionUp compares it with the
        /// schedule's Version as an exact string.
        /// </summary>
        private string GetFileVersion()
        {
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            // The value can be null when the file has no version resource.
            return fileVersionInfo.FileVersion;
        }

        /// <summary>
        /// Runs on the UI thread for user closes and for Application.Exit. While a tick is working,
        /// the user is asked what to do. The log entry after the loop is queued in every case,
        /// including a cancelled close.
        /// </summary>
        private void Main_FormClosing(object sender, FormClosingEventArgs e)
        {
            while (true)
            {
                // Only the working state blocks closing; waiting and closing pass straight
                // through.
                if (workStatus == StatusWorking)
                {
                    // Abort keeps the window open, Retry reads the status again, and Ignore marks
                    // the program closing and lets it close.
                    DialogResult result = MessageBox.Show("作業中です。完了するまで終了できません。", "", MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Error);

                    if (result == DialogResult.Abort)
                    {
                        e.Cancel = true;
                        break;
                    }
                    else if (result == DialogResult.Retry)
                    {
                        continue;
                    }
                    else
                    {
                        // Setting closing here stops the log loop, which also means the log entry
                        // below may not reach the file.
                        workStatus = StatusClosing;
                        break;
                    }
                }
                else
                {
                    break;
                }
            }

            // The entry is queued even when e.Cancel was set above.
            Log.Output(Log.LogKindInfo, "手動で終了されました", "", false);
        }

        #endregion 一般メソッド

        /// <summary>
        /// Sends one Slack message and shows any exception in a message box.
        /// </summary>
        private void btnTestSlack_Click(object sender, EventArgs e)
        {
            try
            {
                SlackUtil.SendMessage(":sparkles:Slack通知テスト");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Slack送信テスト失敗\n" + ex.ToString());
            }
        }

        private void btnTestMail_Click(object sender, EventArgs e)
        {
            this.SendTestMail();
        }

        /// <summary>
        /// Tests the multi-recipient send and the single send separately, so one failure does not
        /// skip the other. Each failure shows its own message, and the success message appears only
        /// if both sends worked.
        /// </summary>
        private void SendTestMail()
        {
            List<string> mailAddressList = new List<string>()
            {
                "ops.alpha@mail.example",
                "support@service.example"
            };

            // Cleared by either catch, so both results feed the final message.
            bool result = true;

            try
            {
                string mailTitle = "【更新革命】メール送信(複数件)テスト";
                string mailContent = "メール送信テストです。";

                MailUtil.SendMultipleMail(mailAddressList, mailTitle, mailContent);
            }
            catch (Exception ex)
            {
                MessageBox.Show("メール送信(複数件)テスト失敗\n" + ex.ToString());
                result = false;
            }

            // Runs whether or not the multi-recipient send failed.
            try
            {
                string mailTitle = "【更新革命】メール送信(1件)テスト";
                string mailContent = "メール送信テストです。";

                MailUtil.SendMail("ops.alpha@mail.example", mailTitle, mailContent);
            }
            catch (Exception ex)
            {
                MessageBox.Show("メール送信(1件)テスト失敗\n" + ex.ToString());
                result = false;
            }

            // true only when neither catch ran.
            if (result == true)
            {
                MessageBox.Show("メール送信しました。受信確認してください");
            }
        }
    }
}
