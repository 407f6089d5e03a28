/*
 * Builds a window with a toolbar holding the service speed item and a button that opens the
 * background dialog modally over it. An optional first argument replaces Config.ServiceUrl before
 * either is created.
 */
using System;
using System.Windows.Forms;

namespace SignIn.Example
{
    /// <summary>
    /// 示例：工具栏上的 ToolStripUrlSpeed 显示签到服务的响应时间（第一个参数为 Config.ServiceUrl），
    /// 按钮打开背景图片对话框 FullBg
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length > 0)
                Config.ServiceUrl = args[0];

            Form form = new Form();
            form.Text = "SignIn";
            ToolStrip toolStrip = new ToolStrip();
            toolStrip.Items.Add(new ToolStripUrlSpeed());
            Button button = new Button();
            button.Text = "背景图片..";
            button.SetBounds(12, 40, 120, 25);
            button.Click += delegate { new FullBg().ShowDialog(form); };
            form.Controls.Add(button);
            form.Controls.Add(toolStrip);
            Application.Run(form);
        }
    }
}
