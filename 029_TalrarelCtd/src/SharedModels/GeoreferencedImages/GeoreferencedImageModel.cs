/*
 * Holds the display settings of one georeferenced image: its file path and name, which are fixed,
 * plus visibility, transparency and projection, which can change. Each settable property raises
 * PropertyChanged only when its value actually changes, so bound views refresh without redundant
 * notifications.
 */
namespace Talrarel.Ctd.SharedModels.GeoreferencedImages
{
    using System.ComponentModel;
    using System.IO;
    using Talrarel.Ctd.GeoreferencedImages;

    public class GeoreferencedImageModel: INotifyPropertyChanged
    {
        private GeoreferencedImageProjection _projection;
        private bool _isVisible;
        /// <summary>
        /// Stored as given; no range is enforced here or in its setter.
        /// </summary>
        private int _transparency;
 
        public GeoreferencedImageModel(string filePath, GeoreferencedImageProjection projection, bool isVisible, int transparency)
        {
            FilePath = filePath;
            // Name keeps only the file name and extension, dropping any directory part; for a null
            // path it is null.
            Name = Path.GetFileName(FilePath);
            _projection = projection;
            _isVisible = isVisible;
            _transparency = transparency;
        }
        
        public string FilePath { get; private set; }
        public string Name { get; private set; }
        
        public bool IsVisible
        {
            get { return _isVisible;  }
            set
            {
                // The equality guard keeps a binding that writes back the same value from raising
                // another notification.
                if (_isVisible != value)
                {
                    _isVisible = value;
                    NotifyPropertyChanged("IsVisible");
                }
            }
        }

        public int Transparency
        {
            get { return _transparency; }
            set
            {
                if (_transparency != value)
                {
                    _transparency = value; 
                    NotifyPropertyChanged("Transparency");                 
                }
            }
        }

        public GeoreferencedImageProjection Projection
        {
            get { return _projection; }
            set
            {
                if (_projection != value)
                {
                    _projection = value;
                    NotifyPropertyChanged("Projection");
                }
            }
        }
           
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised synchronously on the caller's thread; nothing happens when no handler is
        /// attached.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
    
}
