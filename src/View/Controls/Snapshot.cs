using Microsoft.Win32;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Wpf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace BusLink2.View.Controls
{
    /// <summary>
    /// Interaction logic for Snapshot.xaml
    /// </summary>
    public partial class Snapshot : UserControl
    {
        /// <summary>
        /// Event for when the snapshot closes.
        /// </summary>
        public event Action<int> Closed;

        // The snapshot index
        private int index;
        // The default file name when saving
        private string defaultFileName;

        // The title of the snapshot
        public string Title
        {
            get { return chart.Title; }
            set { chart.Title = value; }
        }

        // The series in the snapshot
        private List<OxyPlot.Series.LineSeries> m_seriesList = new List<OxyPlot.Series.LineSeries>();

        // The constructor method
        public Snapshot(List<Axis> axes, int index, string defaultFileName)
        {
            // This must run first, because it creates chart, which every following line uses.
            InitializeComponent();

            // The title comes already translated
            this.chart.DoNotTranslate = true;

            // Set the index and default file name
            this.index = index;
            this.defaultFileName = defaultFileName;

            // Create a new series for each axis
            foreach (Axis axis in axes)
            {
                // One series per axis, in the order of axes and titled from the axis. The series
                // stay empty until setData.
                OxyPlot.Series.LineSeries lineSeries = new OxyPlot.Series.LineSeries()
                {
                    Title = axis.Title,
                };

                // Add the series to the list
                this.m_seriesList.Add(lineSeries);

                // Add the series to the chart
                this.chart.addSeries(lineSeries);
            }

            // Update the Y axes to show the specified units for each series
            this.chart.updateYAxes(true);
        }

        // Method to update the data in the snapshot.
        public void setData(List<DataPoint>[] data)
        {
            this.chart.setData(data);
        }

        // The event handler for clicking the close button
        private void button_close_Click(object sender, RoutedEventArgs e)
        {
            // Remove the snapshot from the 'SnapshotManager'
            SnapshotManager.removeSnapshot(this);

            // Invoke the closed event
            Closed?.Invoke(index);
        }

        // The event handler for when the show points checkbox is checked or unchecked
        private void checkBox_showPoints_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // IsChecked.Value throws when IsChecked is null, so this checkbox must stay two-state.
            if (this.checkBox_showPoints.IsChecked.Value)
            {
                // MarkerType value 0 is None, so the offset gives every series a visible marker.
                // From the eighth series on the shapes repeat, so series 7 shares series 0's
                // shape.
                for (int i = 0; i < this.m_seriesList.Count; i++)
                    this.m_seriesList[i].MarkerType = (MarkerType)((i % 7) + 1);                // '% 7 + 1' loops 1 to 7
            }
            else
            {
                for (int i = 0; i < this.m_seriesList.Count; i++)
                    this.m_seriesList[i].MarkerType = MarkerType.None;
            }
            // Marker changes show only after the chart is updated, so update runs once after the
            // loop.
            this.chart.update();
        }

        // The event handler for saving the chart as a file
        private void button_save_Click(object sender, RoutedEventArgs e)
        {
            // Show the file dialog
            DialogInfo result = DialogManager.ShowSaveFileDialog(defaultFileName, "*.png",
                "Character separated values, grouped (*.csv)|*.csv" +
                "|Character separated values (*.csv)|*.csv" +
                "|Portable Network Graphics (*.png)|*.png" +
                "|Scalable Vector Graphics (*.svg)|*.svg", PathType.SNAPSHOT);

            // Check that the user pressed 'Save' in the dialog
            if (!result.Ok) { return; }

            // The format follows the file name's ending, not the chosen filter. EndsWith is
            // case-sensitive here, and a name matching none of the three endings leaves the
            // created file empty. Any failure, File.Create included, ends in the message box
            // below.
            try
            {
                // Get the path+file+extension
                string fullName = result.FileName;

                // Create the file; it is closed even when saving throws
                using FileStream fs = File.Create(fullName);

                // Save the file depending on the extension
                if (fullName.EndsWith(".png"))
                    savePng(fs);
                else if (fullName.EndsWith(".svg"))
                    saveSvg(fs);
                else if (fullName.EndsWith(".csv"))
                    saveCsv(fs, result.FilterIndex);

                // Close the file
                fs.Close();

                // Show a success dialog
                DialogManager.ShowSuccessDialog();
            }
            catch (Exception exception)
            {
                // Show an error
                MessageBox.Show(exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Renders like savePng, with the same resolution, but into memory, and returns the whole
        /// buffer. Keep the two resolutions equal so both images match.
        /// </summary>
        public byte[] getImage()
        {
            // Create a memory stream
            MemoryStream stream = new MemoryStream();

            // Create an exporter
            OxyPlot.Wpf.PngExporter exporter = new OxyPlot.Wpf.PngExporter();
            exporter.Resolution = 100;

            // Export the chart as a PNG
            exporter.Export(this.chart.getPlotModel(), stream);

            // Return the bytes of the PNG
            return stream.ToArray();
        }

        // The event handler for when the user checks the checkbox that should show legends in the chart
        private void checkBox_showLegends_Checked(object sender, RoutedEventArgs e)
        {
           
            // The handler can run before chart is assigned, for example when the XAML sets
            // IsChecked and Checked fires during InitializeComponent.
            if (chart == null) { return; }
            chart.LegendVisible = true;
            chart.update();
            
        }

        // The event handler for when the user unchecks the checkbox that should show legends in the chart
        private void checkBox_showLegends_Unchecked(object sender, RoutedEventArgs e)
        {
            // Same guard as in the Checked handler.
            if (chart == null) { return; }
            chart.LegendVisible = false;
            chart.update();
        }

        /// <summary>
        /// Saves the plot as PNG to the given stream.
        /// </summary>
        public void savePng(FileStream fs)
        {
            // Create an exporter
            OxyPlot.Wpf.PngExporter exporter = new OxyPlot.Wpf.PngExporter();
            exporter.Resolution = 100;

            // Export the chart as a PNG
            exporter.Export(this.chart.getPlotModel(), fs);
        }

        /// <summary>
        /// Saves the plot as SVG to the given stream.
        /// </summary>
        public void saveSvg(FileStream fs)
        {
            // Create an exporter
            OxyPlot.Wpf.SvgExporter exporter = new OxyPlot.Wpf.SvgExporter();

            // Export the chart as an SVG
            exporter.Export(this.chart.getPlotModel(), fs);
        }

        /// <summary>
        /// Saves the plot as a character separated values file, grouped or ungrouped to the given stream.
        /// </summary>
        public void saveCsv(FileStream fs, int filterIndex)
        {
            // 1 selects the grouped CSV and any other value the ungrouped one. Both CSV filters
            // share the .csv extension, so this index is all that tells them apart.
            string textToWrite;

            // Generate the csv string.
            if (filterIndex == 1)
                textToWrite = generateGroupedCsv();
            else
                textToWrite = generateUngroupedCsv();

            // Save the string to the file, after the byte order mark that marks it as UTF-16
            fs.Write(Encoding.Unicode.GetPreamble());
            // GetByteCount equals the length of the array GetBytes returns, so the whole encoded
            // text follows the preamble.
            fs.Write(Encoding.Unicode.GetBytes(textToWrite), 0, Encoding.Unicode.GetByteCount(textToWrite));
        }

        /// <summary>
        /// Generator method for the grouped character separated values file.
        /// </summary>
        private string generateGroupedCsv()
        {
            // Create the default setup for the character separated values file
            string csv = "sep=;\n";

            // Copy all the series to a list
            List<KeyValuePair<string, List<KeyValuePair<double, double>>>> rawData = new List<KeyValuePair<string, List<KeyValuePair<double, double>>>>();
            List<KeyValuePair<double, double>> serieData = new List<KeyValuePair<double, double>>();

            // Get all data
            foreach (OxyPlot.Series.LineSeries lineSeries in this.chart.getPlotModel().Series)
            {
                // A fresh list per series keeps each rawData entry from sharing points with the
                // next one. The typed foreach casts every series, so a series in the plot model
                // that is not a LineSeries throws.
                serieData = new List<KeyValuePair<double, double>>();
                // Untitled or empty series get no column. X is rounded to three decimals, the same
                // precision the rows are printed with.
                if (lineSeries.Title != null && lineSeries.Points.Count != 0)
                {
                    foreach (DataPoint t in lineSeries.Points)
                        serieData.Add(new KeyValuePair<double, double>(Math.Round(t.X, 3), t.Y));
                    rawData.Add(new KeyValuePair<string, List<KeyValuePair<double, double>>>(lineSeries.Title, serieData));
                }
            }

            /* Puts all series in the right order */

            // All series sorted, with columns separated with value 0. Column position is x value of first point in series.
            List<double[]> sortedRawData = new List<double[]>();

            // Create title header
            csv += "Time (seconds);";

            // Define variables to store the point count of the series with the most points, and also saves the id of this series.
            int highestPointCount = 0;
            int maxPointCountId = 0;

            // Add all titles to the header and get the highest point count
            for (int i = 0; i < rawData.Count; i++)
            {
                // Add the title
                csv += rawData[i].Key + ";";

                // Check the point count of the data point list
                if (rawData[i].Value.Count > highestPointCount)
                {
                    // The strict comparison keeps the earliest series when two have the same point
                    // count.
                    highestPointCount = rawData[i].Value.Count;
                    maxPointCountId = i;
                }
            }

            // Without a titled series holding points there are no rows to write
            if (rawData.Count == 0) return csv + "\n";

            /* Start by copying the first column into the sortedRawData list */
            for (int i = 0; i < rawData[maxPointCountId].Value.Count; i++)
            {
                // Create a double array with one position for the id column and one position for the value column
                double[] d = new double[rawData.Count + 1];
                // Row times come from the series with the most points. Column i + 1 holds series
                // i, and a cell that no series fills stays 0.
                d[0] = rawData[maxPointCountId].Value[i].Key;
                d[maxPointCountId + 1] = rawData[maxPointCountId].Value[i].Value;
                // Add this column
                sortedRawData.Add(d);
                /* Now all series have their right column head placement in the sortedRawData list */
            }


            /* Copy the rest of the series into the right col head */

            // Run through all titles again
            for (int i = 0; i < rawData.Count; i++)
            {
                // Init a counter outside of the rawData loop
                int k = 0;
                // Loop the raw data data points
                for (int j = 0; j < sortedRawData.Count; j++)
                {
                    // Check if counter has reached its end for the current series
                    if (rawData[i].Value.Count == k)
                    {
                        // Decrease counter
                        k--;
                        // Only do an offset add the first value in the list for this serie
                        sortedRawData[j][i + 1] = rawData[i].Value[k].Value;
                    }
                    // Always place the first value
                    else if (j == 0)
                    {
                        // Add the value
                        sortedRawData[j][i + 1] = rawData[i].Value[k].Value;
                    }
                    // Check if is not equal number
                    else if (maxPointCountId != i)
                    {
                        // Check if the time is not past the current value of the series
                        if (sortedRawData[j][0] <= rawData[i].Value[k].Key)
                        {
                            // Add this value
                            sortedRawData[j][i + 1] = rawData[i].Value[k].Value;
                        }
                        // else is not equal value
                        else
                        {
                            // Stop when current num in raw data is bigger than current num in sorted raw data
                            if (sortedRawData[j][0] > rawData[i].Value[k].Key)
                            {
                                // Decrease sort counter, but stop loop
                                j--;
                                // Together with j-- this retries the same row against the series'
                                // next point. A row therefore takes the value of the first point
                                // whose time is at or after the row's time. Row 0 always takes the
                                // first point, and once the points run out the last value repeats.
                                // Example: rows at 0, 1, 2, 3 with points (0.5, a) and (2, b) give
                                // a, b, b, b. This holds only if the row times and each series'
                                // times are ascending.
                                k++;
                            }
                        }
                    }
                }
            }

            // End the title line in the csv text
            csv += "\n";

            // Print all values in their right position
            foreach (double[] col in sortedRawData)
            {
                // Print all rows in this col
                foreach (double header in col)
                    csv += header.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture) + ";";
                // Add new line/col
                csv += "\n";
            }

            // Every cell, time included, is written with three decimals in invariant culture, so
            // the decimal mark is always '.' and cannot clash with ';'. Each row ends with a
            // separator, like the header.
            return csv;
        }

        /// <summary>
        /// Generator method for the ungrouped character separated values file.
        /// </summary>
        private string generateUngroupedCsv()
        {
            // Create the default setup for the character separated values file
            string csv = "sep=;\n";

            // Loop all series
            foreach (OxyPlot.Series.LineSeries lineSeries in this.chart.getPlotModel().Series)
            {
                // Check if the serie has a title, and thereby is active.
                if (lineSeries.Title != null)
                {
                    // Add the title of the lineseries on a new line in the csv text
                    csv += lineSeries.Title + "\n";

                    // Add XAxis and YAxis title on a new line with a separator.
                    csv += lineSeries.XAxis.Title + ";" + lineSeries.YAxis.Title + "\n";

                    // Loop the points contained in the series and add their values in a new line with separator in the csv text
                    foreach (DataPoint p in lineSeries.Points)
                        csv += string.Format("{0};{1}\n", p.X.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture),
                            p.Y.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture));

                }

            }

            // Each titled series becomes its own block: a title line, an axis-title line, then one
            // X;Y row per point. X always shows three decimals, while "0.###" drops trailing zeros
            // from Y. Unlike the grouped file, a titled series with no points still writes its two
            // header lines.
            return csv;
        }
    }
}
