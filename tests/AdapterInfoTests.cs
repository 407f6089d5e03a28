/*
 * Checks AdapterInfo and the MAC code against fake network interfaces, written as sysfs-style
 * folders and read through the System.Management stub, plus registry keys under a Mono registry
 * directory. Each test gets its own interface folder, named with a fresh GUID and deleted on
 * dispose, while the registry directory is shared. The expected values show how raw interface data
 * reaches AdapterInfo: the MAC, connection ID and device ID are upper-cased, and interfaces
 * without type 1 or without an address are dropped.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Xunit;

namespace SignIn.Tests
{
    /// <summary>
    /// 网卡取自测试建的 sysfs 式目录（SIGNIN_SYSFS_NET），注册表是测试自己的目录（MONO_REGISTRY_PATH，进程内只读一次）
    /// </summary>
    public class AdapterInfoTests : IDisposable
    {
        private const string ClassKey = @"SYSTEM\CurrentControlSet\Control\Class\{4D36E972-E325-11CE-BFC1-08002BE10318}";
        private const string NetworkKey = @"SYSTEM\CurrentControlSet\Control\Network\{4D36E972-E325-11CE-BFC1-08002BE10318}";
        private static readonly string registry = Path.Combine(Path.GetTempPath(), "signin-registry");
        private readonly string net = Path.Combine(Path.GetTempPath(), "signin-net-" + Guid.NewGuid().ToString("N"));

        [DllImport("libc")]
        private static extern int symlink(string target, string path);

        public AdapterInfoTests()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
            Environment.SetEnvironmentVariable("SIGNIN_SYSFS_NET", net);
            // Tests share one registry store, so SYSTEM is wiped here, and false keeps a missing
            // tree from throwing.
            Registry.LocalMachine.DeleteSubKeyTree("SYSTEM", false);
        }

        public void Dispose()
        {
            Directory.Delete(net, true);
        }

        private void AddInterface(string name, string type, string address, int index, string device)
        {
            string dir = Directory.CreateDirectory(Path.Combine(net, name)).FullName;
            File.WriteAllText(Path.Combine(dir, "type"), type + "\n");
            File.WriteAllText(Path.Combine(dir, "address"), address + "\n");
            File.WriteAllText(Path.Combine(dir, "ifindex"), index + "\n");
            // The link target need not exist, since the stub only reads the link text and keeps
            // its last segment: ../../devices/virtio2 yields virtio2.
            if (device != null)
                symlink("../../devices/" + device, Path.Combine(dir, "device"));
        }

        [Fact]
        public void ItemsListTheEthernetInterfacesWithTheirMacs()
        {
            AddInterface("eth0", "1", "02:fc:00:00:00:01", 2, "virtio2");
            // Both of these are dropped: lo has type 772, and sit0's address is empty once the
            // newline is trimmed.
            AddInterface("lo", "772", "00:00:00:00:00:00", 1, null);
            AddInterface("sit0", "1", "", 3, null);

            AdapterInfo info = new AdapterInfo();

            Assert.Equal(1, info.Items.Count);
            AdapterInfo.Adapter eth0 = info.Items[0];
            Assert.Equal("02:FC:00:00:00:01", eth0.MacAddress);
            Assert.Equal(2, eth0.Index);
            Assert.Equal("eth0", eth0.Name);
            Assert.Equal("ETH0", eth0.NetConnectionID);
            // The stub passes virtio2 from the device link, and the test expects AdapterInfo to
            // upper-case it, as it does eth0 for the connection ID.
            Assert.Equal("VIRTIO2", eth0.PNPDeviceID);
            Assert.Same(eth0, info.LocalAdapter);
        }

        [Fact]
        public void LocalAdapterTakesAnAtNameThenALocalConnectionThenTheFirst()
        {
            AddInterface("A0", "1", "00:00:00:00:00:0a", 2, null);
            AddInterface("Local connection", "1", "00:00:00:00:00:0c", 3, null);
            AddInterface("B@dial", "1", "00:00:00:00:00:0b", 4, null);
            // Directories are read in ordinal order (A0, B@dial, Local connection), yet the name
            // with @ wins over both.
            Assert.Equal("B@dial", new AdapterInfo().LocalAdapter.Name);

            Directory.Delete(Path.Combine(net, "B@dial"), true);
            Assert.Equal("Local connection", new AdapterInfo().LocalAdapter.Name);

            Directory.Delete(Path.Combine(net, "Local connection"), true);
            AddInterface("B0", "1", "00:00:00:00:00:0b", 4, null);
            // With neither an @ name nor the local connection left, the first in order, A0, is
            // chosen over B0.
            Assert.Equal("A0", new AdapterInfo().LocalAdapter.Name);
        }

        [Fact]
        public void PhysicalIsFalseWhenTheRegistryGivesANetworkAddress()
        {
            AddInterface("eth0", "1", "02:fc:00:00:00:01", 2, "0000:00:03.0");
            AddInterface("eth1", "1", "02:fc:00:00:00:02", 3, "0000:00:04.0");
            using (RegistryKey card = Registry.LocalMachine.CreateSubKey(ClassKey + @"\0001"))
            {
                card.SetValue("NetCfgInstanceId", "{6A1C7B3E-0000-4000-8000-000000000001}");
            }
            using (RegistryKey connection = Registry.LocalMachine.CreateSubKey(NetworkKey + @"\{6A1C7B3E-0000-4000-8000-000000000001}\Connection"))
            {
                connection.SetValue("Name", "eth0");
                connection.SetValue("PnpInstanceID", "0000:00:03.0");
            }
            // The registry ties eth0 to its device through NetCfgInstanceId and the connection's
            // PnpInstanceID, but with no network address value it still counts as physical.
            Assert.True(new AdapterInfo().LocalAdapter.Physical);

            using (RegistryKey card = Registry.LocalMachine.CreateSubKey(ClassKey + @"\0001"))
            {
                // Mono 的值名区分大小写：按代码读取的写法 networkaddress 写入
                card.SetValue("networkaddress", "020000000009");
            }
            AdapterInfo info = new AdapterInfo();
            Assert.Equal("eth0", info.LocalAdapter.Name);
            Assert.False(info.LocalAdapter.Physical);
            Assert.Equal(1, info.RegCross.Rows.Count);
        }

        [Fact]
        public void IsMacIDTakesFourDigitsOnly()
        {
            AddInterface("eth0", "1", "02:fc:00:00:00:01", 2, null);
            AdapterInfo info = new AdapterInfo();
            Assert.True(info.IsMacID("0001"));
            Assert.False(info.IsMacID("001"));
            Assert.False(info.IsMacID("00a1"));
            // A trailing newline is rejected too, so the check must cover the whole string.
            Assert.False(info.IsMacID("0001\n"));
        }

        [Fact]
        public void MacCodeFollowsTheLocalMac()
        {
            AddInterface("eth0", "1", "02:fc:00:00:00:01", 2, null);
            int code = mac.GetMacCode();
            Assert.Equal(code, mac.GetMacCode());

            // The stub rereads sysfs on every call, so rewriting the address file is enough to
            // change the code.
            File.WriteAllText(Path.Combine(net, "eth0", "address"), "02:fc:00:00:00:02\n");
            Assert.NotEqual(code, mac.GetMacCode());
        }
    }
}
