/*
 * Integration tests for FtpHelper against a running FTP server, and for CompressionHelper with the
 * archiver named in the tests' settings. FtpServer is created once per test class through xUnit's
 * IClassFixture. It reserves a loopback port, starts the Python server script on that port over a
 * new root folder, and waits until the port accepts connections. Its Dispose kills the process and
 * deletes the folder. The FTP tests act through FtpHelper and then check the result directly in
 * the root folder on disk, or seed files there for FtpHelper to read.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace DotNet.Framework.Common.Tests {
    /// <summary>
    /// Starts ftpserver.py (pyftpdlib) on a free loopback port over a new folder, and stops it.
    /// </summary>
    public class FtpServer : IDisposable {
        public readonly string Root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        public readonly string Host;
        private readonly Process server;

        public FtpServer() {
            Directory.CreateDirectory(Root);
            // Port 0 lets the operating system pick a free port; the listener is stopped straight
            // away so the server script can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Host = "127.0.0.1:" + port;
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ftpserver.py");
            // The script gets its own path, the port and the root folder as arguments, with the
            // paths quoted; the script runs without a shell.
            server = Process.Start(new ProcessStartInfo("/usr/bin/python3", string.Format("\"{0}\" {1} \"{2}\"", script, port, Root)) { UseShellExecute = false });
            // Polls the port every 100 ms, and the first successful connect ends the wait. After
            // 101 failed tries, or once the process has exited, the last SocketException is
            // rethrown, so a server that never starts fails the fixture after about ten seconds.
            for(int i = 0; ; i++) {
                try {
                    using(new TcpClient("127.0.0.1", port)) {
                        break;
                    }
                } catch(SocketException) {
                    if(i == 100 || server.HasExited) throw;
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose() {
            // WaitForExit comes before the folder delete, so the server process has ended before
            // Root is removed.
            server.Kill();
            server.WaitForExit();
            Directory.Delete(Root, true);
        }
    }

    public class FtpHelperTests : IClassFixture<FtpServer> {
        private readonly FtpServer server;
        private readonly FtpHelper ftp;

        public FtpHelperTests(FtpServer server) {
            this.server = server;
            // Each test instance gets its own FtpHelper, but all of them share the class's one
            // server and root folder, so the tests use distinct file and folder names.
            ftp = new FtpHelper(server.Host, "user", "pass");
        }

        [Fact]
        public void UploadThenListNamesAndDetails() {
            ftp.MakeDir("up");
            // The remote folder is given with a trailing backslash, and the text must arrive on
            // the server unchanged, including the non-ASCII é.
            Assert.True(ftp.Upload("a.txt", @"up\", "héllo"));
            Assert.Equal("héllo", File.ReadAllText(Path.Combine(server.Root, "up", "a.txt")));
            Assert.Equal(new[] { "a.txt" }, ftp.GetFileList("up"));
            Assert.Contains("up", ftp.GetFileList());
            // Detail lines end with the entry's name, so a line ending in " up" finds the folder.
            Assert.Contains(ftp.GetFilesDetailList(), line => line.EndsWith(" up"));
            // The detail list also accepts a host-prefixed path that uses a backslash.
            string detail = Assert.Single(ftp.GetFilesDetailList(server.Host + @"\up"));
            Assert.EndsWith(" a.txt", detail);
            ftp.MakeDir("empty");
            // An empty folder gives an empty list, not an error.
            Assert.Empty(ftp.GetFileList("empty"));
        }

        [Fact]
        public void DownloadWritesTheRemoteFileUnderTheLocalName() {
            File.WriteAllText(Path.Combine(server.Root, "d.txt"), "data");
            string local = Path.Combine(server.Root, "local") + "/";
            Directory.CreateDirectory(local);
            // The remote name, the local folder (ending in "/") and the local file name are passed
            // separately.
            ftp.Download("d.txt", local, "copy.txt");
            Assert.Equal("data", File.ReadAllText(local + "copy.txt"));
            // The size is asked for with a full host path and equals the four bytes of "data".
            Assert.Equal(4L, ftp.GetFileSize(server.Host + "/d.txt"));
        }

        [Fact]
        public void MakeDirDelDirRenameAndDelete() {
            ftp.MakeDir("m");
            Assert.True(Directory.Exists(Path.Combine(server.Root, "m")));
            ftp.delDir("m");
            Assert.False(Directory.Exists(Path.Combine(server.Root, "m")));

            File.WriteAllText(Path.Combine(server.Root, "r.txt"), "r");
            Directory.CreateDirectory(Path.Combine(server.Root, "sub"));
            File.WriteAllText(Path.Combine(server.Root, "sub", "r.txt"), "in sub");
            // Rename takes only the new name, so the file in sub stays in sub under that name.
            ftp.Rename(@"sub\r.txt", "s.txt");
            Assert.Equal("in sub", File.ReadAllText(Path.Combine(server.Root, "sub", "s.txt")));
            // Renaming at the root leaves sub/s.txt untouched.
            ftp.Rename("r.txt", "s.txt");
            Assert.Equal("r", File.ReadAllText(Path.Combine(server.Root, "s.txt")));
            // A source that no longer exists surfaces as a WebException from the FTP request.
            Assert.ThrowsAny<WebException>(() => ftp.Rename("r.txt", "t.txt"));

            ftp.DeleteFileName("s.txt");
            Assert.False(File.Exists(Path.Combine(server.Root, "s.txt")));
            Assert.ThrowsAny<WebException>(() => ftp.DeleteFileName("s.txt"));
        }
    }

    public class CompressionHelperTests : TempFolderTests {
        [Fact]
        public void CompressionPacksTheFolderContentsWithTheArchiver() {
            // The tests' settings name the archiver as ./winrar, the stand-in copied beside the tests.
            Directory.CreateDirectory(Path.Combine(dir, "in", "sub"));
            File.WriteAllText(Path.Combine(dir, "in", "a.txt"), "a");
            File.WriteAllText(Path.Combine(dir, "in", "sub", "b.txt"), "b");
            string archive = Path.Combine(dir, "out.rar");
            // An archiver that cannot be run: the error of its start reaches the caller.
            Environment.CurrentDirectory = dir;
            File.WriteAllText(dir + "winrar", "");
            // The empty file named winrar in the current directory cannot be started, and the
            // Win32Exception from starting it reaches the caller.
            Assert.Throws<Win32Exception>(() => CompressionHelper.Compression(Path.Combine(dir, "in"), archive));
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // Back in the test output folder, the archiver named in the settings runs and a
            // non-empty string comes back.
            Assert.NotEqual("", CompressionHelper.Compression(Path.Combine(dir, "in"), archive));
            using(ZipArchive zip = ZipFile.OpenRead(archive)) {
                // The archive holds the folder's contents with paths relative to that folder;
                // directory entries are filtered out before comparing.
                Assert.Equal(new[] { "a.txt", "sub/b.txt" }, zip.Entries.Select(e => e.FullName).Where(n => !n.EndsWith("/")).OrderBy(n => n));
            }
            // An empty source folder gives "".
            Assert.Equal("", CompressionHelper.Compression("", archive));
        }
    }
}
