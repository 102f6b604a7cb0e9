/*
 * Talks to MySQL directly. Initialize builds a static connection string, and it must run before
 * any instance is created. Each instance opens its own connection in the constructor and closes it
 * in Dispose. The read methods run a plain SELECT and map the rows to entities through Find, which
 * reuses PhpAccess.Serializer. The two maintenance methods work as a pair: the first sets the
 * server ID to 0 for shops that fail the ValidShop condition, and the second hands valid shops
 * that have no running server to running servers by current load.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using MySqlConnector;
using Newtonsoft.Json.Linq;

namespace BelmeniaReference
{
    /// <summary>
    /// MySQLへの直接アクセス
    /// </summary>
    public class DBAccess : IDisposable
    {
        /// <summary>
        /// 振り分けてよい店舗(パスワードのある顧客のBelmeniaID)。Check.IsValidIdと同じ条件
        /// </summary>
        private const string ValidShop = "EXISTS (SELECT 1 FROM customer_master c WHERE c.belmenia_id = s.belmenia_id AND s.belmenia_id <> '' AND c.belmenia_password <> '')";

        /// <summary>
        /// Stays empty until Initialize runs, and the constructor opens with whatever is stored
        /// here.
        /// </summary>
        private static string connectionString = "";

        private MySqlConnection connection;

        /// <summary>
        /// 初期化(mysql5.7用に文字コードをutf8mb4に)
        /// </summary>
        public static void Initialize()
        {
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["VelroTec"].ConnectionString);
            // Forces utf8mb4 whatever the configured string says.
            builder.CharacterSet = "utf8mb4";
            connectionString = builder.ConnectionString;
        }

        public DBAccess()
        {
            connection = new MySqlConnection(connectionString);
            // The connection stays open for the life of the instance, and every command reuses it.
            connection.Open();
        }

        public List<ServerMasterEntity> FindServerMaster()
        {
            return Find<ServerMasterEntity>("SELECT * FROM server_master ORDER BY server_id");
        }

        public List<KakumeiAlertMasterEntity> FindKakumeiAlertMaster()
        {
            return Find<KakumeiAlertMasterEntity>("SELECT * FROM kakumei_alert_master");
        }

        public List<ErrorRateViewEntity> FindErrorRateView()
        {
            return Find<ErrorRateViewEntity>("SELECT * FROM error_rate_view");
        }

        /// <summary>
        /// 無効な店舗(パスワードのある顧客がいない)のサーバIDを0にする
        /// </summary>
        public void DisableServerIdOfInvalidShops()
        {
            // Only rows with a non-zero server ID are touched, so update_date changes only for
            // shops that are actually being unassigned.
            MySqlCommand command = CreateCommand("UPDATE shop_master s SET s.server_id = 0, s.update_date = @now WHERE s.server_id <> 0 AND NOT " + ValidShop);
            command.Parameters.AddWithValue("@now", DateTime.Now);
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// 稼働中サーバにいない有効な店舗を、店舗数が最も少ない稼働中サーバへ割り当てる
        /// </summary>
        public void DispatchServerIdToEnableShops()
        {
            Dictionary<int, int> shopNumDic = new Dictionary<int, int>();
            List<int> shopIdList = new List<int>();

            // The LEFT JOIN with COUNT(s.shop_id) keeps a running server that has no shops, with a
            // count of 0, instead of dropping it.
            MySqlCommand command = CreateCommand("SELECT m.server_id, COUNT(s.shop_id) FROM server_master m LEFT JOIN shop_master s ON s.server_id = m.server_id WHERE m.server_state = @move GROUP BY m.server_id");
            command.Parameters.AddWithValue("@move", CommonDefine.ServerStatusMove);
            using (MySqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    shopNumDic.Add(reader.GetInt32(0), reader.GetInt32(1));
                }
            }

            // With no running server there is nowhere to assign shops, so they keep their current
            // server ID.
            if (shopNumDic.Count == 0)
            {
                return;
            }

            // Selects valid shops whose server ID is 0, unknown, or points to a server that is not
            // running.
            command = CreateCommand("SELECT s.shop_id FROM shop_master s WHERE " + ValidShop + " AND NOT EXISTS (SELECT 1 FROM server_master m WHERE m.server_id = s.server_id AND m.server_state = @move) ORDER BY s.shop_id");
            command.Parameters.AddWithValue("@move", CommonDefine.ServerStatusMove);
            using (MySqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    shopIdList.Add(reader.GetInt32(0));
                }
            }

            foreach (int shopId in shopIdList)
            {
                // Picks the least-loaded server, with ties going to the lowest ID. For example,
                // counts {1:5, 2:3, 3:3} pick server 2; after the increment server 2 has 4, so the
                // next shop goes to server 3.
                int serverId = shopNumDic.OrderBy(x => x.Value).ThenBy(x => x.Key).First().Key;

                command = CreateCommand("UPDATE shop_master SET server_id = @server, update_date = @now WHERE shop_id = @shop");
                command.Parameters.AddWithValue("@server", serverId);
                command.Parameters.AddWithValue("@now", DateTime.Now);
                command.Parameters.AddWithValue("@shop", shopId);
                command.ExecuteNonQuery();

                // Updating the count in memory keeps later picks balanced without querying again.
                shopNumDic[serverId]++;
            }
        }

        public void Dispose()
        {
            connection.Dispose();
        }

        private MySqlCommand CreateCommand(string prmSql)
        {
            return new MySqlCommand(prmSql, connection);
        }

        /// <summary>
        /// 検索結果を列名(スネークケース)でエンティティに詰める
        /// </summary>
        private List<T> Find<T>(string prmSql)
        {
            JArray rows = new JArray();

            using (MySqlDataReader reader = CreateCommand(prmSql).ExecuteReader())
            {
                while (reader.Read())
                {
                    JObject row = new JObject();

                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // NULL columns become JSON null, so NullDateConverter turns them into
                        // NullDate for DateTime properties.
                        row[reader.GetName(i)] = reader.IsDBNull(i) ? JValue.CreateNull() : JToken.FromObject(reader.GetValue(i));
                    }

                    rows.Add(row);
                }
            }

            // Columns match properties by their snake_case name, for example ip_address to
            // IPAddress. Columns with no matching property are ignored.
            return rows.ToObject<List<T>>(PhpAccess.Serializer);
        }
    }
}
