using System;
using System.IO;
using System.Collections.Generic;
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// 4K1ch レコーダーダウンロード(ADL搭載機)関連クラス
    /// </summary>
    public class DataFileNx410Rev10 : DataFileNxAdlRev10
    {
    }

    /// <summary>
    /// 4K1ch レコーダーダウンロード(ADL搭載機)関連クラス
    /// </summary>
    public class DataFileNx410Rev11 : DataFileNxAdlRev11
    {
    }
    /// <summary>
    /// 4K1ch レコーダーダウンロード(ADL搭載機)関連クラス
    /// </summary>
    public class DataFileNx410Rev12 : DataFileNxAdlRev12
    {
    }
    /// <summary>
    /// 4K1ch レコーダーダウンロード(ADL搭載機)関連クラス
    /// </summary>
    public class DataFileNx410Rev13 : DataFileNxAdlRev13
    {
    }

    /// <summary>
    /// 4K5ch レコーダーダウンロード(ADL搭載機)関連クラス
    /// </summary>
    public class DataFileNx510Rev10 : DataFileNxAdlRev10
    {
    }

    /// <summary>
    /// 4K5ch レコーダーダウンロード(ADL搭載機)関連クラス
    /// </summary>
    public class DataFileNx510Rev11 : DataFileNxAdlRev11
    {
    }
    /// <summary>
    /// 4K5ch レコーダーダウンロード(ADL搭載機)関連クラス
    /// </summary>
    public class DataFileNx510Rev12 : DataFileNxAdlRev12
    {
    }
    /// <summary>
    /// 4K5ch レコーダーダウンロード(ADL搭載機)関連クラス
    /// </summary>
    public class DataFileNx510Rev13 : DataFileNxAdlRev13
    {
    }
}
