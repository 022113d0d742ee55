namespace AdminCnsl01.Com
{
    /// <summary>
    /// 機器プロパティ。DataFileGxd400 の LoadBin/SaveBin の引数の型として名前だけ使われるため、メンバーは持たない。
    /// </summary>
    public class SADeviceProperty
    {
    }
}
