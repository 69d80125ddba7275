/*
 * Writes text or byte data to disk on a thread-pool worker: the public methods only queue the work
 * and return at once, and each worker creates the folder, then overwrites the file.
 */
using UnityEngine;
using System.Threading;
using System.IO;
using System.Text;

public class AsyncFileSave
{
    public static void SaveTextFile(SaveFileInfo info)
    {
        Debug.Log("Request saving: " + info.fileName);
        ThreadPool.QueueUserWorkItem(SaveText, info);
    }

    public static void SaveImageFile(SaveImageInfo info)
    {
        ThreadPool.QueueUserWorkItem(SaveBytesFile, info);
    }

    private static void SaveBytesFile(object info)
    {
        SaveImageInfo file = info as SaveImageInfo;

        Directory.CreateDirectory(file.folderPath);
        File.WriteAllBytes(file.filePath, file.data);

        Debug.Log("Save to image real : " + file.filePath);
    }

    private static void SaveText(object info)
    {
        SaveFileInfo file = info as SaveFileInfo;

        Directory.CreateDirectory(file.folderPath);
        // false overwrites any existing file, and Encoding.UTF8 also writes a byte order mark at
        // the start.
        StreamWriter sw = new StreamWriter(file.filePath, false, Encoding.UTF8);
        sw.Write(file.data);
        sw.Flush();
        sw.Close();
        sw.Dispose();

        Debug.Log("Save to file real : " + file.filePath);
    }
}
