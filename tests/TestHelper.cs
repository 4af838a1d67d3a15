/*
 * Provides shared test helpers: a free loopback port, a listener answering every request with one
 * fixed body, a new empty temporary folder, and a base class that points the process's default web
 * proxy at a local port for one test.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

// プロキシとコンソールはプロセス全体で一つなので、テストは並行させない
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Emu.OnlineInstaller.Tests
{
    /// <summary>
    /// テスト用のループバックサーバと一時フォルダ
    /// </summary>
    internal static class TestHelper
    {
        /// <summary>
        /// 空いているループバックのポートを返します。
        /// </summary>
        internal static int FreePort()
        {
            // Port 0 lets the system choose an unused port, which LocalEndpoint reports once Start
            // has bound it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// どの要求にも決まった本文を返すリスナを始めます（プロキシとして受けた要求にも応答します）。
        /// </summary>
        internal static HttpListener Serve(int port, byte[] body)
        {
            HttpListener listener = new HttpListener();
            // The * host matches any Host header, so requests sent here as a proxy, naming another
            // server, still reach this listener.
            listener.Prefixes.Add("http://*:" + port + "/");
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        // GetContext throws once the listener is stopped or disposed, which ends
                        // the loop.
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
            return listener;
        }

        /// <summary>
        /// 空の一時フォルダを作ります。
        /// </summary>
        internal static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        }
    }

    /// <summary>
    /// 認証サーバへの要求を空いているポートのプロキシに向けるテストの基底（終わると元に戻す）
    /// </summary>
    public abstract class ProxyTest : IDisposable
    {
        protected readonly int Port = TestHelper.FreePort();

        /// <summary>
        /// Read in a field initializer before the constructor replaces it, so Dispose restores the
        /// proxy that was in use before the test.
        /// </summary>
        private readonly IWebProxy _oldProxy = WebRequest.DefaultWebProxy;

        protected ProxyTest()
        {
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + Port);
        }

        public void Dispose()
        {
            WebRequest.DefaultWebProxy = _oldProxy;
        }
    }
}
