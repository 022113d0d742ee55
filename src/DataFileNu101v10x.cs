namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// NU101 V10x ファイルクラス
    /// EHL V10x ファイルクラスを継承
    /// </summary>
    public class DataFileNu101v10x : SetupFileLoader
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DataFileNu101v10x()
        {
        }
    }
}
