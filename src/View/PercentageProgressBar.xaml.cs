using System.Windows;
using System.Windows.Controls;

namespace BusLink2.View
{
    /// <summary>
    /// Interaction logic for PercentageProgressBar.xaml
    /// </summary>
    public partial class PercentageProgressBar : UserControl
    {
        public PercentageProgressBar()
        {
            InitializeComponent();
        }

        public int Maximum
        {
            get => (int)progressBar_loadProgress.Maximum;
            set => progressBar_loadProgress.Maximum = value;
        }

        /// <summary>
        /// Each call advances the bar by one step. The text divides by Maximum, 36 unless set, so
        /// the percentage matches the bar. For example, 18 of 36 steps show 50 %.
        /// </summary>
        public void OnProgress()
        {
            progressBar_loadProgress.Value += 1;
            textBlock_loadProgress.Text = $"{(progressBar_loadProgress.Value * 100) / progressBar_loadProgress.Maximum:0} %";
        }

        public void Reset()
        {
            progressBar_loadProgress.Value = 0;
            textBlock_loadProgress.Text = $"{progressBar_loadProgress.Value:0} %";
        }
    }
}
