/*
 * Small helpers: a check that an ID and password are both present, and two registry reads, one for
 * the installed .NET Framework 4 version and one for the default browser's executable.
 */
using Microsoft.Win32;

namespace BelmeniaReference
{
    /// <summary>
    /// ID/パスワードの確認
    /// </summary>
    public static class Check
    {
        public static bool IsValidId(string prmId, string prmPassword)
        {
            // Null and "" both count as missing, in line with the ValidShop SQL in DBAccess.
            return !string.IsNullOrEmpty(prmId) && !string.IsNullOrEmpty(prmPassword);
        }
    }

    /// <summary>
    /// .NET Frameworkのバージョン(レジストリ)
    /// </summary>
    public static class FrameworkUtil
    {
        public static string GetFrameworkVersion()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
            {
                // Returns "" when the key or value is missing, or when the value is not a string.
                return (key == null ? null : key.GetValue("Version") as string) ?? "";
            }
        }
    }

    /// <summary>
    /// 規定のブラウザ(レジストリ)
    /// </summary>
    public static class Browser
    {
        /// <summary>
        /// httpのopenコマンドからプログラムのパスを取り出す
        /// </summary>
        public static string GetDefaultBrowserExePath()
        {
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(@"http\shell\open\command"))
            {
                string command = ((string)key.GetValue("")).Trim();

                if (command.StartsWith("\""))
                {
                    // For example, "\"C:\\b\\x.exe\" -url" gives C:\b\x.exe; the quotes allow
                    // spaces in the path.
                    return command.Substring(1, command.IndexOf('"', 1) - 1);
                }

                int space = command.IndexOf(' ');
                // Without quotes, the path is everything before the first space, or the whole
                // command if there is no space.
                return space < 0 ? command : command.Substring(0, space);
            }
        }
    }
}
