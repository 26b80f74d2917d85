/*
 * Manages the photos kept under /SitePhotos in a data session: it lists them at construction,
 * reads their bytes, stores new ones and deletes existing ones. After each change it updates the
 * exposed read-only path list and the selected path to match.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.AppLogic.Screens.Shared.SitePhotos
{
    using DataSession = TalteVan.Framework.Data.SessionStorage.DataSession;
    public class SitePhotosScreenModel : ScreenModelBase
    {
        private readonly ObservableCollection<string> _photoPaths;
        private string _selectedPhotoPath;

        public SitePhotosScreenModel(DataSession dataSession)
            : base(Lang.SharedEditing_SitePhotos)
        {
            DataSession = dataSession;
            _photoPaths = new ObservableCollection<string>(DataSession.ListFiles("/SitePhotos"));
            PhotoPaths = new ReadOnlyObservableCollection<string>(_photoPaths);
            // Starts on the first listed photo, or null when the folder is empty.
            _selectedPhotoPath = _photoPaths.FirstOrDefault();
        }

        public DataSession DataSession { get; }

        public ReadOnlyObservableCollection<string> PhotoPaths { get; }

        public string SelectedPhotoPath
        {
            get => _selectedPhotoPath;
            set => SetProperty(ref _selectedPhotoPath, value);
        }

        public byte[] GetPhotoData(string photoPath) => DataSession.GetBinary(photoPath);

        public string AddPhoto(byte[] photoData, string photoName = null)
        {
            if (photoName != null)
            {
                // A supplied name always ends in .jpg, e.g. "pier.png" becomes "pier.jpg" and
                // "pier" becomes "pier.jpg"; without one, a UTC timestamp name in the form
                // yyyyMMdd-HHmmss.jpg is used.
                photoName = Path.ChangeExtension(photoName, ".jpg");
            }
            else
            {
                photoName = DateTime.UtcNow.ToString("yyyyMMdd-HHmmss") + ".jpg";
            }

            // GetUniqueFileName checks the path against the known paths before writing; the value
            // returned to the caller is the name computed above, not this final path.
            string photoPath = PortableIO.PathCombine("/SitePhotos", photoName).GetUniqueFileName(_photoPaths, false);
            DataSession.PutBinary(photoPath, photoData);
            _photoPaths.Add(photoPath);
            SelectedPhotoPath = photoPath;
            return photoName;
        }

        /// <summary>
        /// Paths not in the list are ignored; a successful delete clears the selection, whichever
        /// photo was selected.
        /// </summary>
        public void DeletePhoto(string photoPath)
        {
            int index = _photoPaths.IndexOf(photoPath);
            if (index < 0)
            {
                return;
            }

            DataSession.DeleteFile(photoPath);
            _photoPaths.RemoveAt(index);
            SelectedPhotoPath = null;
        }
    }
}
