/*
 * Checks how Config normalises the service URL, its version values and its error-list parsing, and
 * the format the log writer produces.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace SignIn.Tests
{
    public class ConfigAndLogTests
    {
        [Fact]
        public void ServiceUrlPointsAtTheWebService()
        {
            Config.ServiceUrl = "http://127.0.0.1:8000/app";
            Assert.Equal("http://127.0.0.1:8000/app/webapi/fingersignin.asmx", Config.ServiceUrl);
            Config.ServiceUrl = "http://127.0.0.1:8000/app/";
            Assert.Equal("http://127.0.0.1:8000/app/webapi/fingersignin.asmx", Config.ServiceUrl);
            Config.ServiceUrl = "http://127.0.0.1:8000/app/Other.ASMX";
            Assert.Equal("http://127.0.0.1:8000/app/Other.ASMX", Config.ServiceUrl);
        }

        [Fact]
        public void VersionComesFromTheFileVersion()
        {
            Assert.Equal(2.003m, Config.Version);
            Assert.Equal("2.0", Config.VersionID);
        }

        [Fact]
        public void ErrorsParsesCodeEqualsTextLines()
        {
            Dictionary<int, string> errors = Config.Errors(new string[] { "1=密码错误", "20=no user" });
            Assert.Equal(2, errors.Count);
            Assert.Equal("密码错误", errors[1]);
            Assert.Equal("no user", errors[20]);
            Assert.Same(errors, Config.ErrorList);
            // A line with no = sign throws rather than being skipped.
            Assert.Throws<IndexOutOfRangeException>(() => Config.Errors(new string[] { "3" }));
        }

        [Fact]
        public void WLogAppendsTheMessageAndABlankLine()
        {
            string log = Path.Combine(Application.StartupPath, "log.txt");
            // File.Delete does not fail on a missing file, so the log starts empty and only this
            // test's two messages are compared.
            File.Delete(log);
            Tools.WLog("first");
            Tools.WLog("second");
            string nl = Environment.NewLine;
            Assert.Equal("first" + nl + nl + "second" + nl + nl, File.ReadAllText(log));
        }
    }
}
