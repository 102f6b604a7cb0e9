/*
 * Sends plain-text mail over SMTP, using the host, port, sender, SSL flag and optional credentials
 * from the app settings. SendMail wraps a single address in a list so both methods build the
 * message the same way.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Net.Mail;
using System.Text;

namespace BelmeniaReference
{
    /// <summary>
    /// メール送信(SMTP。本番はSendGridのリレー)
    /// </summary>
    public static class MailUtil
    {
        public static void SendMail(string prmTo, string prmTitle, string prmBody)
        {
            SendMultipleMail(new List<string> { prmTo }, prmTitle, prmBody);
        }

        /// <summary>
        /// 全員宛に1通送信(失敗は例外)
        /// </summary>
        public static void SendMultipleMail(List<string> prmAddressList, string prmTitle, string prmBody)
        {
            using (MailMessage message = new MailMessage())
            using (SmtpClient client = new SmtpClient(ConfigurationManager.AppSettings["SmtpHost"], int.Parse(ConfigurationManager.AppSettings["SmtpPort"])))
            {
                message.From = new MailAddress(ConfigurationManager.AppSettings["MailFrom"]);
                foreach (string address in prmAddressList)
                {
                    // All recipients go on the To line of one message, so each recipient sees the
                    // others' addresses.
                    message.To.Add(address);
                }
                message.Subject = prmTitle;
                message.Body = prmBody;
                // UTF-8 for both subject and body so that Japanese text is encoded correctly.
                message.SubjectEncoding = Encoding.UTF8;
                message.BodyEncoding = Encoding.UTF8;

                // bool.Parse throws if the setting is missing or is not "true" or "false".
                client.EnableSsl = bool.Parse(ConfigurationManager.AppSettings["SmtpEnableSsl"]);
                // Without SmtpUser, the client sends without credentials.
                if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["SmtpUser"]))
                {
                    client.Credentials = new NetworkCredential(ConfigurationManager.AppSettings["SmtpUser"], ConfigurationManager.AppSettings["SmtpPassword"]);
                }

                client.Send(message);
            }
        }
    }
}
