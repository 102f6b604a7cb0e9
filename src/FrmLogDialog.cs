using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

using BelmeniaReference;

namespace VelroTec
{
  public partial class FrmLogDialog : Form
  {
    #region メンバー定義

    /// <summary>
    /// Stays empty when the parameterless constructor is used, so DispLog then shows nothing.
    /// </summary>
    private List<List<LogData>> wholeLogList = new List<List<LogData>>();

    #endregion

    #region コンストラクタ

    public FrmLogDialog()
    {
      this.InitializeComponent();
    } // public FrmLogDialog()

    public FrmLogDialog(List<List<LogData>> prmWholeLogList)
    {
      this.InitializeComponent();

      // Kept by reference; DispLog reverses a copy, so the caller's lists keep their order.
      this.wholeLogList = prmWholeLogList;

    } // public FrmLogDialog(List<List<LogData>> prmWholeLogList)

    #endregion

    #region フォームロード時

    private void LogDialog_Load(object sender, EventArgs e)
    {
      // The designer checks RdoLog3 before its handler is attached, so nothing is shown until this
      // assignment fires the first display, of log 1.
      this.RdoLog1.Checked = true;

    } // private void LogDialog_Load(object sender, EventArgs e)

    #endregion

    #region 指定したログを表示する

    /// <summary>
    /// prmLogNumber runs 0 to 3 and must be below the outer list's count, or indexing throws. An
    /// empty outer list leaves the box unchanged.
    /// </summary>
    private void DispLog(int prmLogNumber)
    {
      StringBuilder sbBuf = new StringBuilder();

      if (this.wholeLogList.Count > 0)
      {
        List<LogData> tmpLogList = new List<LogData>(this.wholeLogList[prmLogNumber]);

        // The last stored entry is shown first.
        tmpLogList.Reverse();

        foreach (LogData logData in tmpLogList)
        {
          if (logData != null)
          {
            // The invariant format keeps '/' and ':' as written, whatever the user's culture.
            sbBuf.Append("------------- " + logData.Date.ToString("yyyy/MM/dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) + " -------------\r\n");
            sbBuf.Append("【種別】" + logData.Kind);
            sbBuf.Append("\r\n");
            sbBuf.Append("【関数名】");
            sbBuf.Append("\r\n");
            sbBuf.Append(logData.Function);
            sbBuf.Append("\r\n");
            sbBuf.Append("\r\n");
            sbBuf.Append("【タイトル】");
            sbBuf.Append("\r\n");
            sbBuf.Append(logData.Title);
            sbBuf.Append("\r\n");
            sbBuf.Append("\r\n");
            sbBuf.Append("【詳細】");
            sbBuf.Append("\r\n");
            sbBuf.Append(logData.Detail);
            sbBuf.Append("\r\n");
            sbBuf.Append("-----------------------------------------------\r\n\r\n");
          } // if (logData != null)
        } // foreach (LogData logData in tmpLogList)

        // Replaces the whole text; a sublist with no non-null entries clears the box.
        this.RtbLog.Text = sbBuf.ToString();

      } // if (this.wholeLogList.Count > 0)

    } // private void DispLog(int prmLogNumber)

    #endregion

    #region ログ表示ラジオボタン(1～4)

    /// <summary>
    /// Checked is not tested, so unchecking a button also runs its handler and one switch calls
    /// DispLog twice.
    /// </summary>
    private void RdoLog1_CheckedChanged(object sender, EventArgs e)
    {
      this.DispLog(0);

    } // private void RdoLog1_CheckedChanged(object sender, EventArgs e)

    private void RdoLog2_CheckedChanged(object sender, EventArgs e)
    {
      this.DispLog(1);

    } // private void RdoLog2_CheckedChanged(object sender, EventArgs e)

    private void RdoLog3_CheckedChanged(object sender, EventArgs e)
    {
      this.DispLog(2);

    } // private void RdoLog3_CheckedChanged(object sender, EventArgs e)

    private void RdoLog4_CheckedChanged(object sender, EventArgs e)
    {
      this.DispLog(3);

    } // private void RdoLog4_CheckedChanged(object sender, EventArgs e)

    #endregion

    #region 閉じるボタン

    /// <summary>
    /// 
    /// 名称：閉じるボタン
    /// 関数名：BtnClose_Click
    /// 　
    /// 処理概要：閉じるボタン処理。
    /// </summary>
    private void BtnClose_Click(object sender, EventArgs e)
    {
      this.Close();

    } // private void BtnClose_Click(object sender, EventArgs e)

    #endregion
  } // public partial class FrmLogDialog : Form
} // namespace VelroTec
