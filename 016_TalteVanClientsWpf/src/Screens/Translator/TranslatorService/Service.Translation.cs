/*
 * Plain data holder for a translation result, carrying one settable Text string and no other
 * behavior.
 */
namespace TalteVan.Clients.Wpf.Screens.Translator.TranslatorService
{
    public class Translation
    {
        private string _Text;

        public string Text
        {
            get
            {
                return this._Text;
            }

            set
            {
                this._Text = value;
            }
        }
    }
}
