// Windows の WMI（System.Management）の代替（スタブ）。
// Mono の System.Management は呼ぶたびに例外を投げ、WMI サービスもないため、
// LicenseManager.GetSystemDriveGuid が呼ぶものだけを持つ。
// Win32_OperatingSystem はシステムドライブ "C:" を、Win32_Volume は C: のボリューム一つを返し、
// そのGUIDはこのマシンの /etc/machine-id から作る（ライセンスをこのマシンに結び付けるため）。
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    /// <summary>
    /// WMIクラス
    /// </summary>
    public class ManagementClass
    {
        private readonly string _path;

        public ManagementClass(string path)
        {
            _path = path;
        }

        /// <summary>
        /// クラスのインスタンスを取得します。
        /// </summary>
        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(_path);
        }
    }

    /// <summary>
    /// WQLの検索
    /// </summary>
    public class ManagementObjectSearcher
    {
        private readonly string _query;

        public ManagementObjectSearcher(string queryString)
        {
            _query = queryString;
        }

        /// <summary>
        /// 検索を実行します。クラス名は from の次の語です。
        /// </summary>
        public ManagementObjectCollection Get()
        {
            string[] words = _query.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            int index = Array.FindIndex(words, w => string.Equals(w, "from", StringComparison.OrdinalIgnoreCase));
            // Only the word after from is used, so a where clause is ignored, unlike WMI, which
            // filters by it.
            return new ManagementObjectCollection(0 <= index && index + 1 < words.Length ? words[index + 1] : "");
        }
    }

    /// <summary>
    /// WMIオブジェクトの一覧
    /// </summary>
    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> _objects = new List<ManagementObject>();

        internal ManagementObjectCollection(string className)
        {
            if (string.Equals(className, "Win32_OperatingSystem", StringComparison.OrdinalIgnoreCase))
            {
                ManagementObject os = new ManagementObject();
                os.Properties["SystemDrive"] = "C:";
                _objects.Add(os);
            }
            else if (string.Equals(className, "Win32_Volume", StringComparison.OrdinalIgnoreCase))
            {
                Guid guid = Guid.ParseExact(File.ReadAllText("/etc/machine-id").Trim(), "N");
                ManagementObject volume = new ManagementObject();
                volume.Properties["DriveLetter"] = "C:";
                volume.Properties["DeviceID"] = @"\\?\Volume{" + guid.ToString("D") + @"}\";
                _objects.Add(volume);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return _objects.GetEnumerator();
        }
    }

    /// <summary>
    /// WMIオブジェクト
    /// </summary>
    public class ManagementObject
    {
        internal readonly Dictionary<string, object> Properties = new Dictionary<string, object>();

        /// <summary>
        /// プロパティの値
        /// </summary>
        public object this[string propertyName]
        {
            // A property that was never set throws KeyNotFoundException here, unlike
            // System.Management, which throws ManagementException.
            get { return Properties[propertyName]; }
        }
    }
}
