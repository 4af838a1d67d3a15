/*
 * Holds the four license-key segments and an install folder entered in a form, and validates each
 * value as it is assigned. Each setter stores its value, clears its own entry in the shared
 * _errors dictionary, and adds a message back when the value fails. The indexer and HasErrors
 * therefore reflect only the latest assignment of each property.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Emu.OnlineInstaller.Data
{
    class LicenseInput : IDataErrorInfo
    {
        #region 変更通知プロパティ
        private string _キー1;
        public string キー1
        {
            get { return _キー1; }
            set
            {
                _キー1 = value;

                // Removing first lets a passing value replace an earlier message; removing a key
                // that is not present does nothing.
                _errors.Remove("キー1");
                // A segment passes when it is non-null and at least four characters long, with no
                // upper bound, so "ABCDE" passes and "ABC" fails.
                if (!(value != null && value.Length >= 4))
                {
                    _errors["キー1"] = "ライセンスキーを入力してください。";
                }
            }
        }
    
        private string _キー2;
        public string キー2
        {
            get { return _キー2; }
            set
            {
                _キー2 = value;

                _errors.Remove("キー2");
                if (!(value != null && value.Length >= 4))
                {
                    _errors["キー2"] = "ライセンスキーを入力してください。";
                }
            }
        }

        private string _キー3;
        public string キー3
        {
            get { return _キー3; }
            set
            {
                _キー3 = value;

                _errors.Remove("キー3");
                if (!(value != null && value.Length >= 4))
                {
                    _errors["キー3"] = "ライセンスキーを入力してください。";
                }
            }
        }

        private string _キー4;
        public string キー4
        {
            get { return _キー4; }
            set
            {
                _キー4 = value;

                _errors.Remove("キー4");
                if (!(value != null && value.Length >= 4))
                {
                    _errors["キー4"] = "ライセンスキーを入力してください。";
                }
            }
        }
      private string _フォルダ;
        public string フォルダ
        {
            get { return _フォルダ; }
            set
            {
                _フォルダ = value;

                _errors.Remove("フォルダ");
                // Only null fails here; an empty string is accepted as a folder.
                if (value == null)
                {
                    _errors["フォルダ"] = "フォルダを入力してください。";
                }
            }
        }
        #endregion

        /// <summary>
        /// Keyed by property name; a property never assigned has no entry, so it reports no error
        /// until its setter runs.
        /// </summary>
        protected Dictionary<string, string> _errors = new Dictionary<string, string>();

        /// <summary>
        /// ライセンスキー（表示用）
        /// </summary>
        public string ライセンスキー 
        {
            get
            {
                // Joins the raw segments with hyphens, so AAAA, BBBB, CCCC and DDDD give
                // AAAA-BBBB-CCCC-DDDD; an unset segment formats as empty text.
                return string.Format(
                    "{0}-{1}-{2}-{3}",
                    _キー1,
                    _キー2,
                    _キー3,
                    _キー4);
            }
        }

        #region IDataErrorInfo メンバ

        public bool HasErrors
        {
            get { return _errors.Count != 0 || Error != null; }
        }

        public string Error
        {
            get { return null; }
        }

        public string this[string columnName]
        {
            // Null means no message for that property, which data binding treats as valid.
            get { return _errors.ContainsKey(columnName) ? _errors[columnName] : null; }
        }

        #endregion
    }
}
