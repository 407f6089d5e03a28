/*
 * Lists the machine's network adapters that have a MAC address through WMI, picks one as the local
 * adapter, and flags whether it looks physical. The constructor first reads two registry areas
 * into DataTables (hardware entries keyed by NetCfgInstanceId, and connection entries with names
 * and PnP IDs) and joins them into a cross table. It then runs the WMI query and finally calls
 * GetLocalAdapter, which depends on both the filled adapter list and the cross table. Registry
 * failures are swallowed, so any of the three tables may stay null, and every later use checks for
 * that.
 */
using System;
using System.Collections.Generic;
using System.Management;       
using System.Collections;     
using Microsoft.Win32;        
using System.Data;            
using System.Text.RegularExpressions; 

namespace SignIn          
{
    public class AdapterInfo  
    {
        /// <summary>
        /// Filled in WMI result order by the constructor; GetLocalAdapter's "first" fallback
        /// depends on that order.
        /// </summary>
        private AdapterCollections adapterCollections;
        private Adapter localAdapter;

        private DataTable regClass = null;            // 注册表中网络适配器的硬件信息
        private DataTable regNetwork = null;          // 注册表中网络适配器的连接信息
        private DataTable regCross = null;            // 注册表中，硬件信息和连接信息的交叉表

        // 构造函数
        public AdapterInfo()  
        {
            adapterCollections = new AdapterCollections();
            // All three builders share one try block, so if GetRegClass throws, regNetwork and
            // regCross also stay null. A missing registry key makes OpenSubKey return null and
            // GetSubKeyNames throw, which is absorbed here.
            try
            {
                regClass = GetRegClass();
                regNetwork = GetRegNetwork();
                regCross = GetRegCross(regClass, regNetwork);
            }
            catch
            {

            }

            // Decides where each adapter's connection name comes from: WMI's NetConnectionID, or
            // the registry connection table when running on Windows 2000.
            bool win2k = IsWin2k();

            ManagementObjectSearcher mboSearcher = new ManagementObjectSearcher(string.Format("SELECT AdapterType,Index,MacAddress,Name,PNPDeviceID,NetConnectionID " +
                "FROM Win32_NetworkAdapter where MacAddress <> null and (AdapterTypeID = 0 or AdapterTypeID = 1 or AdapterTypeID = 8) and ServiceName <> 'PSched'"));
            ManagementObjectCollection mboCollection = mboSearcher.Get();
            foreach (ManagementObject mbo in mboCollection)
            {
                // The query already excludes null MACs; blank or whitespace-only MAC strings are
                // filtered here.
                if (mbo["MacAddress"] != null && mbo["MacAddress"].ToString().Trim() != "")
                {
                    Adapter adapter = new Adapter();
                    adapter.AdapterType = mbo["AdapterType"] != null ? mbo["AdapterType"].ToString() : null;
                    adapter.Index = mbo["Index"] != null ? Convert.ToInt32(mbo["Index"]) : 0;
                    adapter.MacAddress = mbo["MacAddress"] != null ? mbo["MacAddress"].ToString().ToUpper() : null;
                    adapter.Name = GetTrim(mbo["Name"]);

                    // Upper-cased and trimmed the same way GetRegNetwork stores PnpInstanceID, so
                    // the later Select filters compare like with like.
                    adapter.PNPDeviceID = GetUpperTrim(mbo["PNPDeviceID"]);

                    if (!win2k)
                    {
                        adapter.NetConnectionID = GetUpperTrim(mbo["NetConnectionID"]);   // 此属性不能带多DNS连接进行区分
                    }
                    else  //win2000
                    { // 取注册表中的连接名称
                        if (regNetwork != null)
                        {
                            // Quotes are doubled so a PnP ID containing an apostrophe cannot break
                            // the filter expression; only the first matching row is used.
                            DataRow[] drs = regNetwork.Select(string.Format("PnpInstanceID='{0}'", EscapeFilter(adapter.PNPDeviceID)));
                            if (drs.Length != 0)
                            {
                                adapter.NetConnectionID = GetTrim(drs[0]["Name"]);
                            }
                        }
                    }
                    adapterCollections.Add(adapter);
                }
                // Each WMI object is disposed as soon as its properties have been copied into the
                // Adapter.
                mbo.Dispose();
            }
            mboCollection.Dispose();
            mboSearcher.Dispose();

            // Must run last, because it reads both adapterCollections and regCross.
            localAdapter = GetLocalAdapter();
 
        }

        public AdapterCollections Items
        {
            get { return adapterCollections; }
        }

        public Adapter LocalAdapter
        {
            get { return localAdapter; }
        }

        /// <summary>
        /// Returns null for an empty list and the only entry for a one-item list. With several
        /// adapters it takes the first whose connection name contains "@", else the first named as
        /// a local connection, else the first in WMI order. For example, with ["WIRELESS", "LOCAL
        /// CONNECTION"] the second one is chosen. Physical is set only on the returned adapter;
        /// every other adapter keeps the default false.
        /// </summary>
        private Adapter GetLocalAdapter()
        {
            Adapter adapter = null;
            if (adapterCollections != null)
            {
                if (adapterCollections.Count > 0)
                {
                    if (adapterCollections.Count > 1)
                    {
                        bool success = false;
                        // 找含 @ 的
                        for (int i = 0; i < adapterCollections.Count; i++)
                        {
                            Adapter item = adapterCollections[i];
                            if (item.NetConnectionID != null)
                            {
                                if (item.NetConnectionID.Contains("@"))
                                {
                                    adapter = item;
                                    success = true;
                                    break;
                                }
                            }
                        }

                        // 找本地连接
                        if (!success)
                        {
                            for (int i = 0; i < adapterCollections.Count; i++)
                            {
                                Adapter item = adapterCollections[i];
                                if (item.NetConnectionID != null)
                                {
                                    // Only the English name is compared after ToUpper; the two
                                    // Chinese names must match exactly.
                                    if (item.NetConnectionID == "本地连接" || item.NetConnectionID == "本地連線" || item.NetConnectionID.ToUpper() == "LOCAL CONNECTION")
                                    {
                                        adapter = item;
                                        success = true;
                                        break;
                                    }
                                }
                            }
                        }

                        // 都没有取第一个
                        if (!success)
                        {
                            adapter = adapterCollections[0];
                        }

                    }
                    else
                    {
                        if (adapterCollections.Count == 1)
                        {
                            adapter = adapterCollections[0];
                        }
                    }
                }
            }
            if (adapter != null)
            {
                // IDs on the exclusion list are reported as non-physical without consulting the
                // registry.
                if (!IsVirtualPNPDeviceID(adapter.PNPDeviceID))
                {
                    adapter.Physical = IsPhysical(adapter.NetConnectionID, adapter.PNPDeviceID);
                }
                else
                {
                    adapter.Physical = false;
                }
            }
            return adapter;
        }

        /// <summary>
        /// Returns false only when the cross table has a row for this name and PnP ID whose
        /// NetWorkAddress is non-empty. A null table, no matching row, or an empty or DBNull
        /// address all give true.
        /// </summary>
        private bool IsPhysical(string name, string pnpDeviceID)
        {// 与 注册表中的信息进行交叉比对
            if (regCross != null)
            {
                // DataTable.CaseSensitive defaults to false, so the upper-cased WMI name still
                // matches the trimmed registry name. A null argument formats as an empty string,
                // so it matches only empty values.
                DataRow[] drs = regCross.Select(string.Format("Name = '{0}' and PnpInstanceID='{1}'", EscapeFilter(name), EscapeFilter(pnpDeviceID)));
                if (drs.Length != 0)
                {
                    return drs[0]["NetWorkAddress"] == System.DBNull.Value || string.IsNullOrEmpty(drs[0]["NetWorkAddress"].ToString()) == true;
                }
                else
                    return true;
            }
            else
                return true;
        }

        /// <summary>
        /// Produces a DataTable filter literal, for example "O'Neil" becomes "O''Neil"; null stays
        /// null.
        /// </summary>
        private static string EscapeFilter(string value)
        {
            return value != null ? value.Replace("'", "''") : null;
        }

        #region  注册表信息
        public DataTable RegClass
        {
            get { return regClass; }
        }

        public DataTable RegNetwork
        {
            get { return regNetwork; }
        }

        public DataTable RegCross
        {
            get { return regCross; }
        }
        // 获取有关网络适配器的硬件的注册表信息
        private DataTable GetRegClass()
        {
            DataTable dt = dtRegClass();
            // The subkeys of this class key are the numbered per-adapter entries, for example
            // 0000, 0001.
            string key = "SYSTEM\\CurrentControlSet\\Control\\Class\\{4D36E972-E325-11CE-BFC1-08002BE10318}";  // 为各种硬件资源创建默认的子项和信息

            RegistryKey rkLocalMachine = Registry.LocalMachine;
            RegistryKey rk = rkLocalMachine.OpenSubKey(key);
            string[] names = rk.GetSubKeyNames();
            rk.Close();

            for (int i = 0; i < names.Length; i++)
            {
                // Besides the skip of Properties, only names of exactly four digits (as tested by
                // IsMacID) are read.
                if (names[i].ToLower() == "properties") continue;       // 该项不是网络适配器的属性
                if (!IsMacID(names[i])) continue;

                // A failure on one subkey, such as a denied open, skips just that entry. A
                // duplicate NetCfgInstanceId, which the primary key rejects, is skipped the same
                // way.
                try
                {
                    rk = rkLocalMachine.OpenSubKey(key + "\\" + names[i]);
                    object NetCfgInstanceId = rk.GetValue("NetCfgInstanceId", null);      // 物理安装的网络适配器的注册表标识符
                    object networkaddress = rk.GetValue("networkaddress", null);
                    rk.Close();
                    if (NetCfgInstanceId != null)
                    {
                        DataRow dr = dt.NewRow();
                        dr["NetCfgInstanceId"] = GetUpperTrim(NetCfgInstanceId);
                        // Column lookup by name falls back to a case-insensitive match, so
                        // "networkaddress" reaches the NetWorkAddress column.
                        dr["networkaddress"] = GetUpperTrim(networkaddress);
                        dt.Rows.Add(dr);
                    }
                }
                catch
                {
                }
            }
            return dt;
        }

        // 获取有关网络适配器的连接的信息
        private DataTable GetRegNetwork()
        {
            DataTable dt = dtRegNetwork();
            string key = "SYSTEM\\CurrentControlSet\\Control\\Network\\{4D36E972-E325-11CE-BFC1-08002BE10318}";

            RegistryKey rkLocalMachine = Registry.LocalMachine;
            RegistryKey rk = rkLocalMachine.OpenSubKey(key);
            string[] names = rk.GetSubKeyNames();
            rk.Close();

            for (int i = 0; i < names.Length; i++)
            {
                // Subkeys without a Connection child are skipped, since OpenSubKey returns null
                // for them.
                rk = rkLocalMachine.OpenSubKey(key + "\\" + names[i] + "\\Connection");

                if (rk != null)
                {
                    object Name = rk.GetValue("Name", null);      // 连接名称
                    object PnpInstanceID = rk.GetValue("PnpInstanceID", null);
                    rk.Close();
                    if (Name != null && PnpInstanceID != null)
                    {
                        DataRow dr = dt.NewRow();
                        dr["Name"] = GetTrim(Name);
                        // The subkey name itself is the NetCfgInstanceId; it is upper-cased like
                        // the class table's key so the join in GetRegCross can find it.
                        dr["NetCfgInstanceId"] = GetUpperTrim(names[i]);
                        dr["PnpInstanceID"] = GetUpperTrim(PnpInstanceID);
                        dt.Rows.Add(dr);
                    }
                }
            }
            return dt;
        }

        // 获取有关网络适配器的连接与硬件的交叉注册表信息
        private DataTable GetRegCross(DataTable _class, DataTable network)
        {
            DataTable dt = dtRegCross();
            // An inner join: each connection row is matched to a hardware row through the class
            // table's primary key, and connections without hardware data are dropped.
            foreach (DataRow net in network.Rows)
            {
                DataRow _cl = _class.Rows.Find(net["NetCfgInstanceId"].ToString());  //通过主键查找
                if (_cl != null)
                {
                    DataRow dr = dt.NewRow();
                    dr["Name"] = net["Name"];
                    dr["PnpInstanceID"] = net["PnpInstanceID"];
                    dr["NetWorkAddress"] = _cl["NetWorkAddress"];
                    dt.Rows.Add(dr);
                }
            }
            return dt;
        }

        #endregion

        /// <summary>
        /// True only on the NT platform with version 5.0; 9x and every other version give false.
        /// </summary>
        private bool IsWin2k()
        {
            bool win2k = false;
            OperatingSystem os = Environment.OSVersion;
            switch (os.Platform)
            {
                case PlatformID.Win32Windows:
                    break;
                case PlatformID.Win32NT:
                    if (os.Version.Major == 5 && os.Version.Minor == 0)
                    {
                        win2k = true;
                    }
                    break;
            }
            return win2k;
        }

        /// <summary>
        /// An exact, case-sensitive match against a fixed list; callers pass upper-cased IDs, so
        /// entries must be upper case. Null gives false.
        /// </summary>
        public bool IsVirtualPNPDeviceID(string PNPDeviceID)
        {
            if (PNPDeviceID != null)
            {
                ArrayList alExclude = new ArrayList();       // 不使用的网卡设备ID
                alExclude.Add("PCI\\VEN_1011&DEV_0009&SUBSYS_21140A00&REV_20\\3&267A616A&0&50");  // Integrate DEC 21140 Based Fast Ethernet Adapter #2

                if (alExclude.Contains(PNPDeviceID))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        private string GetTrim(object o)
        {
            return o != null ? o.ToString().Trim() : null;
        }

        private string GetUpperTrim(object o)
        {
            return o != null ? o.ToString().Trim().ToUpper() : null;
        }

        // 是否格式 0001 的字符
        public bool IsMacID(string value)
        {
            // True only for exactly four digits, for example "0001". "001" and "Properties" fail,
            // and "0001\n" fails too: $ matches before a trailing newline, so m.Value is "0001"
            // and differs from value.
            bool success = false;
            if (value != null)
            {
                if (value != null && value.Trim() != "")
                {
                    Match m = Regex.Match(value, "^\\d{4}$");
                    if (m.Success)
                    {
                        if (value == m.Value)
                        {
                            success = true;
                        }
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Keyed on NetCfgInstanceId so GetRegCross can use Rows.Find and duplicate entries are
        /// rejected.
        /// </summary>
        private DataTable dtRegClass()
        {            // 硬件信息
            DataTable dt = new DataTable();
            dt.TableName = "Class";

            dt.Columns.Add("NetCfgInstanceId", System.Type.GetType("System.String"));
            dt.Columns.Add("NetWorkAddress", System.Type.GetType("System.String"));
            dt.PrimaryKey = new DataColumn[] { dt.Columns["NetCfgInstanceId"] };
            return dt;
        }

        private DataTable dtRegNetwork()
        {            // 连接信息
            DataTable dt = new DataTable();
            dt.TableName = "Network";

            dt.Columns.Add("Name", System.Type.GetType("System.String"));
            dt.Columns.Add("NetCfgInstanceId", System.Type.GetType("System.String"));
            dt.Columns.Add("PnpInstanceID", System.Type.GetType("System.String"));
            // The same key as the class table, which is the column the join in GetRegCross matches
            // on.
            dt.PrimaryKey = new DataColumn[] { dt.Columns["NetCfgInstanceId"] };
            return dt;
        }

        /// <summary>
        /// No primary key, so one connection name may appear in several rows; IsPhysical uses only
        /// the first match.
        /// </summary>
        private DataTable dtRegCross()
        {
            DataTable dt = new DataTable();
            dt.TableName = "Cross";
            dt.Columns.Add("Name", System.Type.GetType("System.String"));
            dt.Columns.Add("PnpInstanceID", System.Type.GetType("System.String"));
            dt.Columns.Add("NetWorkAddress", System.Type.GetType("System.String"));
            return dt;
        }

        /// <summary>
        /// Serializable record filled from one WMI row; Physical is set only for the adapter
        /// GetLocalAdapter returns.
        /// </summary>
        [Serializable]
        public class Adapter
        {
            public string AdapterType;
            public int Index;
            public string Name;
            public string MacAddress;
            public string PNPDeviceID;
            public string NetConnectionID;
            public bool Physical;
            public Adapter()
            {

            }
        }

        /// <summary>
        /// Keeps adapters in insertion order; GetEnumerator makes it usable in foreach without
        /// implementing IEnumerable.
        /// </summary>
        [Serializable]
        public class AdapterCollections
        {
            private List<Adapter> items = null;
            public AdapterCollections()
            {
                items = new List<Adapter>();
            }

            public Adapter this[int i]
            {
                get { return items[i]; }
            }

            public void Add(Adapter adapter)
            {
                items.Add(adapter);
            }

            public int Count
            {
                get { return items.Count; }
            }

            public void Clear()
            {
                items.Clear();
            }

            public IEnumerator<Adapter> GetEnumerator()
            {
                foreach (Adapter item in items)
                {
                    yield return item;
                }
            }

        }
    }
}    /// SignIn 命名空间 结束
