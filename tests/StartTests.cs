/*
 * Starts the main window against three servers in states 1, 0 and 2 and three shops, two on server
 * 1 and one unassigned. It then checks the server grid, the labels, the start log entry and the
 * files the start uploads or fetches.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelmeniaReference;
using Xunit;
using static VelroTec.Tests.Stage;

namespace VelroTec.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartFillsTheGridLogsAndUploadsTheVersion()
        {
            DateTime since = DateTime.Now.AddSeconds(-1);
            Servers(new object[] { 1, "1", 1 }, new object[] { 2, "0", 1 }, new object[] { 3, "2", 1 });
            Sql("INSERT INTO shop_master (belmenia_id, server_id) VALUES ('a', 1), ('b', 1), ('c', 0)");
            // version.xml is deleted first, so its presence afterwards shows that the start
            // uploaded it.
            File.Delete(Path.Combine(Run, "ftp/ServerManager/App/version.xml"));

            using (MainWindow main = new MainWindow())
            {
                DataGridView grid = main.Control<DataGridView>("DgvServerList");
                OnUi(() =>
                {
                    Assert.Equal(new[] { 1, 2, 3 }, grid.Rows.Cast<DataGridViewRow>().Select(r => (int)r.Cells["ServerId"].Value));
                    // ShopNum counts shops a and b on server 1.
                    Assert.Equal(2, grid.Rows[0].Cells["ShopNum"].Value);
                    // States 1, 0 and 2 appear as blue, gray and red rows.
                    Assert.Equal(new[] { Color.Blue, Color.Gray, Color.Red }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.DefaultCellStyle.BackColor));
                    // Shop c, on server 0, is the one unregistered shop.
                    Assert.Equal("未登録店舗:1件", main.Control<Label>("LblNoRegistShopNum").Text);
                    Assert.Equal("1.0.0.0", main.Control<Label>("LblVersion").Text);
                });
                Assert.Equal("BgwTimerCheck_DoWork", Logged("VelroTec起動", since).Function);
            }
            Assert.Contains("1.0.0.0", File.ReadAllText(Path.Combine(Run, "ftp/ServerManager/App/version.xml")));
            // The start also leaves the fetched id list file beside the test binaries.
            Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FtpAccess.DairitenIdListFileName)));
        }
    }
}
