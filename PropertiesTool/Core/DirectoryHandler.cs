/*
 * Locates configuration JSON files. GetVersions copies the first .dat file found beside the add-in
 * assembly into the temp folder as a .zip, extracts it into a fresh extractedFiles folder there,
 * and returns the names of the extracted JSON files without extensions. GetConfigurationFile turns
 * such a name back into a path by searching the whole temp folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;

namespace PropertiesTool.Core
{
    public class DirectoryHandler
    {
        /// <summary>
        /// Возвращает путь конфигурационного файла по его имени
        /// </summary>
        public static string GetConfigurationFile(string configurationFileName)
        {
            var folderPath = Path.GetTempPath();
            // The search covers the entire temp folder recursively, so the first JSON file
            // anywhere below it with this name is returned, even one that did not come from the
            // extraction; with no match the result is an empty string.
            var files = Directory.GetFiles(folderPath, "*.json", SearchOption.AllDirectories);

            foreach (var file in files)
            {
                if (Path.GetFileNameWithoutExtension(file) == configurationFileName) return file;
            }
            return string.Empty;
        }

        /// <summary>
        /// Метод получения списка версий конфигурационных файлов
        /// </summary>
        /// <returns>возвращает список</returns>
        public static List<string> GetVersions()
        {
            var folderPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ??
                               throw new InvalidOperationException("Bad file path.");
            var files = Directory.GetFiles(folderPath, "*.dat", SearchOption.AllDirectories);
            var tempPath = Path.GetTempPath();

            try
            {
                // First throws when there is no .dat file; that error and any copy or extraction
                // error turn into the InvalidOperationException below.
                var datFilePath = files.First();
                var datFileNameWithoutExtension = Path.GetFileNameWithoutExtension(datFilePath);
                var destZipPath = Path.Combine(tempPath, datFileNameWithoutExtension + ".zip");
                File.Copy(datFilePath, destZipPath, true);

                var extractedFolderPath = Path.Combine(tempPath, "extractedFiles");
                // The old folder is removed first because extracting onto existing files would
                // fail.
                if (Directory.Exists(extractedFolderPath))
                    Directory.Delete(extractedFolderPath, true);

                Directory.CreateDirectory(extractedFolderPath);
                ZipFile.ExtractToDirectory(destZipPath, extractedFolderPath);

                var extractedFiles = Directory.GetFiles(extractedFolderPath, "*.json", SearchOption.AllDirectories);
                var jsonFiles = new List<string>();
                foreach (var extractedFile in extractedFiles)
                {
                    var filename = Path.GetFileNameWithoutExtension(extractedFile);
                    jsonFiles.Add(filename);
                }

                return jsonFiles;
            }
            catch
            {
                throw new InvalidOperationException("There is no configuration files.");
            }
        }
    }
}
