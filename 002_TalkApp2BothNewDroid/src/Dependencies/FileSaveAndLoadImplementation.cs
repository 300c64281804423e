/*
 * Dependency-service implementation of IFileSaveAndLoad that keeps text files in the app's
 * Personal folder. Each method joins that folder with the given file name and catches every
 * exception. It reports failure as false or, when loading, as an empty string.
 */
using Android.Widget;
using System.IO;
using System;
using TalkApp2BothNew.Droid.Dependencies;
[assembly: Xamarin.Forms.Dependency(typeof(FileSaveAndLoadImplementation))]

namespace TalkApp2BothNew.Droid.Dependencies
{
    public class FileSaveAndLoadImplementation : Interfaces.IFileSaveAndLoad
    {
        public bool SaveFile(string filename, string text)
        {
            try
            {
                var path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                var filePath = Path.Combine(path, filename);
                // WriteAllText creates the file or overwrites any existing content.
                System.IO.File.WriteAllText(filePath, text);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string LoadFile(string filename)
        {
            try
            {
                var path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                var filePath = Path.Combine(path, filename);
                // A missing file and a read error both give an empty string, which callers cannot
                // tell apart from an empty file.
                return (System.IO.File.Exists(filePath)) ? File.ReadAllText(filePath) : "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        public bool DeleteFile(string filename)
        {
            try
            {
                var path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                var filePath = Path.Combine(path, filename);
                // File.Delete does not throw when the file is absent, so this also returns true in
                // that case.
                System.IO.File.Delete(filePath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
