/*
 * Screen model that hands a value of type T back to its caller instead of saving. Subclasses call
 * SetResult and override ValidateInternal, and the save flag is ignored. GetResult returns
 * default(T) until a result is set.
 */
using TalteVan.Framework.UI.InputFields;

namespace TalteVan.Framework.UI.Mvvm
{
    public abstract class ScreenModelWithResultBase<T> : ScreenModelBase
    {
        private T _result;
        
        protected ScreenModelWithResultBase() : this(null)
        {
        }

        protected ScreenModelWithResultBase(string title) : base(title)
        {
        }

        protected void SetResult(T result)
        {
            this._result = result;
        }

        public T GetResult()
        {
            return this._result;
        }

        /// <summary>
        /// Sealed, so subclasses can validate only through ValidateInternal.
        /// </summary>
        protected sealed override ValidationResult ValidateAndSaveInternal(bool save)
        {
            return this.ValidateInternal();
        }

        protected virtual ValidationResult ValidateInternal()
        {
            return ValidationResult.DefaultSuccessContextValidation;
        }
    }
}
