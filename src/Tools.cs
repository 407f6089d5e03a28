/*
 * Appends log text to log.txt in the startup folder.
 */
using System.IO;
using System.Windows.Forms;
namespace SignIn
{
    public class Tools
    {
        #region 写日志文件

        public static void WLog(string msg)
        {
            // The append flag keeps earlier entries; each message is followed by a blank separator
            // line.
            StreamWriter sWritter = new StreamWriter(Application.StartupPath + "\\log.txt", true);
            sWritter.WriteLine(msg);
            sWritter.WriteLine();
            sWritter.Close();
        }
        #endregion
    }
}
