/*
 * Wraps one translated field for binding and raises change notifications when its translation is
 * edited. Each edit replaces the wrapped field with a clone. Marking the field dirty also marks
 * the owning window model dirty.
 */
using System.ComponentModel;
using TalteVan.Localization;

namespace TalteVan.Translator
{
    public sealed class TranslatedFieldModel : INotifyPropertyChanged
    {
        private readonly TranslatorWindowModel _translatorWindowModel;
        private bool _isDirty;

        /// <summary>
        /// NaturalOrder is the position supplied by the caller and is never changed afterwards.
        /// </summary>
        public TranslatedFieldModel(TranslatorWindowModel translatorWindowModel, TranslatedField translatedField, int naturalOrder)
        {
            _translatorWindowModel = translatorWindowModel;
            TranslatedField = translatedField;
            NaturalOrder = naturalOrder;
        }

        public TranslatedField TranslatedField { get; private set; }
        public int NaturalOrder { get; private set; }
        public string Id { get { return TranslatedField.Id; } }
        public string OriginalValue { get { return TranslatedField.OriginalValue; } }

        public string TranslatedValue {
            get { return TranslatedField.TranslatedValue; }
            set
            {
                // Text that is empty or only whitespace is stored as null, so "  " and "" both
                // count as untranslated.
                if (string.IsNullOrEmpty(value.Trim()))
                {
                    value = null;
                }
                // Setting the same value again raises no event and does not mark the field dirty.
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
                if (_isDirty != value)
                {
                    _isDirty = value;
                    NotifyPropertyChanged("IsDirty");
                    // Only the change to dirty is passed up. Clearing this flag leaves the window
                    // model's flag as it is.
                    if (_isDirty)
                    {
                        _translatorWindowModel.IsDirty = true;
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
