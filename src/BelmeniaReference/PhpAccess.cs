/*
 * Reaches the database through an HTTP JSON endpoint. Each public method calls Request with an
 * action ("find", "insert", "update" or "delete"), a table name, and optionally a row and a column
 * list, and the reply is parsed as JSON. The shared Serializer turns entities into snake_case
 * objects and back: it writes NullDate as null and reads null as NullDate. DBAccess reuses it for
 * rows read from MySQL. HTTP failures surface as a WebException from WebClient.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace BelmeniaReference
{
    /// <summary>
    /// PHPのWebバックエンド経由のDBアクセス(JSON)
    /// </summary>
    public static class PhpAccess
    {
        /// <summary>
        /// 列名(スネークケース)とエンティティの変換
        /// </summary>
        internal static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new SnakeCaseNamingStrategy() },
            Converters = { new NullDateConverter() }
        });

        /// <summary>
        /// Sent as "columns" on server updates; server_id, regist_date, version and memory are not
        /// in the list.
        /// </summary>
        private static readonly List<string> ServerColumns = new List<string>
        {
            "ip_address", "user_id", "user_password", "control_panel_url", "server_state", "server_note", "update_date"
        };

        /// <summary>
        /// Sent as "columns" on customer updates; belmenia_id and belmenia_password are not in the
        /// list.
        /// </summary>
        private static readonly List<string> CustomerColumns = new List<string>
        {
            "shop_num", "change_shop_num", "order_date", "update_date"
        };

        public static List<ServerMasterEntity> FindServerMaster()
        {
            return Request("find", "server_master").ToObject<List<ServerMasterEntity>>(Serializer);
        }

        public static List<ShopMasterEntity> FindShopMaster()
        {
            return Request("find", "shop_master").ToObject<List<ShopMasterEntity>>(Serializer);
        }

        public static List<CustomerMasterEntity> FindCustomerMaster()
        {
            return Request("find", "customer_master").ToObject<List<CustomerMasterEntity>>(Serializer);
        }

        public static void InsertServerMaster(ServerMasterEntity prmEntity)
        {
            Request("insert", "server_master", prmEntity);
        }

        public static void UpdateServerMaster(ServerMasterEntity prmEntity)
        {
            Request("update", "server_master", prmEntity, ServerColumns);
        }

        public static void DeleteServerMaster(int prmServerId)
        {
            // Only ServerID is set here. The other fields serialize as their defaults, with
            // strings as null and dates as null through NullDateConverter.
            Request("delete", "server_master", new ServerMasterEntity { ServerID = prmServerId });
        }

        /// <summary>
        /// 店舗マスタ更新(指定した列のみ)
        /// </summary>
        public static void UpdateShopMaster(ShopMasterEntity prmEntity, List<string> prmColumns)
        {
            Request("update", "shop_master", prmEntity, prmColumns);
        }

        public static void UpdateCustomerMaster(CustomerMasterEntity prmEntity)
        {
            Request("update", "customer_master", prmEntity, CustomerColumns);
        }

        /// <summary>
        /// バックエンドへ送信(エラーは例外)
        /// </summary>
        private static JToken Request(string prmAction, string prmTable, object prmEntity = null, List<string> prmColumns = null)
        {
            JObject request = new JObject();
            request["action"] = prmAction;
            request["table"] = prmTable;

            if (prmEntity != null)
            {
                // The whole entity is serialized, whatever the column list says.
                request["row"] = JObject.FromObject(prmEntity, Serializer);
            }

            if (prmColumns != null)
            {
                request["columns"] = new JArray(prmColumns);
            }

            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                client.Credentials = new NetworkCredential(ConfigurationManager.AppSettings["PhpUser"], ConfigurationManager.AppSettings["PhpPassword"]);
                client.Headers[HttpRequestHeader.ContentType] = "application/json";

                // The reply must be valid JSON, or JToken.Parse throws.
                return JToken.Parse(client.UploadString(ConfigurationManager.AppSettings["PhpUrl"], request.ToString()));
            }
        }

        /// <summary>
        /// 日付は"yyyy-MM-dd HH:mm:ss"、NULLはCommonDefine.NullDate
        /// </summary>
        private class NullDateConverter : IsoDateTimeConverter
        {
            public NullDateConverter()
            {
                // Dates are written with a space in place of ISO's "T" and with no offset.
                DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
            }

            public override bool CanConvert(Type objectType)
            {
                // Limited to DateTime, so other types keep the default handling.
                return objectType == typeof(DateTime);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                // NullDate goes out as JSON null instead of a MinValue date string.
                if ((DateTime)value == CommonDefine.NullDate)
                {
                    writer.WriteNull();
                }
                else
                {
                    base.WriteJson(writer, value, serializer);
                }
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                // Null tokens are handled here because the base ReadJson rejects null for a
                // non-nullable DateTime.
                return reader.TokenType == JsonToken.Null ? CommonDefine.NullDate : base.ReadJson(reader, objectType, existingValue, serializer);
            }
        }
    }
}
