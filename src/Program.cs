/*
 * Runs the install from the command line: it checks four key parts and a folder, registers the
 * joined key with the running assembly's version, then downloads each URL the registration
 * returned into that folder. Each failing step writes to standard error and returns exit code 1;
 * success prints the registration message and each TargetFile to standard output and returns 0.
 */
using System;
using System.Reflection;

using DATA = Emu.OnlineInstaller.Data;

namespace Emu.OnlineInstaller
{
    /// <summary>
    /// オンラインインストーラの起動
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// ライセンスキーとフォルダを受け取り、ライセンスを登録して、許可されたファイルをフォルダにダウンロードします。
        /// </summary>
        /// <param name="args">キー1 キー2 キー3 キー4 フォルダ</param>
        /// <returns>終了コード（成功ならば0）</returns>
        internal static int Main(string[] args)
        {
            #region 入力チェック
            // Copying into a fixed array of five turns missing arguments into nulls for the input
            // check instead of an index error, and drops extra ones; three arguments leave キー4 and
            // フォルダ null.
            string[] values = new string[5];
            Array.Copy(args, values, Math.Min(args.Length, values.Length));

            DATA.LicenseInput input = new DATA.LicenseInput();
            input.キー1 = values[0];
            input.キー2 = values[1];
            input.キー3 = values[2];
            input.キー4 = values[3];
            input.フォルダ = values[4];

            if (input.HasErrors)
            {
                foreach (string column in new string[] { "キー1", "キー2", "キー3", "キー4", "フォルダ" })
                {
                    if (input[column] != null)
                    {
                        Console.Error.WriteLine("{0}: {1}", column, input[column]);
                    }
                }
                return 1;
            }
            #endregion

            #region ライセンス登録
            LicenseManager license = new LicenseManager();
            string appVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            if (license.regist(input.ライセンスキー, appVersion) == false)
            {
                Console.Error.WriteLine(license.Reason);
                return 1;
            }
            Console.WriteLine(license.Reason);
            #endregion

            #region ダウンロード
            DownloadManager download = new DownloadManager();
            download.DownloadDirectory = input.フォルダ;
            // The first failed download ends the run, leaving files saved before it in the folder.
            foreach (string url in license.URL)
            {
                if (download.Download(url) == false)
                {
                    Console.Error.WriteLine(download.Reason);
                    return 1;
                }
                Console.WriteLine(download.TargetFile);
            }
            #endregion

            return 0;
        }
    }
}
