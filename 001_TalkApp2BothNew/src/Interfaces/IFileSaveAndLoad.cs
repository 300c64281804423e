/*
 * Platform-neutral contract to save, load and delete text files by file name.
 */
namespace TalkApp2BothNew.Interfaces
{
    /// <summary>
    /// 檔案寫入和讀取功能的interface
    /// </summary>
    public interface IFileSaveAndLoad
    {
        bool SaveFile(string filename, string text);

        string LoadFile(string filename);

        bool DeleteFile(string filename);
    }
}
