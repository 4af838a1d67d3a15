/*
 * Downloads one file from a URL into a chosen directory with a reused WebClient, and reports
 * failure through a false result and a text reason instead of throwing. DownloadDirectory must be
 * set before Download is called, because the save path is built from it.
 */
using System;
using System.IO;
using System.Net;
using System.Windows;

namespace Emu.OnlineInstaller
{
    /// <summary>
    /// Webアップデートのダウンロード機能
    /// </summary>
    internal class DownloadManager
    {
        /// <summary>ダウンロードに使うクライアント</summary>
        private WebClient _downloadClient;

        internal DownloadManager()
        {
            _downloadClient = null;
        }

        private string downloadDirectory;

        /// <summary>
        /// ダウンロードファイルの出力先
        /// </summary>
        internal string DownloadDirectory
        {
            get { return downloadDirectory; }
            set { downloadDirectory = value; }
        }

        private string targetFile;

        /// <summary>
        /// 処理したファイル名
        /// </summary>
        internal string TargetFile
        {
            get { return targetFile; }
            set { targetFile = value; }
        }

        private string reason;

        /// <summary>
        /// ダウンロードに失敗した理由
        /// </summary>
        internal string Reason
        {
            get { return reason; }
            set { reason = value; }
        }

        /// <summary>
        /// 処理を行います
        /// </summary>
        internal bool Download(string downloadURL)
        {
            try
            {
                #region ダウンロードしたファイルの保存パス
                // Cleared first so that a reason left by an earlier failed call does not survive a
                // success.
                Reason = "";
                var uri = new Uri(downloadURL);

                // URIからファイル名を取得する
                string filename = Path.GetFileName(uri.GetLeftPart(UriPartial.Path));
                this.TargetFile = filename;

                string savePath = Path.Combine(this.DownloadDirectory, filename);
                #endregion

                #region ダウンロード
                // The client is created on first use and then reused by later calls.
                if (_downloadClient == null)
                {
                    _downloadClient = new WebClient();
                }

                // Any error here, such as a bad path or a failed request, is caught below.
                _downloadClient.DownloadFile(uri, savePath);
                #endregion

                return true;
            }
            catch (Exception ex)
            {
                // Stores the full exception text, stack trace included, and the caller gets false.
                Reason = ex.ToString();
                return false;
            }
        }
    }
}
