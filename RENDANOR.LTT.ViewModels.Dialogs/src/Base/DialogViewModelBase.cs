namespace RENDANOR.LTT.ViewModels.Base
{
    public class DialogViewModelBase : PropertyChangedBase
    {
        private string _displayName;

        public string DisplayName
        {
            get => _displayName;
            set => SetProperty(ref _displayName, value);
        }

        /// <summary>
        /// Called when the dialog is applied; true lets it close.
        /// </summary>
        public virtual bool OnApply()
        {
            return true;
        }
    }
}
