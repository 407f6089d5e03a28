/*
 * A label that times an HTTP request to the configured service URL on a pool thread and posts the
 * result back to the UI thread. It repeats every five seconds once its window handle exists, and
 * the timer is released with the control.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Threading;
using System.Windows.Forms;

namespace SignIn
{
    /// <summary>
    /// 显示签到服务 (Config.ServiceUrl) 的响应时间（毫秒），控件存在期间定时重新测量。
    /// 任何 HTTP 应答（包括错误状态）都算应答；没有地址或没有应答时显示“无法连接”。
    /// </summary>
    public class UrlSpeed : Label
    {
        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

        public UrlSpeed()
        {
            this.MinimumSize = new Size(80, 0);
            this.TextAlign = ContentAlignment.MiddleCenter;
            timer.Interval = 5000;
            timer.Tick += new EventHandler(timer_Tick);
        }

        /// <summary>
        /// Measuring starts only after the handle exists, because the result is delivered with
        /// BeginInvoke, which needs one.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Measure();
            timer.Start();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            Measure();
        }

        #region 测速

        /// <summary>
        /// 在线程池中请求，测完后回到界面线程显示
        /// </summary>
        private void Measure()
        {
            // The URL is read on the UI thread and captured, so a change to it is picked up by the
            // next round, not the running one.
            string url = Config.ServiceUrl;
            ThreadPool.QueueUserWorkItem(delegate
            {
                long ms = GetSpeed(url);
                try
                {
                    // With a five-second tick and a five-second request timeout, rounds can
                    // overlap, and the label shows whichever finished last.
                    BeginInvoke(new MethodInvoker(delegate
                    {
                        this.Text = ms < 0 ? "无法连接" : ms + " ms";
                    }));
                }
                catch (InvalidOperationException)
                {
                    // 控件已释放
                }
            });
        }

        /// <summary>
        /// 返回请求所用毫秒数，没有地址或没有应答时返回 -1
        /// </summary>
        private static long GetSpeed(string url)
        {
            if (string.IsNullOrEmpty(url))
                return -1;
            Stopwatch sw = Stopwatch.StartNew();
            try
            {
                WebRequest request = WebRequest.Create(url);
                request.Timeout = 5000;
                request.GetResponse().Close();
            }
            catch (WebException ex)
            {
                // 错误状态也是应答
                if (ex.Response == null)
                    return -1;
                ex.Response.Close();
            }
            catch
            {
                // Errors other than WebException, such as a malformed address rejected by
                // WebRequest.Create, count as no answer.
                return -1;
            }
            return sw.ElapsedMilliseconds;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
