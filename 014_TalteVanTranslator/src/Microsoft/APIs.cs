/*
 * Three plain data classes, each holding one string property backed by a private field.
 */
namespace Microsoft {
    public class Translation {
        private System.String _Text;
        public System.String Text {
            get { return this._Text; }
            set {
                this._Text = value;
            }
        }
    }

    public class Language {
        private System.String _Code;
        public System.String Code {
            get { return this._Code; }
            set {
                this._Code = value;
            }
        }
    }

    /// <summary>
    /// Holds the code of a detected language, stored as given.
    /// </summary>
    public class DetectedLanguage {
        private System.String _Code;
        /// <summary>
        /// Code of the detected language.
        /// </summary>
        public System.String Code {
            get { return this._Code; }
            set {
                this._Code = value;
            }
        }
    }
}
