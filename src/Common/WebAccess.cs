/*
 * Posts the parameters as form fields to a URL and returns the reply decoded as UTF-8, turning any
 * exception into a false result with a null reply rather than letting it escape.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Text;

namespace Emu.OnlineInstaller.Common
{
    /// <summary>
    /// Webアクセスの共通機能
    /// </summary>
    internal static class WebAccess
    {
        /// <summary>
        /// パラメータをPOSTし、応答を文字列で取得します。
        /// </summary>
        /// <param name="url">送信先のURL</param>
        /// <param name="parameters">POSTするパラメータ</param>
        /// <param name="result">応答（失敗したときはnull）</param>
        /// <returns>応答を取得できたらtrue</returns>
        internal static bool GetStringByPost(string url, Dictionary<string, string> parameters, out string result)
        {
            result = null;
            try
            {
                NameValueCollection values = new NameValueCollection();
                // A null dictionary throws here and is caught like any other failure.
                foreach (KeyValuePair<string, string> parameter in parameters)
                {
                    values.Add(parameter.Key, parameter.Value);
                }

                using (WebClient client = new WebClient())
                {
                    // UploadValues sends the fields as an urlencoded POST body; the reply is
                    // decoded as UTF-8 whatever charset the server names.
                    result = Encoding.UTF8.GetString(client.UploadValues(url, values));
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
