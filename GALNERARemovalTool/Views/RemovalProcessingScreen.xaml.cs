/*
 * Shows the screen log as coloured text in a rich text box. When the box loads, a handler
 * subscribes to the screen log writer and adds each entry's message and a line break to a single
 * paragraph of a flow document. Dispose removes that subscription. The colour of each line comes
 * from the entry's level and format.
 */
using LoggerManager;
using LoggerManager.Commons;
using LoggerManager.Models;
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace GALNERARemovalTool.Views
{
    /// <summary>
    /// Interaction logic for RemovalProcessingScreen.xaml
    /// </summary>
    public partial class RemovalProcessingScreen : System.Windows.Controls.UserControl, IDisposable
    {
        public RemovalProcessingScreen()
        {
            _logParagraph = new Paragraph();
            LogDocument = new FlowDocument(_logParagraph);
            this.InitializeComponent();

        }

        public void Dispose()
        {
            LogWriter.Instance.ScreenLogWriter.EntryLogged -= _entryLoggedHandler;
        }

        private Paragraph _logParagraph;
        private Action<LogEntry> _entryLoggedHandler;
        public FlowDocument LogDocument { get; private set; }

        private void AddLogEntryToDocument(LogEntry entry)
        {
            var lineBreak = new LineBreak();

            // A null entry adds only a blank line and does not scroll the box.
            if(entry == null)
            {
                _logParagraph.Inlines.Add(lineBreak);
            }
            else
            {
                var run = new Run(entry.Message)
                {
                    Foreground = GetLevelColor(entry),
                };
                _logParagraph.Inlines.Add(run);
                _logParagraph.Inlines.Add(lineBreak);

                LogRichTextBox.ScrollToEnd();
            }
        }

        private Brush GetLevelColor(LogEntry entry)
        {
            // Info titles use Layer9 and other info lines use Layer7; warnings use Accent3, and
            // every other level is white.
            switch(entry.Level)
            {
                case LogLevel.Info:
                    return entry.Format == LogFormat.Title ? (Brush)Application.Current.Resources["Layer9"] : (Brush)Application.Current.Resources["Layer7"];
                case LogLevel.Warning:
                    return (Brush)Application.Current.Resources["Accent3"];

                default:
                    return Brushes.White;
            }
        }

        private void RichTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing the previous handler first keeps a repeated Loaded event from adding a
            // second subscription, which would write every line twice.
            LogWriter.Instance.ScreenLogWriter.EntryLogged -= _entryLoggedHandler;
            // The flow document may only be changed on the UI thread, so Invoke runs each append
            // through the application dispatcher.
            _entryLoggedHandler =
                (entry) => Application.Current.Dispatcher.Invoke(() => AddLogEntryToDocument(entry));
            LogWriter.Instance.ScreenLogWriter.EntryLogged += _entryLoggedHandler;

            LogRichTextBox.Document = LogDocument;
        }
    }
}
