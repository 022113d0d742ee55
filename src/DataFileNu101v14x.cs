namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// NU101 V14x ファイルクラス
    /// NU EHL V14x ファイルクラスを継承
    /// </summary>
    public class DataFileNu101v14x : DataFileNuEHLv14x
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DataFileNu101v14x()
        {
        }
    }
}
