/*
 * Stores text files under Application.persistentDataPath as Base64 of their UTF-8 bytes, so
 * ReadFile must be used to read what WriteFile wrote. I/O errors are logged and reported through
 * the return value rather than thrown.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

public class FileManager
{
    /// <summary>
    /// 写文件，覆盖
    /// </summary>
    /// <param name="fileName">文件名</param>
    /// <param name="txt">写的内容</param>
    /// <returns></returns>
    public static bool WriteFile(string fileName, string txt)
    {
        // Replaces the whole file. Example: "ab" is stored as "YWI=". Returns false and logs the
        // error when the file cannot be created or written.
        txt = Convert.ToBase64String(Encoding.UTF8.GetBytes( txt));
        try
        {
            using (var fs = File.Create(Application.persistentDataPath + "//" + fileName))
            {
                using (var streamWriter = new StreamWriter(fs, Encoding.UTF8))
                {
                    streamWriter.Write(txt);
                    streamWriter.Flush();
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
            return false;
        }
        return true;
    }

    /// <summary>
    /// 读文件
    /// </summary>
    /// <param name="fileName">文件名</param>
    /// <returns></returns>
    public static string ReadFile(string fileName)
    {
        // 读取文件，获得string
        var path = Application.persistentDataPath + "//" + fileName;
        // Returns an empty string when the file is missing or cannot be read. An empty file also
        // decodes to an empty string.
        if (!File.Exists(path))
            return string.Empty;
        string txt = string.Empty;
        try
        {
            using (var fs = File.Open(path, FileMode.Open, FileAccess.Read))
            {
                using (var streamReader = new StreamReader(fs, Encoding.UTF8))
                {
                    txt = streamReader.ReadToEnd();
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
            return string.Empty;
        }
        // Reverses WriteFile: the Base64 text becomes bytes, and the bytes are decoded as UTF-8.
        txt = Encoding.UTF8.GetString(Convert.FromBase64String(txt));
        return txt;
    }

    /// <summary>
    /// 删除文件
    /// </summary>
    /// <param name="fileName">文件名</param>
    public static void DeleteFile(string fileName)
    {
        // A missing file is a no-op, and a failed delete is only logged.
        var path = Application.persistentDataPath + "/" + fileName;
        if (!File.Exists(path))
            return;
        try
        {
            File.Delete(path);
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }
}
