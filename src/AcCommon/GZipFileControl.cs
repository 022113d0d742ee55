/*
 * Unpacks a gzip-compressed tar file fully into memory, keyed by normalized inner path, and serves
 * single files from that map. Decompress must run before GetFile, and each call replaces the
 * previous contents. Return codes come from FileCtrl.MakeDllRetCode, with 3000/3000 for success.
 */
using System;
using System.Collections.Generic;
using System.IO;

using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

using Lorvolin.Bus.AdminConsole.AcFileIO;

namespace Lorvolin.Bus.AdminConsole.AcCommon
{
    /// <summary>
    /// gzip 圧縮された tar ファイルの展開
    /// 一度展開したファイルを保持し、内部のパスで取り出す。
    /// </summary>
    public class GZipFileControl
    {
        /// <summary>
        /// 展開したファイル（キーは '/' 区切りの内部パス）
        /// </summary>
        private Dictionary<string, byte[]> m_files = new Dictionary<string, byte[]>(StringComparer.Ordinal);

        /// <summary>
        /// ファイルを展開する
        /// </summary>
        /// <param name="path">gzip 圧縮された tar ファイルのパス</param>
        /// <returns>戻りコード（ファイルなし 3001/3019、展開失敗 3001/3020）</returns>
        public int Decompress(string path)
        {
            // Clearing first means a missing file or a failed extraction leaves no entries from an
            // earlier package.
            m_files.Clear();
            if (string.IsNullOrEmpty(path) || false == File.Exists(path))
            {
                return FileCtrl.MakeDllRetCode(3001, 3019);
            }

            try
            {
                using (FileStream fs = File.OpenRead(path))
                using (GZipInputStream gz = new GZipInputStream(fs))
                using (TarInputStream tar = new TarInputStream(gz, null))
                {
                    TarEntry entry;
                    while (null != (entry = tar.GetNextEntry()))
                    {
                        if (entry.IsDirectory)
                        {
                            continue;
                        }
                        using (MemoryStream ms = new MemoryStream())
                        {
                            tar.CopyEntryContents(ms);
                            // A later entry with the same normalized path overwrites the earlier
                            // one.
                            m_files[NormalizePath(entry.Name)] = ms.ToArray();
                        }
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is ICSharpCode.SharpZipLib.SharpZipBaseException)
            {
                // Entries read before the error are dropped, so extraction is all or nothing.
                // Exceptions other than these two kinds reach the caller.
                m_files.Clear();
                return FileCtrl.MakeDllRetCode(3001, 3020);
            }

            return FileCtrl.MakeDllRetCode(3000, 3000);
        }

        /// <summary>
        /// 展開したファイルを取得する
        /// </summary>
        /// <param name="innerPath">内部パス（例: system/hd300ver.txt）</param>
        /// <param name="data">ファイルの内容</param>
        /// <returns>戻りコード（ファイルなし 3001/3029）</returns>
        public int GetFile(string innerPath, ref byte[] data)
        {
            byte[] found;
            if (string.IsNullOrEmpty(innerPath) || false == m_files.TryGetValue(NormalizePath(innerPath), out found))
            {
                return FileCtrl.MakeDllRetCode(3001, 3029);
            }
            // The caller receives the stored array itself, so changing it changes what later calls
            // return.
            data = found;
            return FileCtrl.MakeDllRetCode(3000, 3000);
        }

        /// <summary>
        /// 内部パスを '/' 区切り、先頭の "./" と "/" なしにそろえる
        /// </summary>
        private static string NormalizePath(string path)
        {
            // Examples: ./system/hd300ver.txt and /system/hd300ver.txt both become
            // system/hd300ver.txt, and backslash paths are converted to the same form.
            string normalized = path.Replace('\\', '/');
            while (normalized.StartsWith("./", StringComparison.Ordinal))
            {
                normalized = normalized.Substring(2);
            }
            return normalized.TrimStart('/');
        }
    }
}
