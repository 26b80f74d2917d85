/*
 * Wraps one TranslatedField as an editable grid row that knows its sort position and whether it
 * was edited. An edit swaps in a clone of the TranslatedField that carries the new text. When a
 * row turns dirty, it marks the whole window model dirty.
 */
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Localization;

namespace TalteVan.Clients.Wpf.Screens.Translator
{
    public sealed class TranslatedFieldModel : ModelBase
    {
        #region Fields

        private readonly TranslatorWindowModel _translatorWindowModel;
        private bool _isDirty;

        #endregion

        #region Constructors

        public TranslatedFieldModel(TranslatorWindowModel translatorWindowModel, TranslatedField translatedField, int naturalOrder)
        {
            _translatorWindowModel = translatorWindowModel;
            TranslatedField = translatedField;
            NaturalOrder = naturalOrder;
        }

        #endregion

        #region Properties

        public TranslatedField TranslatedField { get; private set; }
        /// <summary>
        /// Position of the row after SetFields sorts the fields by Id.
        /// </summary>
        public int NaturalOrder { get; private set; }

        public string Id { get { return TranslatedField.Id; } }
        public string OriginalValue { get { return TranslatedField.OriginalValue; } }
        public string TranslatedValue
        {
            get { return TranslatedField.TranslatedValue; }
            set
            {
                // Whitespace-only input such as "  " is stored as null, so a cleared cell counts
                // as untranslated and is left out when saving.
                if (string.IsNullOrEmpty(value.Trim()))
                    value = null; // clear it out

                if (TranslatedField.TranslatedValue != value)
                {
                    TranslatedField = TranslatedField.GetCloneWithNewTranslatedValue(value);
                    NotifyPropertyChanged("TranslatedValue");
                    IsDirty = true;
                }
            }
        }

        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                if (SetProperty(ref _isDirty, value, "IsDirty"))
                {
                    // Only a change to true is passed up; the window resets the rows itself when
                    // its own IsDirty is set false.
                    if (_isDirty)
                        _translatorWindowModel.IsDirty = true;
                }
            }
        }

        #endregion
    }
}
