/*
 * Checks LicenseInput messages per column and that ライセンスキー joins the four parts with hyphens once
 * every value is valid.
 */
using Xunit;

using DATA = Emu.OnlineInstaller.Data;

namespace Emu.OnlineInstaller.Tests
{
    /// <summary>
    /// 入力チェック
    /// </summary>
    public class LicenseInputTests
    {
        [Fact]
        public void 短いキーと空のフォルダはメッセージを出し正しい入力ではキーをつなぐ()
        {
            DATA.LicenseInput input = new DATA.LicenseInput();
            input.キー1 = "AAA";
            input.キー2 = "BBBB";
            input.キー3 = "CCCC";
            input.キー4 = "DDDD";
            input.フォルダ = null;

            Assert.True(input.HasErrors);
            Assert.Equal("ライセンスキーを入力してください。", input["キー1"]);
            Assert.Null(input["キー2"]);
            Assert.Equal("フォルダを入力してください。", input["フォルダ"]);

            // The same object is reused, so HasErrors and the messages must follow later changes
            // to the properties.
            input.キー1 = "AAAA";
            input.フォルダ = "install";

            Assert.False(input.HasErrors);
            Assert.Null(input["キー1"]);
            Assert.Equal("AAAA-BBBB-CCCC-DDDD", input.ライセンスキー);
        }
    }
}
