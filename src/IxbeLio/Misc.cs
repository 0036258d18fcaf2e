/*
 * Small shared helpers. GetMinMax orders two integers. GetProgramFromExt reads, from the current
 * user's Explorer settings in the registry, the application tied to a file extension, then reads
 * that application's open command and splits it into an executable path and an argument string in
 * which %1 becomes {0}. Pair holds two public values of any types.
 */
using System;
using Microsoft.Win32;

namespace IxbeLio
{
    static class Misc
    {
        public static void GetMinMax(int a, int b, out int min, out int max)
        {
            // Equal inputs take the else branch, so min and max are the same.
            if (a > b)
            {
                min = b;
                max = a;
            }
            else
            {
                min = a;
                max = b;
            }
        }		
        
        
        public static string GetProgramFromExt(string ext, out string commandPath, out string commandArg)
        {
            // 拡張子から、使用されているアプリケーション名を取得する
            string appName;
            using (RegistryKey user = Registry.CurrentUser)
            {
                // The extension is lowercased first, so ".JPG" and ".jpg" read the same key. Its
                // Application value names the program used in the second lookup.
                string subKey = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\" + ext.ToLower();
                using (RegistryKey Rkey = user.OpenSubKey(subKey))
                    appName = (string)Rkey.GetValue("Application");
            }


            // アプリケーションの名前から、コマンドと引数を取得する
            string com;
            using (RegistryKey classes = Registry.ClassesRoot)
            {
                string subKey = @"Applications\" + appName + @"\shell\open\command";
                using (RegistryKey Rkey = classes.OpenSubKey(subKey))
                    com = (string)Rkey.GetValue("");
            }

            // コマンドと引数を、パスと引数に分割する
            // パスが " で囲まれていなければ、最初の空白までをパスとして " で囲む
            if (!com.StartsWith("\""))
                com = "\"" + com.Insert(com.IndexOf(' ') < 0 ? com.Length : com.IndexOf(' '), "\"");
            // Example: my.exe /v "%1" gets quoted to "my.exe" /v "%1" and then becomes "my.exe" /v
            // "{0}". That splits into "", my.exe, " /v ", {0}, "". Index 1 is the path, and the
            // loop rejoins index 2 onward with the quotes put back, giving a leading space then /v
            // "{0}".
            string[] comSpl = com.Replace("%1", "{0}").Split('"');
            commandPath = comSpl[1];

            // 引数は、パスの後ろをそのまま（"%1" の " も残して）つなぐ
            commandArg = "";
            for (int i = 2; i < comSpl.Length; ++i)
            {
                if (i == 2) commandArg += comSpl[i];
                else commandArg += "\"" + comSpl[i];
            }

            return appName;
        }
    }

    public class Pair<S, T>
    {
        public S First;
        public T Second;
        public Pair() { }
        public Pair(S first, T second)
        {
            First = first;
            Second = second;
        }
    }
}
