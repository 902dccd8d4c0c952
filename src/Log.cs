using System;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace BrariTro
{
  public class Log
  {
    #region ReadWritelock

    /// <summary>
    /// This serializes writes from threads of this process only. It is not recursive by default, so
    /// nothing inside write may call write again.
    /// </summary>
    private static readonly ReaderWriterLockSlim lock_ = new ReaderWriterLockSlim();

    #endregion

    #region Member

    /// <summary>
    /// Gets the prefix.
    /// </summary>
    /// <value>
    /// The prefix.
    /// </value>
    public static string Prefix
    {
      get
      {
        // Local time with millisecond precision, followed by " : ", starts every written line.
        return DateTime.Now.ToString(DateFormat) + " : ";
      }
    }

    /// <summary>
    /// Gets the date format.
    /// </summary>
    /// <value>
    /// The date format.
    /// </value>
    public static string DateFormat
    {
      get
      {
        return @"dd.MM.yyyy HH:mm:ss.fff";
      }
    }

    #endregion

    #region Member Methods

    /// <summary>
    /// Writes the specified message.
    /// </summary>
    /// <param name="message">The message.</param>
    public static void write(string message)
    {
      lock_.EnterWriteLock();
      try
      {
        // Das Prefix wird immer zu Beginn jeder Zeile geschrieben
        string prefix = Log.Prefix;

        // Get AppData Folder
        String folder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ElleBex ID");
        if (!Directory.Exists(folder))
          Directory.CreateDirectory(folder);

        // Den Namen der Log-Datei
        string logFile = System.IO.Path.Combine(folder, @"Log.txt");


        // Failures while trimming are not caught below and reach the caller. The finally still
        // releases the lock.
        if (File.Exists(logFile))
        {

          // always make sure the logfile has its normal size with 1024kb, if not then it will copied the last 20kb in a new one and will delete the old one after this preparation
          // now starts the preparation to fix out that the logfile not exceed the 1024kb file size
          long maxLength = 1024 * 1024;

          // The length is measured before this call's message is appended, so the file may exceed
          // the limit by one message until the next call.
          long length = new System.IO.FileInfo(logFile).Length;

          // is the logfile higher than 1024kb
          if (length > maxLength)
          {
            // yes
            // so now rename the old log file, the file name of the new file is getting logFile
            File.Move(logFile, System.IO.Path.Combine(folder, "Log.txt.old"));

            // open the new file
            using (StreamWriter sw = File.AppendText(logFile))
            {
              // jumpt to the last 20 kb
              using (Stream stream = File.Open(System.IO.Path.Combine(folder, "Log.txt.old"), FileMode.Open))
              {
                // For a 1,048,577-byte file, reading starts at 1,028,097, so only the final 20,480
                // bytes are copied into the fresh Log.txt.
                stream.Seek(length - (20 * 1024), SeekOrigin.Begin);
                using (StreamReader sr = new StreamReader(stream))
                {

                  // now insert the last 20kb from the old log file into the new one
                  sw.Write(sr.ReadToEnd());
                }
              }
            }
            // and delete the old one
            File.Delete(System.IO.Path.Combine(folder, "Log.txt.old"));
          }
        }

        // open Logfile
        try
        {
          // Write failures are swallowed here, so a message can be lost without any signal.
          using (StreamWriter sw = File.AppendText(logFile))
          {
            // Das Prefix wird immer zu Beginn jeder Zeile geschrieben
            sw.Write(prefix);
            sw.Write(message + Environment.NewLine);
          }
        }
        catch (IOException)
        {
          // can't write
        }
        catch (UnauthorizedAccessException)
        {
          // can't write
        }
        catch (Exception)
        {
          // can't write
        }
      }
      finally
      {
        lock_.ExitWriteLock();
      }
    }

    /// <summary>
    /// Writes the specified e.
    /// </summary>
    /// <param name="e">The e.</param>
    public static void write(Exception e)
    {
      Log.write(e.ToString());
    }

    /// <summary>
    /// Stacktraces this instance.
    /// </summary>
    public static void stacktrace()
    {
      Log.stacktrace(null);
    }

    /// <summary>
    /// Stacktraces the specified message.
    /// </summary>
    /// <param name="message">The message.</param>
    public static void stacktrace(String message)
    {
      // Each line takes the lock separately, so lines from other threads can interleave inside
      // this block.
      Log.write(@"---------------------------------");
      if (null != message)
        Log.write(message);
      Log.write(Environment.StackTrace);
      Log.write(@"---------------------------------");
    }

    /// <summary>
    /// Writes the entries of the specified dictionary.
    /// </summary>
    /// <param name="dict">The dictionary.</param>
    internal static void write(System.Collections.Generic.Dictionary<string, string> dict)
    {
      foreach (System.Collections.Generic.KeyValuePair<string, string> kvp in dict)
      {
        // Each entry becomes its own prefixed line, and a null dictionary throws.
        Log.write(String.Format(@"key = {0}, Value = {1}", kvp.Key, kvp.Value));
      }
    }


    #endregion
  }
}
