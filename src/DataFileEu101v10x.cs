using Lorvolin.Bus.AdminConsole.AcDocument;
namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// ファイル:本体設定ファイル.
    /// [内容:]設定データ
    /// [拡張子:] .dat
    /// </summary>
    public class DataFileEu101v10x : DataFileEuEHLv10x
    {
        /// <summary>コンストラクタ</summary>
        public DataFileEu101v10x()
        {
        }
    }
}
