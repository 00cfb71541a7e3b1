/*
 * Resolves one program data folder from a template path and reads and writes text files in its
 * subfolders. SetProgramName must run first to store the program name and the template.
 * GetProgramDirectory expands %SpecialFolder% tokens and *name*, makes the path absolute, creates
 * it and caches it in _programFolder, so later template changes are ignored. Writers go through
 * the subfolder overload, which creates the subfolder. Readers and the delete method build the
 * path without creating anything and treat a missing file as empty.
 */
using System;
using System.Text.RegularExpressions;
using System.IO;
using System.Security.Cryptography;

#nullable enable

namespace SyveFen
{
    /// <summary>
    /// Helper for working with files
    /// </summary>
    public class FileHelper
    {
        /// <summary>
        /// Matches either a %token% without whitespace or the literal *name*; group 1 is the whole
        /// token including its markers.
        /// </summary>
        private static readonly Regex _reEnviromentSpecialFolders = new Regex(@"(\%(\S+)\%|\*name\*)",
                                                                              RegexOptions.Compiled);
        private static string? _programFolder;
        private static string? _fullProgramName = null;

        public static string? FullProgramName { get => _fullProgramName; set => _fullProgramName = value; }

        private static string? _programPath;
        private static string? _dataPath;

        public static void SetProgramName(string programName, string dataPath)
        {
            FullProgramName = programName;
            SetDataPath(dataPath);
        }

        private static string? GetDataPath() => _dataPath;

        private static void SetDataPath(string? value) => _dataPath = value;

        /// <summary>
        /// Getting of program data folder, creates new if it doesn't exists
        /// </summary>
        public static string GetProgramDirectory()
        {
            if (FullProgramName == null)
                throw new ArgumentNullException("Please, set FullProgramName first");

            // Once resolved, the cached folder is returned even if SetProgramName is called again.
            if(!string.IsNullOrWhiteSpace(_programFolder))
                return _programFolder!;

            var programPath = GetDataPath();
            foreach (Match match in _reEnviromentSpecialFolders.Matches(programPath))
            {
                var variable = match.Groups[1].Value;
                // With "%ApplicationData%\*name*" and name "Foo", the first token trims to
                // "ApplicationData", parses as a SpecialFolder and is replaced by its path.
                // "*name*" fails the parse and becomes "Foo". The parse is case-sensitive.
                if (Enum.TryParse<Environment.SpecialFolder>(variable.Trim('%'), out var specialFolder))
                    programPath = programPath.Replace(variable, Environment.GetFolderPath(specialFolder));
                else
                {
                    // Any token that is neither a SpecialFolder member nor *name* stops resolution
                    // with an exception.
                    if (variable != "*name*")
                        throw new InvalidOperationException($"Invalid variable {variable} in program data folder.");

                    // Replace swaps every occurrence of the token, not only the matched one.
                    programPath = programPath.Replace(variable, FullProgramName);
                }
            }

            // A relative result is resolved against the current working directory.
            _programFolder = Path.GetFullPath(programPath);
            if (!Directory.Exists(_programFolder))
                Directory.CreateDirectory(_programFolder);

            return _programFolder;
        }
        
        /// <summary>
        /// Returns the named subfolder under the program folder and creates it when absent.
        /// </summary>
        public static string GetProgramDirectory(string name)
        {
            var folder = Path.Combine(GetProgramDirectory(), name);
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            return folder;
        }


        /// <summary>
        /// The subfolder is not created here; deleting a missing file does nothing.
        /// </summary>
        public static void DeleteTextFile(string file, string folder)
        {
            var folderFile = Path.Combine(FileHelper.GetProgramDirectory(), folder, file);

            if (File.Exists(folderFile))
                File.Delete(folderFile);
        }

        /// <summary>
        /// Overwrites any existing file.
        /// </summary>
        public static void WriteTextToFile(string file, string folder, string text)
        {
            File.WriteAllText(Path.Combine(GetProgramDirectory(folder), file), text);
        }

        public static void WriteAllLines(string file, string folder, string[] text)
        {
            File.WriteAllLines(Path.Combine(FileHelper.GetProgramDirectory(folder), file), text);
        }

        /// <summary>
        /// A missing file yields an empty string, so callers cannot tell a missing file from an
        /// empty one.
        /// </summary>
        public static string ReadTextFile(string file, string folder)
        {
            var folderFile = Path.Combine(FileHelper.GetProgramDirectory(), folder, file);

            if (!File.Exists(folderFile))
                return string.Empty;

            return File.ReadAllText(folderFile);
        }

        /// <summary>
        /// A missing file yields an empty array instead of an exception.
        /// </summary>
        public static string[] ReadAllLinesFile(string file, string folder)
        {
            var folderFile = Path.Combine(GetProgramDirectory(), folder, file);

            if (!File.Exists(folderFile))
                return new string[] { };

            return File.ReadAllLines(folderFile);
        }
    }
}
