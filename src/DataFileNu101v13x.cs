namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// NU101 V13x ファイルクラス
    /// NU EHL V13x ファイルクラスを継承
    /// </summary>
    public class DataFileNu101v13x : DataFileNuEHLv13x
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DataFileNu101v13x()
        {
        }
    }
}
