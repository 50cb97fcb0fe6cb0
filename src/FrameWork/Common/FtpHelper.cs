/*
 * Runs single FTP commands against one server with fixed credentials using FtpWebRequest: listing,
 * upload, append, download, delete, rename, size, and making and removing directories. Every
 * operation first calls Connect, which replaces the shared reqFTP field with a new binary-mode
 * request for a URL; the operation then sets the method and reads the response or writes the
 * request stream. Because every call overwrites reqFTP, one instance must not run two operations
 * at once. Most methods build the URL from ftpServerIP plus a relative path, but GetFileSize,
 * GetFilesDetailList(path) and the appending Upload expect the host to be inside the path they are
 * given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;

namespace DotNet.Framework.Common {
    public class FtpHelper {
        private string ftpServerIP;
        private string ftpUserID;
        private string ftpPassword;
        private FtpWebRequest reqFTP;

        public FtpHelper(string ftpServerIP, string ftpUserID, string ftpPassword) {
            this.ftpServerIP = ftpServerIP;
            this.ftpUserID = ftpUserID;
            this.ftpPassword = ftpPassword;
        }

        /// <summary>
        /// new Uri throws UriFormatException for a malformed path before any network work starts.
        /// UseBinary keeps file bytes unchanged in transfer.
        /// </summary>
        private void Connect(String path)//连接ftp
        {
            // 根据uri创建FtpWebRequest对象 
            reqFTP = (FtpWebRequest)FtpWebRequest.Create(new Uri(path));
            // ftp用户名和密码
            reqFTP.UseBinary = true;
            reqFTP.Credentials = new NetworkCredential(ftpUserID, ftpPassword);
        }

        /// <summary>
        /// 获取文件列表
        /// </summary>
        /// <param name="path">目录名</param>
        /// <param name="WRMethods">ftp支持的方法</param>
        /// <returns>目录列表</returns>
        private string[] GetFileList(string path, string WRMethods) {
            // Each response line is added with a newline, the last newline is dropped, and the
            // text is split. For the lines "a.txt" and "b.txt", the buffer "a.txt\nb.txt\n" is
            // trimmed to "a.txt\nb.txt" and splits into two entries. Without the trim, a trailing
            // empty entry would appear.
            StringBuilder result = new StringBuilder();
            WebResponse response = null;
            try {
                Connect(path);
                reqFTP.Method = WRMethods;
                response = reqFTP.GetResponse();
                Stream ftpStream = response.GetResponseStream();
                if(!ftpStream.CanRead) return new string[] { };
                StreamReader reader = new StreamReader(ftpStream, Encoding.UTF8);
                String line = reader.ReadLine();
                while(line != null) {
                    result.Append(line);
                    result.Append("\n");
                    line = reader.ReadLine();
                }
                // An empty listing must return here, because LastIndexOf would give -1 and Remove
                // would throw.
                if(result.Length == 0) return new string[] { };
                result.Remove(result.ToString().LastIndexOf('\n'), 1);
                reader.Close();
                response.Close();
                return result.ToString().Split('\n');
            } catch(Exception ex) {
                throw ex;
            } finally {
                // Closing the response also closes its stream and the connection, on every return.
                if(response != null) response.Close();
            }
        }

        /// <summary>
        /// 获取目录下的文件列表
        /// </summary>
        public string[] GetFileList(string path) {
            return GetFileList("ftp://" + ftpServerIP + "/" + path, "NLST");
        }

        /// <summary>
        /// 获取主目录下的文件列表
        /// </summary>
        public string[] GetFileList() {
            return GetFileList("ftp://" + ftpServerIP + "/", "NLST");
        }

        /// <summary>
        /// 上传(Post方式)
        /// </summary>
        public bool Upload(string filename, string filepath, string content) {
            //1、读取文本文件的内容
            byte[] byteArray = Encoding.UTF8.GetBytes(content);
            filepath = filepath.Replace(@"\", "/");
            String url = "ftp://" + ftpServerIP + @"/" + filepath + @"/" + filename;
            Connect(url);

            //3、设置网络传输方式
            reqFTP.KeepAlive = false;
            //设置传输方式
            reqFTP.Method = "STOR";
            // ContentLength is the UTF-8 byte count rather than the string length, so "é" counts
            // as 2.
            reqFTP.ContentLength = byteArray.Length;

            //4、通过字节流把文件内容传输到ftp服务器
            try {
                using(Stream requestStream = reqFTP.GetRequestStream()) {
                    requestStream.Write(byteArray, 0, byteArray.Length);
                }
                // Any failure surfaces as an exception, never as false.
                return true;
            } catch(Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Resumes an upload. size is the number of bytes the server already holds, so the local
        /// file is read from that offset and sent with APPE to append. For a 5000-byte file and
        /// size 2048, it sends 2952 bytes: one 2048-byte chunk, then one of 904. Failures inside
        /// the try come back as false with a message in errorinfo. Opening the local file happens
        /// before the try, so a missing file throws instead.
        /// </summary>
        private bool Upload(String filename, long size, string path, out string errorinfo) {
            //选择目录上传，根据选择上传
            path = path.Replace(@"\", "/");
            //上传文件路径+上传文件名
            FileInfo fileInfo = new FileInfo(filename);
            string url = "ftp://" + path;

            Connect(url);

            // 默认为true，连接不会被关闭
            // 在一个命令之后被执行
            reqFTP.KeepAlive = false;
            // 指定执行什么命令
            reqFTP.Method = "APPE";
            // 上传文件大小
            reqFTP.ContentLength = fileInfo.Length;
            // 缓冲大小设置为2k
            int buffLength = 2048;
            byte[] buff = new byte[buffLength];
            // 打开一个文件流 (System.IO.FileStream) 去读上传的文件
            FileStream fs = fileInfo.OpenRead();
            Stream strm = null;
            try {
                //从断点位置开始读取
                fs.Seek(size, SeekOrigin.Begin);
                // 把上传的文件写入流
                strm = reqFTP.GetRequestStream();
                // 每次读文件流的2k
                var contentLen = fs.Read(buff, 0, buffLength);//执行文件传输
                // 流内容没有结束
                while(contentLen != 0) {
                    //把内容从file stream 写入upload stream
                    strm.Write(buff, 0, contentLen);
                    contentLen = fs.Read(buff, 0, buffLength);
                }
                // 关闭两个流
                strm.Close();
                fs.Close();

                errorinfo = "完成";
                return true;
            } catch(Exception ex) {
                errorinfo = string.Format("因{0},无法完成上传", ex.Message);
                return false;
            } finally {
                // Both streams are closed on failure too.
                if(strm != null) strm.Close();
                fs.Close();
            }
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="ftpfilepath">远程文件路径</param>
        /// <param name="filePath">本地文件路径</param>
        /// <param name="fileName">本地文件名</param>
        public void Download(string ftpfilepath, string filePath, string fileName) {
            // The local file is created only after the request and the first read succeed, so a
            // failed request leaves no empty file.
            FtpWebResponse response = null;
            FileStream outputStream = null;
            try {
                filePath = filePath.Replace(@"我的电脑\", "");
                string onlyFileName = Path.GetFileName(fileName);//本地保存文件名
                // filePath and the bare file name are joined directly, so filePath must end with a
                // separator. For example, "D:\down\" and "x/y.txt" give "D:\down\y.txt".
                string newFileName = filePath + onlyFileName;
                ftpfilepath = ftpfilepath.Replace(@"\", @"/");
                string url = "ftp://" + ftpServerIP + "/" + ftpfilepath;

                Connect(url);
                reqFTP.Credentials = new NetworkCredential(ftpUserID, ftpPassword);

                response = (FtpWebResponse)reqFTP.GetResponse();
                Stream responseStream = response.GetResponseStream();
                int bufferSize = 2048;
                int readCount;
                byte[] buffer = new byte[bufferSize];

                readCount = responseStream.Read(buffer, 0, bufferSize);
                // FileMode.Create overwrites any existing local file with the same name.
                outputStream = new FileStream(newFileName, FileMode.Create);
                while(readCount > 0) {
                    outputStream.Write(buffer, 0, readCount);
                    readCount = responseStream.Read(buffer, 0, bufferSize);
                }
                responseStream.Close();
                outputStream.Close();
                response.Close();
            } catch(Exception ex) {
                throw ex;
            } finally {
                // Released on failure too, so the local file is not left locked.
                if(outputStream != null) outputStream.Close();
                if(response != null) response.Close();
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        public void DeleteFileName(string fileName) {
            try {
                string uri = "ftp://" + ftpServerIP + "/" + fileName;
                Connect(uri);
                reqFTP.KeepAlive = false;
                reqFTP.Method = "DELE";
                // A server refusal surfaces from GetResponse as a WebException; a success reply is
                // only closed.
                FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse();
                response.Close();
            } catch(Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// 创建目录
        /// </summary>
        public void MakeDir(string dirName) {
            try {
                string uri = "ftp://" + ftpServerIP + "/" + dirName;
                Connect(uri);
                reqFTP.Method = "MKD";
                FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse();
                response.Close();
            } catch(Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// 删除目录
        /// </summary>
        public void delDir(string dirName) {
            try {
                string uri = "ftp://" + ftpServerIP + "/" + dirName;
                Connect(uri);
                reqFTP.Method = "RMD";
                FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse();
                response.Close();
            } catch(Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// 获取文件大小
        /// </summary>
        public long GetFileSize(string filename) {
            long fileSize = 0;
            filename = filename.Replace(@"\", "/");
            try {
                string uri = "ftp://" + filename;
                Connect(uri);
                reqFTP.Method = "SIZE";
                FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse();
                fileSize = response.ContentLength;
                response.Close();
            } catch(Exception ex) {
                throw ex;
            }
            return fileSize;
        }

        /// <summary>
        /// 更名
        /// </summary>
        public void Rename(string currentFilename, string newFilename) {
            try {
                // currentFilename is the path from the server root, with either separator.
                string uri = "ftp://" + ftpServerIP + "/" + currentFilename.Replace(@"\", "/");

                Connect(uri);
                reqFTP.Method = "RENAME";
                // RenameTo is sent as given, without the backslash replacement that the current
                // name gets.
                reqFTP.RenameTo = newFilename;
                FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse();
                response.Close();
            } catch(Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// 获取当前目录下明细(包含文件和文件夹)
        /// </summary>
        public string[] GetFilesDetailList() {
            // LIST returns one server-formatted detail line per entry; the format depends on the
            // server and is not parsed here.
            return GetFileList("ftp://" + ftpServerIP + "/", "LIST");
        }

        public string[] GetFilesDetailList(string path) {
            path = path.Replace(@"\", "/");
            return GetFileList("ftp://" + path, "LIST");
        }
    }
}
