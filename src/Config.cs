/*
 * Holds process-wide settings as mutable static fields that any code can read and write. There is
 * no locking, and every value lives for the life of the process, starting from the defaults below.
 * ServiceUrl turns a stored base address into a full .asmx endpoint each time it is read. Version
 * and VersionID derive numbers from the executing assembly's file version. Errors parses code=text
 * pairs into the shared ErrorList.
 */
using System;
using System.Collections.Generic;
using System.Net;
namespace SignIn
{
    public class Config
    {
        /// <summary>
        /// Fixed zh-CN culture for number parsing, so version numbers do not depend on the
        /// machine's regional settings.
        /// </summary>
        public static IFormatProvider iFormatProvider = System.Globalization.CultureInfo.CreateSpecificCulture("zh-CN");
        /// <summary>
        /// UserName and Password start as null and stay null until code elsewhere assigns them, so
        /// readers must allow for null.
        /// </summary>
        public static string UserName = null;
        public static string Password = null;
        /// <summary>
        /// Holds the address exactly as it was set; ServiceUrl derives the endpoint from it on
        /// every read, so a change here shows up at the next read.
        /// </summary>
        public static string serviceUrl = null;
        public static string ServiceUrl
        {
            get
            {
                if (!string.IsNullOrEmpty(serviceUrl) && !serviceUrl.Trim().ToLower().EndsWith(".asmx"))
                {
                    if (serviceUrl.Trim().EndsWith("/"))
                        return serviceUrl.Trim() + "webapi/fingersignin.asmx";
                    else
                        return serviceUrl.Trim() + "/webapi/fingersignin.asmx";
                }
                else
                    return serviceUrl;
            }
            set { serviceUrl = value; }
        }
        public static string SchoolName = "";
        public static bool AutoRun = false;
        public static bool AutoLogin = false;
        public static bool ShowPhoto = false;
        public static bool Keyboard = false;
        public static bool Print = false;
        public static bool Details = false;
        public static int UpdateType = 1;
        public static int SoundMode = 0;//声音提示模式0女声，1男声
        public static int AutoSoundID = 0;//默认声音ID
        public static string FullBackGround = "";
        public static int USB_ClassType = -1;//考勤机USB模式时考勤机号
        public static int Serial_ClassType = -1;//考勤机串口模式时考勤机号
        /// <summary>
        /// Set when the class is first touched, so it holds the load time until something reassigns
        /// it.
        /// </summary>
        public static DateTime ServerTime = DateTime.Now;//上次校时时间
        public static DateTime LastFingerDate = DateTime.MinValue;//数据库中指纹的日期
        public static int AlgorithmVersion = 9;
        public static int Threshold = 10;
        public static int Score = 8;
        public static int UpdateInterval = 10;
        public static int SignInInterval = 5;
        public static CookieContainer Cookie = null;
        public static decimal MTVersion = 0;
        public static int ReportID = 0;
        /// <summary>
       /// 是否自动打印告警记录
       /// </summary>
        public static bool AutoPrintAttend = false;

        public static decimal Version
        {
            get
            {
                string strVer = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion;
                string[] ss = strVer.Split(new char[] { '.' });
                // This needs a four-part FileVersion; fewer parts throws IndexOutOfRangeException.
                return Convert.ToDecimal(ss[0] + "." + ss[1] + ss[2] + ss[3], iFormatProvider);
            }
        }
        public static string VersionID
        {
            get
            {
                string strVer = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion;
                string[] ss = strVer.Split(new char[] { '.' });
                return ss[0] + "." + ss[1];
            }
        }

        public static Dictionary<int, string> ErrorList = null;

        /// <summary>
        /// Each entry must be "code=text" with an integer code. A duplicate code makes
        /// Dictionary.Add throw, and an entry without '=' throws IndexOutOfRangeException.
        /// </summary>
        public static Dictionary<int, string> Errors(string[] error)
        {
            Dictionary<int, string> result = new Dictionary<int, string>();
            foreach (string errorStr in error)
            {
                string[] _error = errorStr.Split(new char[] { '=' });
                // Example: {"1=Timeout", "2=Busy"} maps 1 to "Timeout" and 2 to "Busy". Only the
                // first two pieces are kept, so "5=a=b" maps 5 to "a".
                result.Add(int.Parse(_error[0]), _error[1]);
            }
            // Replaces the shared ErrorList as a side effect.
            ErrorList = result;
            return result;
        }

        //离线模式
        public static bool Offline = false;
    }
}
