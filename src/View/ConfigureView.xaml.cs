using BusLink2.Buslink2Configuration.Domain;
using BusLink2.Logic;
using System.ComponentModel;
using System.Windows.Controls;

namespace BusLink2.View {
    /// <summary>
    /// Interaktionslogik für ConfigureView.xaml
    /// </summary>
    public partial class ConfigureView : UserControl, ITabControl, IPdfReportable, INotifyPropertyChanged {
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
