/*
 * Records that pair a save location with text or byte data to write.
 */
using UnityEngine;

public class SaveInfo
{
    public string folderPath;
    public string fileName;

    public SaveInfo(string folderPath, string fileName)
    {
        this.folderPath = folderPath;
        this.fileName = fileName;
    }

    /// <summary>
    /// The parts are joined with no separator, so folderPath must end with one: "Saves/" and
    /// "a.json" give "Saves/a.json".
    /// </summary>
    public string filePath
    {
        get
        {
            return folderPath + fileName;
        }
    }
}
public class SaveFileInfo : SaveInfo
{
    public string data;

    public SaveFileInfo(string folderPath, string fileName, string data) : base(folderPath, fileName)
    {
        this.data = data;
    }
}

public class SaveImageInfo : SaveInfo
{
    public byte[] data;

    public SaveImageInfo(string folderPath, string fileName, byte[] data) : base(folderPath, fileName)
    {
        this.data = data;
    }
}
