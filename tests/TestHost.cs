/*
 * Prepares a shared Windows Forms test environment. It writes an app.config beside the test host
 * that points the connection string at a fixed temp .mdb file, and it offers a helper that pumps
 * window messages until a condition holds.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

// 各测试共用 Config 的静态字段、app.config 与注册表目录，不能并行
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SignIn.Tests
{
    /// <summary>
    /// 测试宿主：程序目录 (Application.StartupPath) 是测试宿主自己的目录，app.config 放在那里
    /// </summary>
    internal static class TestHost
    {
        /// <summary>
        /// A fixed path is used, so every run reuses the same file in the temp folder.
        /// </summary>
        public static readonly string DatabaseFile = Path.Combine(Path.GetTempPath(), "signin-tests.mdb");

        public static string AppConfigFile
        {
            get { return Path.Combine(Application.StartupPath, "app.config"); }
        }

        /// <summary>
        /// 写入测试用 app.config：数据库为 DatabaseFile，providerName 为 Jet 4.0
        /// </summary>
        public static void WriteAppConfig()
        {
            // Replaces any existing app.config, and sets FullBackGround to an empty value.
            File.WriteAllText(AppConfigFile, "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><connectionStrings>" +
                "<add name=\"connectionString\" connectionString=\"" + DatabaseFile + "\" />" +
                "<add name=\"providerName\" connectionString=\"\" providerName=\"Microsoft.Jet.OLEDB.4.0\" />" +
                "</connectionStrings><appSettings><add key=\"FullBackGround\" value=\"\" /></appSettings></configuration>");
        }

        /// <summary>
        /// 处理窗口消息，直到 done 为真或超过 10 秒
        /// </summary>
        public static bool WaitFor(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            // Each pass pumps pending messages, then sleeps 20 ms, giving at most about 500 passes
            // in 10 seconds.
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            // done is checked again so the result shows whether the condition holds now, rather
            // than just whether time ran out.
            return done();
        }
    }
}
