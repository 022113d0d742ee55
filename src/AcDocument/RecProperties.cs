/*
 * Stores settings values of mixed types under a key made of an item ID plus up to three indices,
 * with -1 in each unused position. Typed SetValue overloads all go through Store, and GetValue
 * overloads go through GetInt, GetString and GetBytes. A read succeeds only when a value of a
 * fitting type sits under the exact same key. The two virtual methods are display-text hooks that
 * a subclass can override.
 */
using System;
using System.Collections.Generic;

namespace Lorvolin.Bus.AdminConsole.AcDocument
{
    /// <summary>
    /// 設定値の格納クラス（項目 ID と 0～3 個の添字で値を持つ）
    /// </summary>
    public class RecProperties
    {
        /// <summary>
        /// 値（キーは項目 ID と添字、使わない添字は -1）
        /// </summary>
        private Dictionary<Tuple<int, int, int, int>, object> m_values = new Dictionary<Tuple<int, int, int, int>, object>();

        #region 値の設定

        /// <summary>
        /// SetValue(id, 5) and SetValue(id, 0, 5) use different keys, so a value must be read back
        /// with the same number of indices. Setting a key again replaces its value.
        /// </summary>
        public void SetValue(int id, int value) { Store(id, -1, -1, -1, value); }
        public void SetValue(int id, bool value) { Store(id, -1, -1, -1, value); }
        public void SetValue(int id, string value) { Store(id, -1, -1, -1, value); }
        public void SetValue(int id, byte[] value) { Store(id, -1, -1, -1, value); }
        public void SetValue(int id, int i, int value) { Store(id, i, -1, -1, value); }
        public void SetValue(int id, int i, bool value) { Store(id, i, -1, -1, value); }
        public void SetValue(int id, int i, string value) { Store(id, i, -1, -1, value); }
        public void SetValue(int id, int i, byte[] value) { Store(id, i, -1, -1, value); }
        public void SetValue(int id, int i, int j, int value) { Store(id, i, j, -1, value); }
        public void SetValue(int id, int i, int j, bool value) { Store(id, i, j, -1, value); }
        public void SetValue(int id, int i, int j, string value) { Store(id, i, j, -1, value); }
        public void SetValue(int id, int i, int j, byte[] value) { Store(id, i, j, -1, value); }
        public void SetValue(int id, int i, int j, int k, int value) { Store(id, i, j, k, value); }
        public void SetValue(int id, int i, int j, int k, bool value) { Store(id, i, j, k, value); }
        public void SetValue(int id, int i, int j, int k, string value) { Store(id, i, j, k, value); }
        public void SetValue(int id, int i, int j, int k, byte[] value) { Store(id, i, j, k, value); }

        #endregion

        #region 値の取得（無い場合 false：数値と配列はそのまま、文字列は空文字）

        /// <summary>
        /// On a miss, int and byte[] targets keep whatever the caller passed in, so initialize them
        /// first if the fallback matters.
        /// </summary>
        public bool GetValue(int id, ref int value) { return GetInt(id, -1, -1, -1, ref value); }
        public bool GetValue(int id, ref string value) { return GetString(id, -1, -1, -1, ref value); }
        public bool GetValue(int id, ref byte[] value) { return GetBytes(id, -1, -1, -1, ref value); }
        public bool GetValue(int id, int i, ref int value) { return GetInt(id, i, -1, -1, ref value); }
        public bool GetValue(int id, int i, ref string value) { return GetString(id, i, -1, -1, ref value); }
        public bool GetValue(int id, int i, ref byte[] value) { return GetBytes(id, i, -1, -1, ref value); }
        public bool GetValue(int id, int i, int j, ref int value) { return GetInt(id, i, j, -1, ref value); }
        public bool GetValue(int id, int i, int j, ref string value) { return GetString(id, i, j, -1, ref value); }
        public bool GetValue(int id, int i, int j, ref byte[] value) { return GetBytes(id, i, j, -1, ref value); }

        #endregion

        /// <summary>
        /// 表示用の変換を初期化する（このライブラリには表示用の表が無く、変換は数値の文字列になる）
        /// </summary>
        /// <param name="isCsv">CSV出力用か</param>
        public virtual void InitFuncs(bool isCsv)
        {
        }

        /// <summary>
        /// 設定値を表示用の文字列に変換する（10進の数値の文字列）
        /// </summary>
        /// <param name="id">項目 ID</param>
        /// <param name="rawValue">ファイル上の値</param>
        /// <param name="text">文字列</param>
        /// <returns>変換できた場合 0</returns>
        public virtual int GetString(int id, int rawValue, ref string text)
        {
            // Any raw value is accepted: 255 gives "255", -1 gives "-1", and the return value is
            // always 0.
            text = rawValue.ToString();
            return 0;
        }

        private void Store(int id, int i, int j, int k, object value)
        {
            // Together with the clone in GetBytes, no array handed in or out is shared with the
            // store.
            byte[] bytes = value as byte[];
            // 呼出し側は同じ配列を使い回すため、配列は複製して持つ
            m_values[Tuple.Create(id, i, j, k)] = (null != bytes) ? (object)bytes.Clone() : value;
        }

        private bool GetInt(int id, int i, int j, int k, ref int value)
        {
            object stored;
            // A stored bool also reads as an int, with true giving 1 and false giving 0. A string
            // or array under the key makes the read fail.
            if (!m_values.TryGetValue(Tuple.Create(id, i, j, k), out stored) || !(stored is int || stored is bool))
            {
                return false;
            }
            value = Convert.ToInt32(stored);
            return true;
        }

        private bool GetString(int id, int i, int j, int k, ref string value)
        {
            object stored;
            // Any stored type reads back through ToString, so an int 7 becomes "7" and a bool true
            // becomes "True".
            if (!m_values.TryGetValue(Tuple.Create(id, i, j, k), out stored) || null == stored)
            {
                value = string.Empty;
                return false;
            }
            value = stored.ToString();
            return true;
        }

        private bool GetBytes(int id, int i, int j, int k, ref byte[] value)
        {
            object stored;
            // A key holding an int, bool or string fails here and leaves value unchanged.
            if (!m_values.TryGetValue(Tuple.Create(id, i, j, k), out stored) || !(stored is byte[]))
            {
                return false;
            }
            value = (byte[])((byte[])stored).Clone();
            return true;
        }
    }
}
