/*
 * Collects identifying facts about the local machine: computer, domain and user names from
 * WinForms SystemInformation, MAC addresses from the network interface list, IPv4 addresses
 * through DNS, and adapter and hardware details through WMI. The two MAC properties share
 * GetMacAddress with the colon separator held in CONNCHAR; one keeps only interfaces that are up
 * and the other takes every interface. GetMacAddress, IP4Address, NetCardsByWMI and UUID catch
 * every exception and return null instead of throwing, so callers must handle null as well as
 * empty arrays.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Curtain.Windows
{
    public static class ComputerInformation
    {
        private const String CONNCHAR = ":";

        /// <summary>
        /// コンピューター名
        /// </summary>
        public static String Name
        {
            get { return System.Windows.Forms.SystemInformation.ComputerName; }
        }

        /// <summary>
        /// ドメイン名
        /// </summary>
        public static String DomainName
        {
            get { return System.Windows.Forms.SystemInformation.UserDomainName; }
        }

        /// <summary>
        /// ユーザー名
        /// </summary>
        public static String UserName
        {
            get { return System.Windows.Forms.SystemInformation.UserName; }
        }

        /// <summary>
        /// ネットワークの状態
        /// </summary>
        public static System.Net.NetworkInformation.NetworkInterface[] NetworkInterfaces
        {
            get { return System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces(); }
        }


        public static String[] MacAddress
        {
            get
            {
                return ComputerInformation.GetMacAddress(CONNCHAR, System.Net.NetworkInformation.OperationalStatus.Up);
            }
        }

        public static String[] AllMacAddress
        {
            get
            {
                return ComputerInformation.GetMacAddress(CONNCHAR);
            }
        }

        /// <summary>
        /// 指定した線で接続してMACアドレスを返す
        /// </summary>
        /// <param name="operationalStatus">null=すべて</param>
        /// <returns></returns>
        public static String[] GetMacAddress(String connchar, System.Net.NetworkInformation.OperationalStatus? operationalStatus = null)
        {
            try
            {
                var allnics = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
                // An empty interface list gives null, while interfaces that all fail the status
                // filter or the length check give an empty array.
                if (allnics.Length == 0) return null;

                List<String> slist = new List<String>();
                foreach (var nic in allnics)
                {
                    if (operationalStatus.HasValue == false || nic.OperationalStatus == operationalStatus.Value)
                    {
                        String st = nic.GetPhysicalAddress().ToString();
                        // PhysicalAddress.ToString yields hex digits with no separators, so only
                        // addresses of exactly 12 characters (6 bytes) are kept and empty or
                        // longer ones are skipped. The format puts the separator between each
                        // pair, so "001122AABBCC" with ":" becomes "00:11:22:AA:BB:CC".
                        if (st != null && st.Length == 12)
                            slist.Add(String.Format("{1}{2}{0}{3}{4}{0}{5}{6}{0}{7}{8}{0}{9}{10}{0}{11}{12}", connchar, st[0], st[1], st[2], st[3], st[4], st[5], st[6], st[7], st[8], st[9], st[10], st[11]));
                    }
                }
                return slist.ToArray();
            }
            catch { return null; }
        }

        public static String[] IP4Address
        {
            get
            {
                try
                {
                    // Resolves the machine's own host name through DNS and keeps only InterNetwork
                    // (IPv4) entries, so the result depends on name resolution rather than on
                    // reading the adapters directly.
                    System.Net.IPHostEntry ihe = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
                    List<String> slist = new List<String>();
                    foreach (System.Net.IPAddress ip in ihe.AddressList)
                        if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) slist.Add(ip.ToString());
                    return slist.ToArray();
                }
                catch { return null; }
            }
        }

        /// <summary>
        /// MAC・IP４・IP６(必要となると思って実装)
        /// </summary>
        public static NetCard[] NetCardsByWMI
        {
            get
            {
                try
                {
                    using (var mc = new System.Management.ManagementClass("Win32_NetworkAdapterConfiguration"))
                    using (var networkQuery = mc.GetInstances())
                    {
                        List<NetCard> list = new List<NetCard>();

                        foreach (System.Management.ManagementObject network in networkQuery)
                        {
                            // Adapters without IP enabled are skipped, so they add nothing to the
                            // returned array.
                            if ((bool)network["IPEnabled"])
                            {
                                NetCard nc = new NetCard() { Mac = network["MacAddress"].ToString() };

                                var ips = network["IPAddress"] as string[];
                                if (ips != null)
                                {
                                    // IPAddress entries are assigned by position only: the first
                                    // goes to IP4 and the second to IP6, and any further entries
                                    // are ignored.
                                    if (ips.Length == 1)
                                        nc.IP4 = ips[0].ToString();
                                    else if (ips.Length > 1)
                                    {
                                        nc.IP4 = ips[0].ToString();
                                        nc.IP6 = ips[1].ToString();
                                    }
                                }
                                list.Add(nc);
                            }
                        }

                        return list.ToArray();
                    }
                }
                catch { return null; }
            }
        }

        /// <summary>
        /// Macの2002 SP1で実装されてるらしい。
        /// その他も対応しているかはわからない。
        /// https://ja.wikipedia.org/wiki/%E6%99%AE%E9%81%8D%E7%9A%84%E8%AD%98%E5%88%A5%E5%AD%90
        /// </summary>
        public static String UUID
        {
            get
            {
                try
                {
                    String uuid = null;
                    // If the query returns several products, each one overwrites uuid, so the last
                    // one wins; with no rows the result stays null.
                    using (var mos = new System.Management.ManagementObjectSearcher(new System.Management.SelectQuery("select * from Win32_ComputerSystemProduct")))
                        foreach (System.Management.ManagementBaseObject mbo in mos.Get())
                            using (mbo)
                                uuid = mbo["UUID"].ToString();
                    return uuid;
                }
                catch { return null; }
            }
        }
    }
}
