/*
 * Runs Program.Main end to end with standard error captured and ProxyTest's proxy in place: a
 * valid key refused by the LicenseServer stub must give exit code 1, the stub's message and an
 * empty folder, and a short key part must stop at the input check before any request.
 */
using System;
using System.IO;
using System.Net;
using Xunit;

namespace Emu.OnlineInstaller.Tests
{
    /// <summary>
    /// 起動（入力チェック、ライセンス登録、ダウンロードのつながり）
    /// </summary>
    public class ProgramTests : ProxyTest
    {
        /// <summary>
        /// Console.Error is swapped for a StringWriter and put back in finally, so later tests
        /// write to the real stream even if Main throws.
        /// </summary>
        private static int RunMain(string[] args, out string error)
        {
            TextWriter oldError = Console.Error;
            StringWriter writer = new StringWriter();
            Console.SetError(writer);
            try
            {
                return Program.Main(args);
            }
            finally
            {
                Console.SetError(oldError);
                error = writer.ToString();
            }
        }

        [Fact]
        public void 有効なキーは認証サーバの代替に拒否されフォルダに何も置かない()
        {
            string folder = TestHelper.NewFolder();
            using (HttpListener server = LicenseServer.Server.Start("http://*:" + Port + "/"))
            {
                string error;

                Assert.Equal(1, RunMain(new string[] { "AAAA", "BBBB", "CCCC", "DDDD", folder }, out error));
                Assert.Contains("ライセンスキー AAAA-BBBB-CCCC-DDDD は登録できません。", error);
                Assert.Empty(Directory.GetFileSystemEntries(folder));
            }
        }

        [Fact]
        public void 短いキーは要求の前にメッセージを出して終わる()
        {
            string error;

            Assert.Equal(1, RunMain(new string[] { "AAAA", "BB", "CCCC", "DDDD", TestHelper.NewFolder() }, out error));
            Assert.Contains("キー2: ライセンスキーを入力してください。", error);
            Assert.DoesNotContain("認証サーバ", error);
        }
    }
}
