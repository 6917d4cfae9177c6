namespace GALNERARemovalToolLib.Models
{
    /// <summary>
    /// Texts of a confirmation popup.
    /// </summary>
    public class PopupContent
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string ConfirmButtonText { get; set; }
        public string CancelButtonText { get; set; }
    }
}
