// Stand-in for Steamworks.NET's remote storage (Steam Cloud): the cloud is a local folder,
// named by the environment variable STEAM_CLOUD_DIR (default ~/.stand-in/steamcloud). Cloud is
// always enabled; file names are plain names (no folders); a written stream reaches its file
// when the stream is closed; files enumerate in ordinal name order.
using System;
using System.Collections.Generic;
using System.IO;

namespace Steamworks
{
    public struct UGCFileWriteStreamHandle_t
    {
        public static readonly UGCFileWriteStreamHandle_t Invalid = new UGCFileWriteStreamHandle_t(0);

        public ulong m_UGCFileWriteStreamHandle;

        public UGCFileWriteStreamHandle_t(ulong value)
        {
            m_UGCFileWriteStreamHandle = value;
        }
    }

    public static class SteamRemoteStorage
    {
        private const string DirectoryVariable = "STEAM_CLOUD_DIR";

        private class WriteStream
        {
            public string FileName;
            public MemoryStream Data = new MemoryStream();
        }

        private static readonly Dictionary<ulong, WriteStream> streams = new Dictionary<ulong, WriteStream>();
        private static ulong lastHandle = 0;

        // The folder holding the cloud files (created on the first write).
        private static string CloudDirectory
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable(DirectoryVariable);
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".stand-in", "steamcloud");
                }
                return dir;
            }
        }

        public static bool IsCloudEnabledForApp()
        {
            return true;
        }

        public static bool IsCloudEnabledForAccount()
        {
            return true;
        }

        /// <summary>Deletes a cloud file; false if the name is invalid or the file does not exist.</summary>
        public static bool FileDelete(string pchFile)
        {
            string path = PathOf(pchFile);
            if (path == null || !File.Exists(path))
            {
                return false;
            }
            File.Delete(path);
            return true;
        }

        public static int GetFileCount()
        {
            return ListFiles().Count;
        }

        /// <summary>
        /// Name and size of the file at iFile in ordinal name order; "" and size 0 when the index
        /// is out of range.
        /// </summary>
        public static string GetFileNameAndSize(int iFile, out int pnFileSizeInBytes)
        {
            List<string> names = ListFiles();
            if (iFile < 0 || iFile >= names.Count)
            {
                pnFileSizeInBytes = 0;
                return string.Empty;
            }
            string name = names[iFile];
            pnFileSizeInBytes = (int)new FileInfo(PathOf(name)).Length;
            return name;
        }

        /// <summary>
        /// Copies up to cubDataToRead bytes of the file into pvData; returns the number of bytes
        /// copied (0 if the file does not exist or the name is invalid).
        /// </summary>
        public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead)
        {
            string path = PathOf(pchFile);
            if (path == null || pvData == null || !File.Exists(path))
            {
                return 0;
            }
            byte[] content = File.ReadAllBytes(path);
            int count = Math.Min(Math.Min(content.Length, pvData.Length), Math.Max(cubDataToRead, 0));
            Array.Copy(content, pvData, count);
            return count;
        }

        /// <summary>Opens a write stream for a file; Invalid if the name is invalid.</summary>
        public static UGCFileWriteStreamHandle_t FileWriteStreamOpen(string pchFile)
        {
            if (PathOf(pchFile) == null)
            {
                return UGCFileWriteStreamHandle_t.Invalid;
            }
            lastHandle++;
            WriteStream stream = new WriteStream();
            stream.FileName = pchFile;
            streams[lastHandle] = stream;
            return new UGCFileWriteStreamHandle_t(lastHandle);
        }

        /// <summary>Appends the first cubData bytes of pvData to an open stream.</summary>
        public static bool FileWriteStreamWriteChunk(UGCFileWriteStreamHandle_t writeHandle, byte[] pvData, int cubData)
        {
            WriteStream stream;
            if (!streams.TryGetValue(writeHandle.m_UGCFileWriteStreamHandle, out stream))
            {
                return false;
            }
            if (pvData == null || cubData < 0 || cubData > pvData.Length)
            {
                return false;
            }
            stream.Data.Write(pvData, 0, cubData);
            return true;
        }

        /// <summary>Closes a stream and writes its bytes to the cloud file (replacing it).</summary>
        public static bool FileWriteStreamClose(UGCFileWriteStreamHandle_t writeHandle)
        {
            WriteStream stream;
            if (!streams.TryGetValue(writeHandle.m_UGCFileWriteStreamHandle, out stream))
            {
                return false;
            }
            streams.Remove(writeHandle.m_UGCFileWriteStreamHandle);
            Directory.CreateDirectory(CloudDirectory);
            File.WriteAllBytes(PathOf(stream.FileName), stream.Data.ToArray());
            return true;
        }

        // Full path of a cloud file, or null for a name that is not a plain file name.
        private static string PathOf(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || fileName == "." || fileName == ".."
                || fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0
                || fileName.IndexOf('/') >= 0 || fileName.IndexOf('\\') >= 0)
            {
                return null;
            }
            return Path.Combine(CloudDirectory, fileName);
        }

        private static List<string> ListFiles()
        {
            List<string> names = new List<string>();
            string dir = CloudDirectory;
            if (Directory.Exists(dir))
            {
                foreach (string path in Directory.GetFiles(dir))
                {
                    names.Add(Path.GetFileName(path));
                }
            }
            names.Sort(StringComparer.Ordinal);
            return names;
        }
    }
}
