/*
 * Holds the translator window's state: Id-sorted rows, a filtered view of them, the target
 * culture, the working file path and a dirty flag shown in the title. SetFields replaces the rows
 * and resets the filter and dirty state, and rows report edits back through IsDirty. AutoTranslate
 * runs a background thread that sends each chosen row's original text to a remote service and
 * writes the results back through the UI dispatcher.
 */
using TalteVan.Globals;
using TalteVan.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;

namespace TalteVan.Translator
{
    /// <summary>
    /// View model for the translator window. It owns the rows, the filtered view of them, and the
    /// dirty flag the rows report to. Both translator windows use it: the translator program's and
    /// the RSQ program's.
    /// </summary>
    public sealed class TranslatorWindowModel : INotifyPropertyChanged
    {
        #region Fields

        // main window field values
        private bool _isDirty;
        private string _workingFilePath;
        private bool _autoTranslateInProgress;
        private bool _isServiceModeEnabled;
        /// <summary>
        /// Starts empty rather than null because RefreshFilteredFields trims it during the first
        /// SetFields call in the constructor.
        /// </summary>
        private string _filter = "";
        private string _cultureName = "";

        #endregion

        #region Constructor

        public TranslatorWindowModel()
        {
            // Seeds one row per entry of the current translation, with its id and original text
            // and no translated value, the same reset that NewFile performs.
            this.SetFields(Lang.CurrentTranslation
                .Select(f => new TranslatedField(f.Id, f.OriginalValue, null))
                .ToList());
        }

        #endregion

        #region Properties

        public string WindowTitle
        {
            get
            {
                // For example, with no file and unsaved edits the title ends in "(new file)*";
                // IsDirty and WorkingFilePath raise WindowTitle so bindings refresh.
                return "RSQ Translator " + GlobalUtilities.GetBuildVersionAndDateString() + ": " + (this.WorkingFilePath ?? "(new file)") + (this._isDirty ? "*" : "");
            }
        }

        public string CultureName
        {
            get { return _cultureName; }
            set
            {
                if (SetProperty(ref _cultureName, value, "CultureName"))
                    NotifyPropertyChanged("CultureDisplayText");
            }
        }

        public string CultureDisplayText
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.CultureName))
                {
                    var culture = CultureInfo.GetCultureInfo(this.CultureName);
                    return this.FormatCultureInfoForDisplay(culture);
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (this.CultureDisplayText != value)
                {
                    // The setter keeps the text up to the first space, so picking an entry such as
                    // "de-DE - German (Germany) / ..." from SupportedCultures sets CultureName to
                    // "de-DE".
                    this.CultureName = value.Split(' ')[0];
                }
            }
        }

        public IEnumerable<string> SupportedCultures
        {
            get
            {
                // Lists every culture that passes CheckCultureNameIsValid, except "en" and the
                // names "zh-CHS" and "zh-CHT". The entries are display strings sorted
                // alphabetically, which orders them by culture name first.
                return CultureInfo.GetCultures(CultureTypes.AllCultures)
                    .Where(c => !c.Name.Equals("zh-CHS") && !c.Name.Equals("zh-CHT"))
                    .Where(c => LocalizationUtilities.CheckCultureNameIsValid(c.Name) && !c.Name.Equals("en", StringComparison.OrdinalIgnoreCase))
                    .Select(c => this.FormatCultureInfoForDisplay(c)).OrderBy(s => s).ToArray();
            }
        }

        public string FormatCultureInfoForDisplay(CultureInfo culture)
        {
            return culture.Name + " - " + culture.DisplayName + " / " + culture.NativeName;
        }

        public ReadOnlyCollection<TranslatedFieldModel> Fields { get; private set; }

        public ReadOnlyCollection<TranslatedFieldModel> FilteredFields { get; private set; }

        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                // Rows set this true when edited, and setting it false clears each row's flag, so
                // a dirty row never stays under a clean window.
                if (SetProperty(ref _isDirty, value, "IsDirty"))
                {
                    NotifyPropertyChanged("WindowTitle");
                    if (!_isDirty)
                    {
                        foreach (var tfm in this.Fields)
                            tfm.IsDirty = false;
                    }
                }
            }
        }

        public string Filter
        {
            get { return _filter; }
            set
            {
                if (SetProperty(ref _filter, value, "Filter"))
                    RefreshFilteredFields();
            }
        }

        private void RefreshFilteredFields()
        {
            if (string.IsNullOrEmpty(_filter.Trim()))
                this.FilteredFields = new ReadOnlyCollection<TranslatedFieldModel>(this.Fields.ToList());
            else
            {
                // Words are upper-cased and split on spaces. A row matches when one of its texts
                // (the id, the original, or a non-empty translation) contains every word. For
                // example, "save file" matches the original "Save the file", but not a row where
                // "save" appears only in the id and "file" only in the original.
                string[] filterWords = _filter.ToUpperInvariant().Split(' ')
                    .Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)).ToArray();
                this.FilteredFields = new ReadOnlyCollection<TranslatedFieldModel>(
                    this.Fields.Where(
                        f => ContainsAllWords(f.Id.ToUpperInvariant(), filterWords)
                        || ContainsAllWords(f.OriginalValue.ToUpperInvariant(), filterWords)
                        || ((!string.IsNullOrEmpty(f.TranslatedValue)) && ContainsAllWords(f.TranslatedValue.ToUpperInvariant(), filterWords))).ToList());
            }
            NotifyPropertyChanged("FilteredFields");
        }

        private static bool ContainsAllWords(string text, string[] words)
        {
            // string.Contains here is ordinal, so matching relies on both sides having been
            // upper-cased with the invariant culture.
            return words.All(text.Contains);
        }

        public string WorkingFilePath
        {
            get { return _workingFilePath; }
            set
            {
                if (SetProperty(ref _workingFilePath, value, "WorkingFilePath"))
                    NotifyPropertyChanged("WindowTitle");
            }
        }

        public bool AutoTranslateInProgress
        {
            get { return _autoTranslateInProgress; }
            set { SetProperty(ref _autoTranslateInProgress, value, "AutoTranslateInProgress"); }
        }

        public bool IsServiceModeEnabled
        {
            get { return _isServiceModeEnabled; }
            set { SetProperty(ref _isServiceModeEnabled, value, "IsServiceModeEnabled"); }
        }
        #endregion

        #region Methods

        public void SetFields(IEnumerable<TranslatedField> fields)
        {
            // Rows are sorted by Id and numbered in that order, which gives each row its
            // NaturalOrder.
            this.Fields = new ReadOnlyCollection<TranslatedFieldModel>(fields.OrderBy(f => f.Id).Select((f, i) => new TranslatedFieldModel(this, f, i)).ToList());
            // A non-empty filter is cleared through the setter, which refreshes the view;
            // otherwise the view is refreshed directly. Either way FilteredFields is rebuilt
            // exactly once.
            if (!string.IsNullOrEmpty(this.Filter))
                this.Filter = "";
            else
                RefreshFilteredFields();
            this.IsDirty = false;
        }

        public void AutoTranslate(IEnumerable<TranslatedFieldModel> fields)
        {
            // The flag is set on the calling thread before the worker starts, so a second call
            // made before the worker finishes fails here.
            if (this.AutoTranslateInProgress)
                throw new InvalidOperationException("Auto-translate is still in progress.");

            this.AutoTranslateInProgress = true;

            // The rows are copied into a list so the worker no longer depends on the caller's
            // sequence after this call returns.
            var fieldsCloned = fields.ToList();
            string toLanguage = this.CultureName;
            // Names starting with bs, zh or sr keep their full form; others are cut to two
            // letters, so "fr-CA" becomes "fr". "zh-Hant" survives that step and is then renamed
            // "zh-CHT".
            if (!toLanguage.StartsWith("bs", StringComparison.OrdinalIgnoreCase) && !toLanguage.StartsWith("zh", StringComparison.OrdinalIgnoreCase) && !toLanguage.StartsWith("sr", StringComparison.OrdinalIgnoreCase))
                toLanguage = toLanguage.Substring(0, 2);
            if (toLanguage.Equals("zh-Hant", StringComparison.OrdinalIgnoreCase))
                toLanguage = "zh-CHT";
            Thread t = new Thread(() =>
                {
                    try
                    {
                        // A new service container is created for each run; if creating it throws,
                        // the finally block still clears AutoTranslateInProgress.
                        var container = new Microsoft.TranslatorContainer(new Uri("https://api.datamarket.azure.com/Bing/MicrosoftTranslator/"))
                        {
                            Credentials = new NetworkCredential("<TRANSLATOR_ACCOUNT_KEY>", "<TRANSLATOR_ACCOUNT_KEY>")
                        };

                        foreach (var field in fieldsCloned)
                        {
                            try
                            {
                                // Each original text is translated from "en" and the first
                                // result's text is taken; a result equal to the current
                                // translation leaves the row untouched and clean.
                                var result = container.Translate(field.OriginalValue, toLanguage, "en").Execute().First().Text;
                                // only write if the translation is different
                                if (field.TranslatedValue == result)
                                    continue;
                                else
                                    UpdateField(field, result);
                            }
                            catch
                            {
                                // A failure for one field keeps any existing translation, and the
                                // loop moves on.
                                if (string.IsNullOrEmpty(field.TranslatedValue))
                                    UpdateField(field, "");
                            }
                        }
                    }
                    finally
                    {
                        // The flag is cleared on the UI thread, which lets the next run start and
                        // updates bindings on the thread that owns them.
                        Application.Current?.Dispatcher?.Invoke(() =>
                        {
                            this.AutoTranslateInProgress = false;
                        });
                    }
                });
            t.IsBackground = true;
            t.Start();
        }

        private static void UpdateField(TranslatedFieldModel field, string newValue)
        {
            // The row setter raises PropertyChanged and marks the window dirty, so it runs through
            // the dispatcher; Invoke blocks the worker until the UI thread has applied the value.
            Application.Current?.Dispatcher?.Invoke(() =>
            {
                field.TranslatedValue = newValue;
            });
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged only when it differs; returns whether it did.
        /// </summary>
        private bool SetProperty<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            NotifyPropertyChanged(propertyName);
            return true;
        }

        #endregion
    }
}
