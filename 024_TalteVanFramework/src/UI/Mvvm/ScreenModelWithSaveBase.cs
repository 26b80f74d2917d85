/*
 * Screen model whose callers may use the protected validate-and-save path publicly.
 */
namespace TalteVan.Framework.UI.Mvvm
{
    public abstract class ScreenModelWithSaveBase : ScreenModelBase
    {
        protected ScreenModelWithSaveBase(string title) : base(title)
        {
        }

        public new bool ValidateAndSave()
        {
            return base.ValidateAndSave();
        }
    }
}
