// 認証サーバの代替（スタブ）。本物の認証サーバはここでは使えないため、
// LicenseManager.regist のPOSTを受けて、どのライセンスキーも常に拒否する（結果コード 0）。
// HTTPプロキシとしても応答するので、http_proxy をこれに向ければ LicenseManager のホストはそのままでよい。
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace LicenseServer
{
    /// <summary>
    /// 認証サーバの代替
    /// </summary>
    public static class Server
    {
        /// <summary>
        /// 待ち受けを始めます。
        /// </summary>
        /// <param name="prefix">待ち受けるプレフィックス（例: http://*:8765/）</param>
        /// <returns>待ち受けているリスナ（Stopで止める）</returns>
        public static HttpListener Start(string prefix)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();

            Thread thread = new Thread(() => Serve(listener));
            thread.IsBackground = true;
            thread.Start();
            return listener;
        }

        /// <summary>
        /// 要求ごとに、送られたキーを拒否する応答CSVを返します。
        /// </summary>
        private static void Serve(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                NameValueCollection form;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    form = HttpUtility.ParseQueryString(reader.ReadToEnd());
                }

                string csv = string.Format("0,ライセンスキー {0} は登録できません。,{1},", form["key"], form["request_date"]);
                byte[] body = Encoding.UTF8.GetBytes(csv);
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://*:8765/";
            Start(prefix);
            Console.WriteLine("認証サーバの代替が {0} で待ち受けています（常に拒否します）。", prefix);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
