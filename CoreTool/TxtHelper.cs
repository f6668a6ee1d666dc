/*
 * Appends a line of text to a UTF-8 file, creating the folder and file when they are missing. It
 * returns true or false instead of throwing. A static write lock makes writers inside this process
 * take turns.
 */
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
        static ReaderWriterLockSlim writeLock = new ReaderWriterLockSlim();
        public static bool WriteTxt(string fullName, string content)
        {
            FileStream fileStream = null;
            StreamWriter streamWriter = null;
            try
            {
                // The folder is everything before the last backslash. A path without a backslash
                // makes Substring throw, and the method returns false.
                string filePath = fullName.Substring(0, fullName.LastIndexOf('\\'));//获取不带文件名的路径
                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }
                // The lock is taken after the folder is created, so only the open and write take
                // turns. The finally releases the lock only if this thread holds it.
                writeLock.EnterWriteLock();
                if (!File.Exists(fullName))
                {
                    fileStream = new FileStream(fullName, FileMode.Create, System.IO.FileAccess.Write);
                    streamWriter = new StreamWriter(fileStream, Encoding.UTF8);
                }
                else
                {
                    fileStream = new FileStream(fullName, FileMode.Append, System.IO.FileAccess.Write);
                    streamWriter = new StreamWriter(fileStream, Encoding.UTF8);
                }
                streamWriter.WriteLine(content);
                streamWriter.Close();
                fileStream.Close();
                return true;
            }
            catch (Exception)
            {
                if (streamWriter != null)
                    streamWriter.Close();
                if (fileStream != null)
                    fileStream.Close();
            }
            finally
            {
                if (writeLock.IsWriteLockHeld)
                    writeLock.ExitWriteLock();
            }
            return false;
        }
    }
}
