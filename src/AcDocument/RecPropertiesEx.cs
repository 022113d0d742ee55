namespace Lorvolin.Bus.AdminConsole.AcDocument
{
    /// <summary>
    /// EX310 V11x の設定値クラス（DataFileExAdlRev11 の CSV 出力で使う）
    /// </summary>
    public class RecPropertiesEx310V11x : RecProperties
    {
    }

    /// <summary>
    /// EX310 V13x の設定値クラス（DataFileExAdlRev13 の CSV 出力で使う）
    /// </summary>
    public class RecPropertiesEx310V13x : RecProperties
    {
    }
}
