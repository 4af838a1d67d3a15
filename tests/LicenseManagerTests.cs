/*
 * Calls LicenseManager.regist with the default proxy pointed by ProxyTest at a local port, serving
 * either the LicenseServer stub or a fixed reply there; the tests check the stub's rejection
 * message, the reason when nothing answers, and the code ending the reason for a reply with too
 * few columns or a request date that does not match.
 */
using System.Net;
using System.Text;
using Xunit;

namespace Emu.OnlineInstaller.Tests
{
    /// <summary>
    /// ライセンス登録（認証サーバはプロキシに置いた代替か、決まった応答のリスナ）
    /// </summary>
    public class LicenseManagerTests : ProxyTest
    {
        [Fact]
        public void 認証サーバの代替はキーを名指しして拒否する()
        {
            using (HttpListener server = LicenseServer.Server.Start("http://*:" + Port + "/"))
            {
                LicenseManager license = new LicenseManager();

                Assert.False(license.regist("AAAA-BBBB-CCCC-DDDD", "1.0.0.0"));
                Assert.Equal("ライセンスキー AAAA-BBBB-CCCC-DDDD は登録できません。", license.Reason);
            }
        }

        [Fact]
        public void 認証サーバが応答しなければ失敗する()
        {
            LicenseManager license = new LicenseManager();

            // No listener is started here, so the proxy port refuses the request.
            Assert.False(license.regist("AAAA-BBBB-CCCC-DDDD", "1.0.0.0"));
            Assert.StartsWith("認証サーバが応答しません。", license.Reason);
        }

        [Theory]
        [InlineData("1,OK,", "(4001)")]
        [InlineData("1,OK,2000/01/01 00:00:00,http://127.0.0.1/setup.bin", "(4002)")]
        public void 列が足りないか要求日時が違う応答は不正とする(string csv, string code)
        {
            using (HttpListener server = TestHelper.Serve(Port, Encoding.UTF8.GetBytes(csv)))
            {
                LicenseManager license = new LicenseManager();

                Assert.False(license.regist("AAAA-BBBB-CCCC-DDDD", "1.0.0.0"));
                Assert.EndsWith(code, license.Reason);
            }
        }
    }
}
