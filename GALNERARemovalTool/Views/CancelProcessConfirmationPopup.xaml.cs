/*
 * Implements a WPF confirmation popup whose title, message and button captions come from
 * SetContent, and which reports the user's choice through OnResult. Show makes it visible and sets
 * its height to the measured content. Accept raises true and cancel raises false, and the handler
 * added in the constructor collapses the popup after either one. The close button collapses it
 * without raising OnResult.
 */
using GALNERARemovalToolLib.Models;
using GALNERARemovalToolLib.Views;
using System;
using System.Windows;
using System.Windows.Controls;

namespace GALNERARemovalTool.Views
{
    public partial class CancelProcessConfirmationPopup : UserControl, IView
    {
        public CancelProcessConfirmationPopup()
        {
            this.InitializeComponent();
            this.OnResult += (result) => this.Visibility = Visibility.Collapsed;
        }

        public event Action<bool> OnResult;

        public void SetContent(PopupContent content)
        {
            TitleText.Text = content.Title;
            MessageText.Text = content.Message;

            ConfirmButton.Content = content.ConfirmButtonText;
            CancelButton.Content = content.CancelButtonText;


        }

        #region IView

        void IView.Show()
        {
            this.Visibility = Visibility.Visible;
            // Measuring with unbounded space gives the content's natural height, which is then
            // fixed as the control's Height.
            this.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            this.Height = this.DesiredSize.Height;
        }

        #endregion

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
        }

        private void AcceptButton_Click(object sender, RoutedEventArgs e)
        {
            OnResult?.Invoke(true);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            OnResult?.Invoke(false);
        }
    }
}
