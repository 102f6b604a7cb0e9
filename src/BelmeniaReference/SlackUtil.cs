/*
 * Posts a text message to the Slack incoming webhook whose URL is in the app settings. The body is
 * {"text": ...} sent as UTF-8 JSON, and an HTTP failure is thrown to the caller as a WebException.
 */
using System.Configuration;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace BelmeniaReference
{
    /// <summary>
    /// Slack通知(Incoming Webhook)
    /// </summary>
    public static class SlackUtil
    {
        /// <summary>
        /// メッセージ送信(失敗は例外)
        /// </summary>
        public static void SendMessage(string prmText)
        {
            JObject message = new JObject();
            message["text"] = prmText;

            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                client.UploadString(ConfigurationManager.AppSettings["SlackWebhookUrl"], message.ToString());
            }
        }
    }
}
