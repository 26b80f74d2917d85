/*
 * Plain data holder for a detected language, carrying one settable Code string and no other
 * behavior.
 */
namespace TalteVan.Clients.Wpf.Screens.Translator.TranslatorService
{
    public class DetectedLanguage
    {
        private string _Code;
        
        public string Code
        {
            get
            {
                return this._Code;
            }

            set
            {
                this._Code = value;
            }
        }
    }
}
