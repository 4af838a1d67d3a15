/*
 * Registers a license key with an authentication server by HTTP POST and parses its
 * comma-separated reply into a pass or fail result, a message in Reason and a list of URLs in URL.
 * The request identifies the machine by the volume GUID of the system drive, found through WMI. It
 * also carries a timestamp that the reply must echo back unchanged. Callers read Reason after
 * regist returns, whether or not it succeeded. URL is replaced only when a reply passes the
 * column-count and timestamp checks, so it keeps its old value, possibly null, after any earlier
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

using ONLINE = Emu.OnlineInstaller;
using COMMON = Emu.OnlineInstaller.Common;


namespace Emu.OnlineInstaller
{
    internal class LicenseManager
    {
        /// <summary>製造元コード</summary>
        private const string MAKER = "saxa";

        /// <summary>認証サーバからの応答（OK）</summary>
        private const string OK = "1";

        /// <summary>認証サーバからの応答（NG）</summary>
        private const string NG = "0";

        /// <summary>認証サーバからの応答CSV(hash_key応答行）列：結果コード</summary>
        private const int CSV_RESULT_COLUMN = 0;

        /// <summary>認証サーバからの応答CSV(hash_key応答行）列：メッセージ</summary>
        private const int CSV_MESSAGE_COLUMN = 1;

        /// <summary>認証サーバからの応答CSV(hash_key応答行）列：要求日時</summary>
        private const int CSV_REQ_DATETIME_COLUMN = 2;

        /// <summary>認証サーバからの応答CSV(hash_key応答行）列：URL</summary>
        private const int CSV_URL_COLUMN = 3;

        /// <summary>認証サーバからの応答CSV(hash_key応答行）列：行の最小列数</summary>
        private const int CSV_MIN_COLUMNS = 4;

        #region プロパティ

        private string reason;

        /// <summary>
        /// ライセンスが有効かどうかの理由
        /// </summary>
        internal string Reason
        {
            get { return reason; }
            set { reason = value; }
        }

        /// <summary>
        /// Null until the first regist call whose reply passes the column-count and timestamp
        /// checks.
        /// </summary>
        private List<string> url;

        /// <summary>
        /// ライセンスでアクセスできるURLドメインのリスト
        /// </summary>
        internal List<string> URL
        {
            get { return url; }
            set { url = value; }
        }
        #endregion

        #region パブリックメソッド

        /// <summary>
        /// ライセンスの認証＆ライセンス登録を行います。
        /// </summary>
        /// <param name="licenseKey">ライセンスキー</param>
        /// <returns>ライセンスが有効ならばtrue</returns> 
        internal bool regist(string licenseKey, string appVersion)
        {
            // 認証サーバ用の値
            string host = "http://license.vendor.example/";
            string path = "register/";
            // Computed before the request is sent; a missing system drive or a WMI failure throws
            // out of regist rather than setting Reason.
            string guid = GetSystemDriveGuid();
            var now = DateTime.Now;

            // 認証サーバのパラメータ
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("maker", MAKER);
            parameters.Add("key", licenseKey);
            parameters.Add("version", appVersion);
            parameters.Add("guid", guid);
            parameters.Add("mode", "1");

            // Formatted to the second; this exact string is compared with the reply's third
            // column, so the echo must match character for character.
            string requestDate = now.ToString("yyyy/MM/dd HH:mm:ss");
            parameters.Add("request_date", requestDate);

            // 認証サーバに接続し、CSVを取得する
            string csv;
            // A false return means no reply was obtained, and csv is not read.
            if (COMMON.WebAccess.GetStringByPost(host + path, parameters, out csv) == false)
            {
                Reason = "認証サーバが応答しません。ライセンスの登録に失敗しました。\n時間を空けてもう一度実行してください。";
                return false;
            }
            // A reply that holds only whitespace counts as empty.
            if (string.IsNullOrEmpty(csv.Trim()))
            {
                Reason = "認証サーバからの応答が不正です。ライセンスの登録に失敗しました。\n時間を空けてもう一度実行してください。";
                return false;
            }

            // CSVを分解する
            string[] tokens = csv.Split(',');

            // トークンの数チェック
            if (tokens.Length < CSV_MIN_COLUMNS)
            {
                // A valid reply needs result, message, timestamp and at least one URL column, so a
                // three-column reply such as 1,ok,timestamp fails here.
                Reason = "認証サーバからの応答が不正です。ライセンスの登録に失敗しました。(4001)";
                return false;
            }

            // 要求日時チェック
            if (tokens[CSV_REQ_DATETIME_COLUMN] != requestDate)
            {
                // Rejects any reply whose third column differs from the request_date string that
                // was sent.
                Reason = "認証サーバからの応答が不正です。ライセンスの登録に失敗しました。(4002)";
                return false;
            }

            // 結果コードを取得する
            bool result = tokens[CSV_RESULT_COLUMN] == OK;

            // 結果理由を取得する
            Reason = tokens[CSV_MESSAGE_COLUMN];

            // 応答URLを取得する
            this.URL = new List<string>();

            // Every column from the fourth onward is a URL, so the reply 1,msg,timestamp,a,b gives
            // URL [a, b]; Reason already holds the server message even when the result is false.
            for (int i = CSV_URL_COLUMN; i < tokens.Length; i++)
            {
                this.URL.Add(tokens[i]);
            }

            // Any result code other than exactly "1" counts as failure.
            return result;
        }
        #endregion

        #region プライベートメソッド
        /// <summary>
        /// システムが入っているドライブのGUID
        /// </summary>
        private string GetSystemDriveGuid()
        {
            // システムドライブはWin32_OperatingSystemのSystemDriveから取得する
            string systemDriveLetter = "";
            // Takes SystemDrive from the first operating-system instance that reports a non-empty
            // value.
            ManagementClass classOperatingSystem = new ManagementClass("Win32_OperatingSystem");
            ManagementObjectCollection instances = classOperatingSystem.GetInstances();
            foreach (ManagementObject obj in instances)
            {
                systemDriveLetter = obj["SystemDrive"].ToString();
                if (!string.IsNullOrEmpty(systemDriveLetter))
                {
                    break;
                }
            }
            if (string.IsNullOrEmpty(systemDriveLetter))
            {
                throw new SystemException("システムドライブが取得できません。");
            }

            // Keeps only the upper-case letter, so "c:" becomes "C", to compare it with the volume
            // letters below.
            systemDriveLetter = systemDriveLetter.Substring(0, 1);
            systemDriveLetter = systemDriveLetter.ToUpper();

            // ドライブ一覧を処理する
            ManagementObjectSearcher query = new ManagementObjectSearcher("Select * from Win32_Volume");

            // Volumes without a drive letter are skipped, and the first lettered volume that
            // matches the system drive decides the result.
            foreach (ManagementObject vol in query.Get())
            {
                // ボリュームのGUIDを取得する
                string dosDeviceName = vol["DeviceID"].ToString();

                // ドライブ名（C/D等）を取得する
                string driveLetter = "";

                // ドライブ名が空の場合はスキップする
                if (vol["DriveLetter"] != null &&
                    vol["DriveLetter"] is string &&
                    0 < vol["DriveLetter"].ToString().Length)
                {

                    driveLetter = vol["DriveLetter"].ToString().Substring(0, 1).ToUpper();

                    if (driveLetter == systemDriveLetter)
                    {
                        // GUIDをデバイスから切り出して設定する
                        var match = System.Text.RegularExpressions.Regex.Match(
                            dosDeviceName,
                            @"{([A-Fa-f0-9]{8})\-([A-Fa-f0-9]{4})\-([A-Fa-f0-9]{4})\-([A-Fa-f0-9]{4})\-([A-Fa-f0-9]{12})}");

                        if (match != null)
                        {
                            // Group 0 is the whole braced GUID; stripping the braces leaves the
                            // bare 8-4-4-4-12 hex form.
                            string lguid = match.Groups[0].Value;
                            lguid = lguid.Replace("{", "");
                            lguid = lguid.Replace("}", "");
                            return lguid;
                        }
                    }
                }
            }

            // Reached when no lettered volume matches the system drive; regist then adds null as
            // the guid parameter.
            return null;
        }
        #endregion
    }
}
