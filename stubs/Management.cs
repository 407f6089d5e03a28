// 替身 (stand-in)：Mono 的 System.Management 运行时抛 NotImplementedException，
// 此文件在非 Windows 下代替 WMI，只回答 AdapterInfo 发出的 Win32_NetworkAdapter 查询。
// 网卡取自 Linux 的 /sys/class/net，或环境变量 SIGNIN_SYSFS_NET 所指的同样结构的目录：
// type 为 1（以太网）且有 address 的每个接口一个对象。
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace System.Management
{
    internal class ManagementObjectSearcher : ComponentModel.Component
    {
        /// <summary>
        /// The query string is ignored in this stub, unlike System.Management, which runs it as a
        /// WQL query; every call lists the same interfaces whatever was asked.
        /// </summary>
        public ManagementObjectSearcher(string queryString)
        {
        }

        public ManagementObjectCollection Get()
        {
            string root = Environment.GetEnvironmentVariable("SIGNIN_SYSFS_NET");
            if (string.IsNullOrEmpty(root))
                root = "/sys/class/net";
            string[] dirs = Directory.GetDirectories(root);
            Array.Sort(dirs, StringComparer.Ordinal);

            ManagementObjectCollection result = new ManagementObjectCollection();
            foreach (string dir in dirs)
            {
                string address = ReadText(Path.Combine(dir, "address"));
                if (ReadText(Path.Combine(dir, "type")) != "1" || string.IsNullOrEmpty(address))
                    continue;
                string name = Path.GetFileName(dir);
                string device = ReadLink(Path.Combine(dir, "device"));

                ManagementObject mbo = new ManagementObject();
                mbo.Properties["AdapterType"] = "Ethernet 802.3";
                mbo.Properties["Index"] = int.Parse(ReadText(Path.Combine(dir, "ifindex")));
                mbo.Properties["MacAddress"] = address.ToUpper();
                mbo.Properties["Name"] = name;
                mbo.Properties["NetConnectionID"] = name;
                mbo.Properties["PNPDeviceID"] = device != null ? Path.GetFileName(device) : null;
                result.Items.Add(mbo);
            }
            return result;
        }

        private static string ReadText(string file)
        {
            return File.Exists(file) ? File.ReadAllText(file).Trim() : null;
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int readlink(string path, byte[] buffer, int size);

        /// <summary>
        /// 符号链接指向的路径，不是链接时返回 null
        /// </summary>
        private static string ReadLink(string path)
        {
            byte[] buffer = new byte[4096];
            int length = readlink(path, buffer, buffer.Length);
            return length > 0 ? Encoding.UTF8.GetString(buffer, 0, length) : null;
        }
    }

    internal class ManagementObjectCollection : IEnumerable, IDisposable
    {
        internal List<ManagementObject> Items = new List<ManagementObject>();

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        /// <summary>
        /// 替身不占 WMI 资源，无可释放
        /// </summary>
        public void Dispose()
        {
        }
    }

    internal class ManagementObject : ComponentModel.Component
    {
        internal Dictionary<string, object> Properties = new Dictionary<string, object>();

        public object this[string propertyName]
        {
            get { return Properties[propertyName]; }
        }
    }
}
