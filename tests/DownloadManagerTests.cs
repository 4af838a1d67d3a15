/*
 * Calls DownloadManager directly against a loopback listener, skipping the license step: one test
 * checks that the served bytes are saved unchanged under the name from the URL path, without the
 * query string, and the other that an unanswered port gives false with a Reason.
 */
using System.IO;
using System.Net;
using Xunit;

namespace Emu.OnlineInstaller.Tests
{
    /// <summary>
    /// ダウンロード（ライセンス認証の後の処理を直接呼ぶ）
    /// </summary>
    public class DownloadManagerTests
    {
        [Fact]
        public void 配信されたファイルが同じ内容でフォルダに保存される()
        {
            byte[] content = new byte[] { 0x4D, 0x5A, 0x00, 0xFF, 0x0A };
            int port = TestHelper.FreePort();
            using (HttpListener server = TestHelper.Serve(port, content))
            {
                DownloadManager download = new DownloadManager();
                download.DownloadDirectory = TestHelper.NewFolder();

                Assert.True(download.Download("http://127.0.0.1:" + port + "/setup.bin?v=1"));
                Assert.Equal("setup.bin", download.TargetFile);
                Assert.Equal(content, File.ReadAllBytes(Path.Combine(download.DownloadDirectory, "setup.bin")));
            }
        }

        [Fact]
        public void 取得できないURLは理由を付けて失敗する()
        {
            DownloadManager download = new DownloadManager();
            download.DownloadDirectory = TestHelper.NewFolder();

            // FreePort stops its probe before returning, so nothing listens on this port and the
            // request fails.
            Assert.False(download.Download("http://127.0.0.1:" + TestHelper.FreePort() + "/setup.bin"));
            Assert.NotEmpty(download.Reason);
        }
    }
}
