using System;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// CSV出力の 1 行（項目名、値の文字列、表示用の ID、添字）
    /// 行はリストに追加した直後に Dispose されるため、Dispose しても内容は残る。
    /// </summary>
    public class RecStructData : IDisposable
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="itemName">項目名（"sPortAuth.bMode" など）</param>
        /// <param name="value">値の文字列</param>
        /// <param name="textId1">表示用 ID 1</param>
        /// <param name="textId2">表示用 ID 2</param>
        /// <param name="textId3">表示用 ID 3</param>
        /// <param name="indexX">添字 X（無い場合 -1）</param>
        /// <param name="indexY">添字 Y（無い場合 -1）</param>
        /// <param name="indexZ">添字 Z（無い場合 -1）</param>
        /// <param name="indexA">添字 A（無い場合 -1）</param>
        public RecStructData(string itemName, string value, int textId1, int textId2, int textId3, int indexX = -1, int indexY = -1, int indexZ = -1, int indexA = -1)
        {
            ItemName = itemName;
            Value = value;
            TextIds = new int[] { textId1, textId2, textId3 };
            Indexes = new int[] { indexX, indexY, indexZ, indexA };
        }

        /// <summary>項目名</summary>
        public string ItemName { get; }

        /// <summary>値の文字列</summary>
        public string Value { get; }

        /// <summary>表示用 ID（3 個、無いものは -1）</summary>
        public int[] TextIds { get; }

        /// <summary>添字 X, Y, Z, A（無いものは -1）</summary>
        public int[] Indexes { get; }

        /// <summary>
        /// 保持するリソースは無い
        /// </summary>
        public void Dispose()
        {
        }
    }
}
