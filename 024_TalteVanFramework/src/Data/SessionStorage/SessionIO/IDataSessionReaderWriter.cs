using System;
using System.Collections.Generic;
using System.IO;

namespace TalteVan.Framework.Data.SessionStorage.SessionIO
{
    /// <summary>
    /// Reads and writes files inside one data session by path; disposing it releases the underlying
    /// store.
    /// </summary>
    public interface IDataSessionReaderWriter : IDisposable
    {
        /// <summary>
        /// True once a put or delete has changed data that has not been saved yet.
        /// </summary>
        bool HasUnsavedChanges { get; }

        bool FileExists(string path);

        /// <summary>
        /// Lists all the files in a directory.
        /// </summary>
        IList<string> ListFiles(string directory);

        /// <summary>
        /// Lists all the directories in a directory.
        /// </summary>
        IList<string> ListDirectories(string directory);

        /// <summary>
        /// Gets the data at the given path as a read-only stream.
        /// </summary>
        Stream GetData(string path);

        /// <summary>
        /// Sets the data at the given path to the given data.
        /// If a file already exists at the given path and has different contents
        /// as the given data, it will be replaced with the given data.
        /// If a file already exists at the given path and has the same contents as the given data,
        /// the file will be unchanged.
        /// </summary>
        void PutData(string path, Stream data);

        /// <summary>
        /// Moves an existing temporary file into the session instead of copying its contents
        /// through PutData.
        /// </summary>
        void MoveTempFileToSessionData(string sourcePath, string destinationPath);

        void DeleteFile(string path);

        /// <summary>
        /// Deletes a directory inside the session.
        /// </summary>
        void DeleteDirectory(string path);

        /// <summary>
        /// Close the underlying data store, delete any unpacked data, and preventing any
        /// more puts or deletes.
        /// </summary>
        void DeleteUnpackedDataAndDispose();
    }
}
