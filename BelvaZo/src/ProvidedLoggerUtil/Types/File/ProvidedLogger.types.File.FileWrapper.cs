/*
 * Resolves a path once through FileInfo into full path, name, extension, name without extension
 * and directory, e.g. "logs/app.txt" yields "app.txt", ".txt", "app" and the full path of logs.
 */
using System.IO;
namespace BelvaZo.ProvidedLoggerUtil.Types.File
{
    internal class FileWrapper
    {
        public FileWrapper(string filePath)
        {
            var fileInfo = new FileInfo(filePath);

            this.Path = fileInfo.FullName;
            this.Name = fileInfo.Name;
            this.Extension = fileInfo.Extension;
            this.NameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(fileInfo.Name);
            this.Directory = fileInfo.DirectoryName;
        }

        public string Path { get; }
        public string Name { get; }
        public string Extension { get; }
        public string NameWithoutExtension { get; }
        public string Directory { get; }
    }
}
