/*
 * Represents one file in the import list, with its name with and without extension, a merge
 * status, and an import flag that starts as true. Both properties raise PropertyChanged only when
 * their value changes. A change of the flag through its public setter also calls
 * FileIsSelectedChanged on the owning ImportDialogModel.
 */
using System.ComponentModel;
using System.IO;
using Talrarel.Globals;
using Talrarel.Globals.Localization;

namespace Talrarel.Ctd.Dialogs.Import
{
    /// <summary>One file of the import list: its name, whether it is new, and whether it is imported.</summary>
    public sealed class FileModel : INotifyPropertyChanged
    {
        private readonly ImportDialogModel _importDialogModel;
        private FileMergeStatus _fileMergeStatus;
        private bool _isSelectedForImport = true;

        public FileModel(ImportDialogModel importDialogModel, string fileNameWithExtension)
        {
            _importDialogModel = importDialogModel;
            FileNameWithExtension = fileNameWithExtension;
            // For "a.b.txt" this gives "a.b"; only the last extension is dropped.
            FileName = Path.GetFileNameWithoutExtension(fileNameWithExtension);
        }

        public string FileNameWithExtension { get; private set; }

        /// <summary>Name without extension, as the database keeps it.</summary>
        public string FileName { get; private set; }

        public FileMergeStatus FileMergeStatus
        {
            get { return _fileMergeStatus; }
            set
            {
                if (_fileMergeStatus == value)
                    return;
                _fileMergeStatus = value;
                NotifyPropertyChanged("FileMergeStatus");
            }
        }

        public bool IsSelectedForImport
        {
            get { return _isSelectedForImport; }
            set { SetIsSelectedForImportInternal(value, true); }
        }

        /// <summary>
        /// With notifyAboutChanged false, the UI still gets PropertyChanged but the owning model is
        /// not called back. This lets ImportDialogModel change many files without a callback for
        /// each one.
        /// </summary>
        internal void SetIsSelectedForImportInternal(bool isSelectedForImport, bool notifyAboutChanged)
        {
            if (_isSelectedForImport == isSelectedForImport)
                return;
            _isSelectedForImport = isSelectedForImport;
            NotifyPropertyChanged("IsSelectedForImport");
            if (notifyAboutChanged)
                _importDialogModel.FileIsSelectedChanged();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string name)
        {
            // Copying the handler to a local keeps an unsubscription between the null check and
            // the call from causing a NullReferenceException.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
    }

    public static class ImportMergeSettingTranslator
    {
        public static string Translate(this ImportMergeSetting enumValue)
        {
            return CommonUtilities.ConvertPascalCaseToStringWithSpaces(enumValue.ToString());
        }
    }
}
