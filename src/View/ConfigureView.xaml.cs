using BusLink2.Buslink2Configuration.Domain;
using BusLink2.Logic;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace BusLink2.View {
    /// <summary>
    /// Interaktionslogik für ConfigureView.xaml
    /// </summary>
    public partial class ConfigureView : UserControl, ITabControl, IPdfReportable, INotifyPropertyChanged {
        private const string XML_FILTER = "eXtensible Markup Language (*.xml)|*.xml";
        private Summary summary;

        public ConfigurationService ConfigurationService {
            get;
            private set;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ConfigureView() {
            InitializeComponent();
            DataContext = this;
        }

        public void Initialize(MenuManager menuManager, Actuator actuator) {
            // The same Summary instance is handed to the service and later read for the PDF
            // report.
            summary = new Summary();
            ConfigurationService = new ConfigurationService(actuator, summary);
            // The auto-property raises no change notification itself, so bindings through
            // DataContext would keep showing the value from before Initialize without this.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ConfigurationService)));
        }

        public void Disconnect() {
            // This may run before Initialize, while the service is still null.
            this.ConfigurationService?.Disconnect();
        }

        /// <summary>
        /// Reads a configuration file into the unapplied values; the user then applies it. A file
        /// of another hardware id, or one that cannot be read, is reported and changes nothing.
        /// </summary>
        private void button_import_Click(object sender, RoutedEventArgs e) {
            // The button sits in the Import/Export tab item's template, so its DataContext is the
            // ImportExport item.
            ImportExport importExport = (ImportExport)((FrameworkElement)sender).DataContext;
            DialogInfo info = DialogManager.ShowOpenFileDialog("*.xml", XML_FILTER, PathType.CONFIGURATION);
            if (!info.Ok) { return; }

            try {
                importExport.Import(info.FileName);
            } catch (Exception ex) {
                DialogManager.ShowFailedDialog(UILanguage.getTranslation("ERROR"), ex.Message, false);
            }
        }

        /// <summary>
        /// Writes the applied values and the comments to a configuration file.
        /// </summary>
        private void button_export_Click(object sender, RoutedEventArgs e) {
            ImportExport importExport = (ImportExport)((FrameworkElement)sender).DataContext;
            DialogInfo info = DialogManager.ShowSaveFileDialog("configuration", "*.xml", XML_FILTER, PathType.CONFIGURATION);
            if (!info.Ok) { return; }

            try {
                importExport.Export(info.FileName);
            } catch (Exception) {
                DialogManager.ShowExportFailedDialog();
            }
        }

        public TabItem GetSelectedMenuItem() {
            return null;
        }

        public PdfReportData GetPdfReportData() {
            // Initialize must have run first, because summary is null until then.
            var summary_data = summary.ExportToPdf();

            return new PdfReportData() {
                Headline = UILanguage.getTranslation("CONFIGURATION_TITLE"),
                Data = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.IList<PdfParameter>> {
                    { " ", summary_data }
                }
            };
        }
    }
}
