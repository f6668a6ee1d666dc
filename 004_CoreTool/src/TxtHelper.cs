using System;
using System.IO;
using System.Text;
using System.Threading;

namespace CoreTool
{
    /// <summary>
    /// Txt文件处理工具
    /// </summary>
    public class TxtHelper
    {
        /// <summary>
        /// One lock for every file, so appends from different threads never interleave, even into
        /// different files.
        /// </summary>
        static ReaderWriterLockSlim sucessLogWriteLockSlim = new ReaderWriterLockSlim();
        public static bool WriteTxt(string fullName, string content)
        {
            FileStream successFileSteam = null;
            StreamWriter sucessStreamWriter = null;
            try
            {
                // The folder is the text before the last backslash. A name with no backslash makes
                // Substring throw, which ends in the catch and returns false.
                string filePath = fullName.Substring(0, fullName.LastIndexOf('\\'));//获取不带文件名的路径
                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }
                // The folder is created before the lock is taken. Only the open, write and close
                // happen under the lock.
                sucessLogWriteLockSlim.EnterWriteLock();
                if (!File.Exists(fullName))
                {
                    successFileSteam = new FileStream(fullName, FileMode.Create, System.IO.FileAccess.Write);
                    sucessStreamWriter = new StreamWriter(successFileSteam, Encoding.UTF8);
                }
                else
                {
                    successFileSteam = new FileStream(fullName, FileMode.Append, System.IO.FileAccess.Write);
                    sucessStreamWriter = new StreamWriter(successFileSteam, Encoding.UTF8);
                }
                sucessStreamWriter.WriteLine(content);
                sucessStreamWriter.Close();
                successFileSteam.Close();
                return true;
            }
            catch (Exception)
            {
                if (sucessStreamWriter != null)
                    sucessStreamWriter.Close();
                if (successFileSteam != null)
                    successFileSteam.Close();
            }
            finally
            {
                // The lock is released only if it was taken. A failure before EnterWriteLock must
                // not call ExitWriteLock.
                if (sucessLogWriteLockSlim.IsWriteLockHeld)
                    sucessLogWriteLockSlim.ExitWriteLock();
            }
            return false;
        }
    }
}
