/*
 * Plain data holders for rows of the server, shop and customer masters, the error-rate view and
 * the alert threshold master. Property names map to snake_case column names through
 * PhpAccess.Serializer, and DateTime properties hold CommonDefine.NullDate when the column is
 * NULL.
 */
using System;

namespace BelmeniaReference
{
    /// <summary>
    /// サーバマスタ(server_master)
    /// </summary>
    public class ServerMasterEntity
    {
        public int ServerID { get; set; }
        public string IPAddress { get; set; }
        public string UserID { get; set; }
        public string UserPassword { get; set; }
        public string ControlPanelUrl { get; set; }
        /// <summary>
        /// Compared with CommonDefine.ServerStatusMove when running servers are chosen for shop
        /// assignment.
        /// </summary>
        public string ServerState { get; set; }
        public string ServerNote { get; set; }
        public DateTime RegistDate { get; set; }
        public DateTime UpdateDate { get; set; }
        public string Version { get; set; }
        public long Memory { get; set; }
    }

    /// <summary>
    /// 店舗マスタ(shop_master)
    /// </summary>
    public class ShopMasterEntity
    {
        public int ShopID { get; set; }
        public string BelmeniaID { get; set; }
        /// <summary>
        /// A value of 0 means no server; DisableServerIdOfInvalidShops writes it for shops whose
        /// customer has no password.
        /// </summary>
        public int ServerID { get; set; }
        public DateTime UpdateDate { get; set; }
    }

    /// <summary>
    /// 顧客マスタ(customer_master)
    /// </summary>
    public class CustomerMasterEntity
    {
        public string BelmeniaID { get; set; }
        /// <summary>
        /// A non-empty password is what makes a shop valid for server assignment in DBAccess.
        /// </summary>
        public string BelmeniaPassword { get; set; }
        public int ShopNum { get; set; }
        public int ChangeShopNum { get; set; }
        public DateTime OrderDate { get; set; }
        public DateTime UpdateDate { get; set; }
    }

    /// <summary>
    /// エラー率ビュー(error_rate_view)
    /// </summary>
    public class ErrorRateViewEntity
    {
        public string SubContentID { get; set; }
        public string SubContentName { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorText { get; set; }
        public int ErrorCount { get; set; }
        public double Rate { get; set; }
    }

    /// <summary>
    /// アラート閾値マスタ(kakumei_alert_master)
    /// </summary>
    public class KakumeiAlertMasterEntity
    {
        public string SubContentID { get; set; }
        public string ErrorCode { get; set; }
        /// <summary>
        /// Nullable so that a NULL threshold stays null instead of becoming 0.
        /// </summary>
        public int? ThresholdNormal { get; set; }
        public int? ThresholdHigh { get; set; }
    }
}
