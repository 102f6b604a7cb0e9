using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using BelmeniaReference;
using MySqlConnector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VelroTec.Tests
{
    /// <summary>
    /// The program's main window, shown and loaded as Program.Main does it, on the tests' UI
    /// thread; its timer is stopped once it has started, so that each timed job runs only when a
    /// test calls it. It opens only where its first tick can't be a 5- or 10-minute mark, and with
    /// no update schedule on the FTP server. Disposing stops its log writer and closes it.
    /// </summary>
    public sealed class MainWindow : IDisposable
    {
        public readonly FrmMain Form;

        public MainWindow()
        {
            Stage.AwayFromMarks();
            File.Delete(Path.Combine(Stage.Run, "ftp/ServerManager/App/upschedule.xml"));
            File.Delete(Define.UpScheduleSavePath);
            Form = Stage.OnUi(() =>
            {
                FrmMain form = new FrmMain();
                IntPtr handle = form.Handle;
                form.Show();
                return form;
            });
            Stage.Until(() => Stage.Get<System.Threading.Timer>(Form, "mainTimer") != null && !Stage.OnUi(() => Form.PicLoading.Visible));
            Stage.Get<System.Threading.Timer>(Form, "mainTimer").Dispose();
        }

        public T Control<T>(string name)
        {
            return Stage.Get<T>(Form, name);
        }

        public void Dispose()
        {
            Stage.Set(Form, "workStatus", -1);
            Thread.Sleep(200);
            Stage.OnUi(() => Form.Dispose());
        }
    }

    /// <summary>
    /// What the tests stand on: a UI thread, modal dialogs answered on it, the database, and what
    /// the stand-ins record.
    /// </summary>
    public static class Stage
    {
        public static readonly string Run = Path.Combine(FindRoot(), ".run");

        private static Form host;
        private static Exception failure;
        private static readonly ManualResetEvent Ready = StartUiThread();

        private static ManualResetEvent StartUiThread()
        {
            // a control touched off its own thread fails at once, instead of racing Mono's painting
            Control.CheckForIllegalCrossThreadCalls = true;

            // the folders the start makes, for the dialogs that tests open without it
            foreach (string dir in Define.DirList)
            {
                Directory.CreateDirectory(dir);
            }

            ManualResetEvent ready = new ManualResetEvent(false);
            Thread thread = new Thread(() =>
            {
                try
                {
                    host = new Form();
                    IntPtr handle = host.Handle;
                }
                catch (Exception ex)
                {
                    // the test host swallows a thread's exception: each test fails with it instead
                    failure = ex;
                }
                ready.Set();
                Application.Run();
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return ready;
        }

        /// <summary>
        /// Waits while a timer tick soon could fall on a 5- or 10-minute mark.
        /// </summary>
        public static void AwayFromMarks()
        {
            while (DateTime.Now.Minute % 5 == 0 || (DateTime.Now.Minute % 5 == 4 && DateTime.Now.Second > 40))
            {
                Thread.Sleep(1000);
            }
        }

        public static T OnUi<T>(Func<T> function)
        {
            Ready.WaitOne();
            if (failure != null)
            {
                throw new InvalidOperationException("no UI thread (is the display up?)", failure);
            }
            return (T)host.Invoke(function);
        }

        public static void OnUi(Action action)
        {
            OnUi(() => { action(); return 0; });
        }

        /// <summary>
        /// Runs the action on the UI thread; each modal form it opens is handed in turn to the
        /// next answer, which closes it. Gives the text of each (a message box's message).
        /// </summary>
        public static List<string> Answering(Action action, params Action<Form>[] answers)
        {
            List<string> texts = new List<string>();
            OnUi(() =>
            {
                HashSet<Form> seen = new HashSet<Form>(Application.OpenForms.Cast<Form>());
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (sender, e) =>
                {
                    Form modal = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible && !seen.Contains(f));
                    if (modal != null)
                    {
                        seen.Add(modal);
                        FieldInfo message = modal.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        texts.Add(message == null ? modal.Text : (string)message.GetValue(modal));
                        // one more than the test answers is cancelled, so that the count fails instead of hanging
                        (texts.Count <= answers.Length ? answers[texts.Count - 1] : Cancel)(modal);
                    }
                };
                timer.Start();
                try
                {
                    action();
                }
                finally
                {
                    timer.Dispose();
                }
            });
            Assert.Equal(answers.Length, texts.Count);
            return texts;
        }

        public static readonly Action<Form> Ok = form => form.DialogResult = DialogResult.OK;
        public static readonly Action<Form> Cancel = form => form.DialogResult = DialogResult.Cancel;

        /// <summary>
        /// Calls a private method (an event handler: sender and EventArgs are filled in).
        /// </summary>
        public static object Call(object target, string name, params object[] args)
        {
            MethodInfo method = target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            if (args.Length == 0 && method.GetParameters().Length == 2)
            {
                args = new object[] { null, EventArgs.Empty };
            }
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        public static T Get<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        public static void Set(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        public static void Until(Func<bool> condition)
        {
            for (int i = 0; i < 300 && !condition(); i++)
            {
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }

        /// <summary>
        /// Runs SQL against the program's database; values are parameters @p0, @p1, ...
        /// </summary>
        public static void Sql(string sql, params object[] values)
        {
            Scalar(sql, values);
        }

        public static string Scalar(string sql, params object[] values)
        {
            using (MySqlConnection connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["VelroTec"].ConnectionString))
            {
                connection.Open();
                MySqlCommand command = new MySqlCommand(sql, connection);
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }
                return Convert.ToString(command.ExecuteScalar());
            }
        }

        /// <summary>
        /// Empties the tables and adds servers (id, state, minutes since the heartbeat).
        /// </summary>
        public static void Servers(params object[][] servers)
        {
            Sql("DELETE FROM server_master; DELETE FROM shop_master; DELETE FROM customer_master; DELETE FROM error_log; DELETE FROM kakumei_alert_master");
            foreach (object[] server in servers)
            {
                Sql("INSERT INTO server_master (server_id, ip_address, user_id, user_password, control_panel_url, server_state, server_note, regist_date, update_date, version, memory) VALUES (@p0, @p1, @p2, 'pw', @p3, @p4, '', @p5, @p5, '1.0.0.0', 4096)",
                    server[0], "10.0.0." + server[0], "user" + server[0], server.Length > 3 ? server[3] : "", server[1], DateTime.Now.AddMinutes(-(int)server[2]));
            }
        }

        /// <summary>
        /// Waits, from now on, for what a stand-in appends to its record file in .run.
        /// </summary>
        public static Func<Func<string, bool>, string> Record(string file)
        {
            string path = Path.Combine(Run, file);
            long start = File.Exists(path) ? new FileInfo(path).Length : 0;
            return until =>
            {
                string text = "";
                Until(() =>
                {
                    using (FileStream stream = new FileStream(path, FileMode.OpenOrCreate, System.IO.FileAccess.Read, FileShare.ReadWrite))
                    {
                        stream.Position = Math.Min(start, stream.Length);
                        text = new StreamReader(stream).ReadToEnd();
                    }
                    return until(text);
                });
                return text;
            };
        }

        /// <summary>
        /// The mails in what the SMTP stand-in printed: recipients, subject and body, decoded.
        /// </summary>
        public static List<string[]> Mails(string printed)
        {
            List<string[]> mails = new List<string[]>();
            foreach (Match mail in Regex.Matches(printed, @"\nTo: (.*?)\r?\n.*?Subject: (.*?)\r?\n.*?\r?\n\r?\n(.*?)\r?\n-+ END MESSAGE", RegexOptions.Singleline))
            {
                string subject = Regex.Replace(mail.Groups[2].Value, @"=\?utf-8\?([QB])\?(.*?)\?=", word => word.Groups[1].Value == "B"
                    ? Encoding.UTF8.GetString(Convert.FromBase64String(word.Groups[2].Value))
                    : Encoding.UTF8.GetString(Regex.Matches(word.Groups[2].Value.Replace('_', ' '), "=([0-9A-F]{2})|.").Cast<Match>()
                        .Select(c => c.Groups[1].Success ? Convert.ToByte(c.Groups[1].Value, 16) : (byte)c.Value[0]).ToArray()), RegexOptions.IgnoreCase);
                mails.Add(new[] { mail.Groups[1].Value, subject, Encoding.UTF8.GetString(Convert.FromBase64String(mail.Groups[3].Value.Replace("\n", "").Replace("\r", ""))) });
            }
            return mails;
        }

        /// <summary>
        /// Waits until the log writer has written an entry whose title starts so, since the given
        /// time, and has read the generations again (Log.WholeLogList, which ログ表示 shows).
        /// </summary>
        public static LogData Logged(string title, DateTime since)
        {
            LogData found = null;
            Until(() =>
            {
                try
                {
                    found = Log.WholeLogList.Count == Log.Generation ? Log.WholeLogList[0].LastOrDefault(l => l.Title.StartsWith(title) && l.Date >= since) : null;
                }
                catch (ArgumentOutOfRangeException)
                {
                    // the writer is reading the generations again
                }
                return found != null;
            });
            return found;
        }

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            }
            return dir;
        }
    }
}
