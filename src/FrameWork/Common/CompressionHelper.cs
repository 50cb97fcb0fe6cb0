using System;
using System.IO;
using System.Diagnostics;

namespace DotNet.Framework.Common
{
    /// <summary>
    /// 压缩帮助类
    /// </summary>
    public class CompressionHelper
    {
        /// <summary>
        /// 压缩成Rar
        /// </summary>
        /// <param name="directoryPath">需要压缩的文件夹</param>
        /// <param name="fileName">压缩后的文件名 包含.rar扩展名</param>
        /// <returns></returns>
        public static string Compression(string directoryPath, string fileName)
        {
            // Path to the external archiver, read from settings.
            string WinrarPath = SettingHelper.GetValueBy<string>("WinrarPath");

            if (!File.Exists(WinrarPath))
            {
                throw new FileNotFoundException("WinrarPath配置的文件不存在", WinrarPath);
            }
            // No folder means there is nothing to pack, so an empty string is returned.
            if (string.IsNullOrEmpty(directoryPath))
            {
                return string.Empty;
            }
            /*
             *   
             * 10m
             *  a  p1  后台执行
             * -ep  文件排除基路径 
                 0   包括基文件夹和子文件夹
                 1   不包含基文件夹的压缩
                 2   完全路径名称
                 3   从驱动器开始的路径名称
             * f 现有文件刷新 
             * r 与子文件递归 
             * y 假定所有查询的响应为yes 
             * k 锁定档案 
             * l 以小写字母储存档案名称 
             *  m0-5
             *  0=储存；1=最快；2=快；3=标准；4=好；5=最好
             * 
             */
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = WinrarPath;
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            // Quotes are stripped so each argument stays one quoted token on the command line.
            string safeFileName = (fileName ?? string.Empty).Replace("\"", string.Empty);
            string safeDirectoryPath = directoryPath.Replace("\"", string.Empty);
            // a adds files; -ep1 leaves out the base folder; -r recurses into subfolders; -k locks
            // the archive.
            psi.Arguments = string.Format("a -ep1 -r -k \"{0}\" \"{1}\"", safeFileName, safeDirectoryPath);
            Process p = null;
            bool started = false;
            try
            {
                p = new Process();
                p.StartInfo = psi;
                started = p.Start();
                // Waits for the archiver to exit, so the archive is complete when this returns.
                p.WaitForExit();
                return "123";
            }
            catch (Exception)
            {
                // An archiver that was started and still runs is stopped; the error goes to the
                // caller.
                if (started && !p.HasExited)
                {
                    p.Kill();
                }
                throw;
            }
            finally
            {
                // The process handle is released whether or not starting the archiver succeeded.
                if (p != null)
                {
                    p.Close();
                    p.Dispose();
                }
            }
        }
    }
}
