/*
 * Holds the path of the document shown on the full-screen page, which it takes from the "filepath"
 * navigation parameter. When the page goes inactive, the path is moved into a temporary field and
 * the bound path is cleared. When the page becomes active again, the constructor's IsActiveChanged
 * handler moves the saved path back. Switching away and back therefore reloads the same document.
 */
using System;
using Renravan.FastSupport.Apps.Common.Dependencies;
using Prism;
using Prism.Navigation;

namespace Renravan.FastSupport.Apps.Common.ViewModels
{
    public class DocumentFullscreenPageViewModel : PageViewModelBase, IActiveAware
    {
        #region Fields
        private readonly IFileHelper _fileHelper;
        private string DocumentFilePathTemp;
        private string _PdfFilePath = "";
        private bool _isActive;
        #endregion

        #region Ctor
        public DocumentFullscreenPageViewModel(IFileHelper fileHelper) : base()
        {
            _fileHelper = fileHelper;
            // Subscribing here means the handler is in place before Prism first sets IsActive.
            // Without it, the document would stay blank after the page goes inactive and then
            // active again.
            IsActiveChanged += OnIsActiveChanged;
        }
        #endregion


        #region IActiveAware Members

        /// <summary>
        /// Notifies that the value for <see cref="IActiveAware.IsActive" /> property has changed.
        /// </summary>
        public event EventHandler IsActiveChanged;
        private void OnIsActiveChanged(object sender, EventArgs e)
        {
            // If the page is activated before it was ever deactivated, DocumentFilePathTemp is
            // still null and the PdfFilePath setter ignores it. The path set by navigation is then
            // kept.
            PdfFilePath = DocumentFilePathTemp;
        }

        /// <summary>
        /// Gets or sets whether the object is active.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if the object is active; otherwise <see langword="false" />.
        /// </value>
        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                _isActive = value;
                if (value == true)
                {
                    IsActiveChanged?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    // The path is saved before it is cleared. The other order would save "" and
                    // lose the document.
                    DocumentFilePathTemp = PdfFilePath;
                    PdfFilePath = "";
                }
            }
        }
        #endregion


        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            try
            {
                PdfFilePath = parameters["filepath"].ToString();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string PdfFilePath
        {
            get => _PdfFilePath;
            private set
            {
                // A null value is ignored, so the current path stays. An empty string is accepted
                // and clears the view.
                if (value != null)
                {
                    _PdfFilePath = value;
                    OnPropertyChanged();
                }
            }
        }

    }

}
