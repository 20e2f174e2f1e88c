using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using BusLink2.Logic;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;

// ReSharper disable once CheckNamespace
namespace BusLink2.View.Controls
{
    /// <summary>
    /// Interaction logic for Chart.xaml
    /// </summary>
    public partial class Chart : UserControl
    {
        private string m_title;
        public ViewModel m_viewModel = new ViewModel();
        private List<Axis> m_yAxes = new List<Axis>();

        private List<OxyColor> colors = new List<OxyColor>();
        public bool ContainsData { get; set; }
        /// <summary>
        /// If set, the title is shown as given, without translation
        /// </summary>
        public bool DoNotTranslate { get; set; }

        public Chart()
        {
            DoNotTranslate = false;
            LockXAxis = false;
            DataContext = m_viewModel;
            XAxis = new Axis { Title = "Time (seconds)" };

            // colors keeps the length and order of DefaultColors, so axis i and series i both take
            // colors[i % colors.Count] and match.
            for (int i = 0; i < getPlotModel().DefaultColors.Count; i++)
            {
                // Replace orange by a dark yellow
                if (i != 1)
                {
                    colors.Add(getPlotModel().DefaultColors[i]);
                }
                else
                {
                    colors.Add(OxyColor.FromRgb(192, 160, 0));
                }
            }
            
            InitializeComponent();
        }

        public string Title
        {
            get { return m_title; }
            set
            {
                m_title = value;

                // some charts don't use translations!
                if (DoNotTranslate == true)
                {
                    m_viewModel.setTitle(m_title);
                    return;
                }

                // DoNotTranslate is read only here, so set it before Title. Changing it afterwards
                // does not re-apply the title.
                m_viewModel.setTitle(BusLink2.Logic.UILanguage.getTranslation(m_title));
            }
        }

        /// <summary>
        /// Set this to the x value associated with the plot's focus
        /// </summary>
        public double CurrentX { get { return m_viewModel.CurrentX; } set { m_viewModel.CurrentX = value; } }

        /// <summary>
        /// If set to true, the chart will lock onto the specified CurrentX property, and display some amount of
        /// data before and after it
        /// </summary>
        public bool LockXAxis { get { return m_viewModel.LockXAxis; } set { m_viewModel.LockXAxis = value; } }

        /// <summary>
        /// The property for the horizontal axis of the chart
        /// </summary>
        public Axis XAxis
        {
            get { return m_viewModel.XAxis; }
            set
            {
                // The axis passed in is changed in place. IntervalLength is the target spacing
                // between major ticks in screen units, not data units.
                value.Position = OxyPlot.Axes.AxisPosition.Bottom;
                value.MajorGridlineStyle = LineStyle.Solid;
                value.MinorGridlineStyle = LineStyle.Dot;
                value.IntervalLength = 100;

                m_viewModel.XAxis = value;
            }
        }

        /// <summary>
        /// Collection of Axis objects to display on the chart
        /// </summary>
        public List<Axis> YAxes { get { return m_yAxes; } }

        /// <summary>
        /// If set, displays the legend on the chart
        /// </summary>
        public bool LegendVisible
        {
            get { return m_viewModel.Model.IsLegendVisible; }
            set { m_viewModel.Model.IsLegendVisible = value; }
        }

        /// <summary>
        /// Call this to re-draw the y axes once all have been added
        /// </summary>
        public void updateYAxes(bool isSnapshot = false)
        {
            // Draw two on the left, and two on the right, so the chart is not one single tower of of y axes all on
            // just one side.
            int leftCount = (int)(m_yAxes.Count / 2.0 + 0.5);
            // leftCount is n/2 rounded up and rightCount is n/2 rounded down. With 3 axes that
            // gives 2 left and 1 right.
            int rightCount = (int)(m_yAxes.Count / 2.0);
            // A single right axis keeps factor 1 and spans the full height. Otherwise the right
            // side is split like the left, so right axis k shares its band with left axis k. With
            // 4 axes both sides get [0.5, 0.975] and [0, 0.475].
            if (rightCount != 1)
                rightCount = leftCount;
            // With no axes the factor is infinite, but the loop below does not run.
            double leftFactor = 1.0 / leftCount;
            double rightFactor = 1.0 / rightCount;
            // Let OxyPlot position the y axes
            for (int i = 0; i < m_yAxes.Count; i++)
            {
                Axis axis = m_yAxes[i];
                // Child axes, mounted to the left
                if (i % 2 == 0)
                {
                    axis.Position = AxisPosition.Left;
                    // Flip the axes' orientations (start position is the *top* of the axis
                    axis.StartPosition = 1 - ((i/2) * leftFactor + leftFactor);
                    // The 0.025 keeps a small gap above each band.
                    axis.EndPosition = 1 - (i / 2 * leftFactor) - 0.025;
                }
                // Child axes, mounted to the right
                else
                {
                    axis.Position = AxisPosition.Right;
                    // Flip the axes' orientations (start position is the *top* of the axis
                    int index = i / 2;
                    axis.StartPosition = 1 - ((index) * rightFactor + rightFactor);
                    axis.EndPosition = 1 - (index * rightFactor) - 0.025;
                }

                var dataColor = colors[i % colors.Count];
                axis.AxislineStyle = LineStyle.Solid;
                axis.AxislineThickness = 3;
                axis.AxislineColor = dataColor;
                // The key is re-assigned from the list position. It must equal the YAxisKey given
                // to the series in addSeries, which uses the series count, so YAxes and Series
                // must stay in the same order.
                axis.Key = i.ToString();
                // A second run (e.g. FinishXaml) finds the axis already in the model.
                if (!this.getPlotModel().Axes.Contains(axis))
                    this.getPlotModel().Axes.Add(m_yAxes[i]);
            }
            // Re-Draw the axes
            update();
        }

        /// <summary>
        /// Call this to reset the zoomed-in position of the horizontal axis to its default position
        /// </summary>
        public void resetZoom()
        {
            // Set the flag before resetting, because ResetAllAxes raises AxisChanged on the x
            // axis. The handler then restores the locked window width to 20.
            m_viewModel.resetZoom = true;
            plotView.ResetAllAxes();
        }

        /// <summary>
        /// Auxiliary method to clear everything in the chart
        /// </summary>
        public void ClearMeasurements()
        {
            // Only the points are dropped. Series, axes and keys stay, so later addPoint calls
            // continue on the same lines.
            lock (m_viewModel.Model.SyncRoot)
            {
                foreach (var series in m_viewModel.Model.Series)
                {
                    if (series is LineSeries line)
                        line.Points.Clear();
                }
            }

            m_viewModel.Model.InvalidatePlot(true);
        }
        /// <summary>
        /// Sets the UI Language. This will force a refresh of the content.
        /// </summary>
        /// <value>
        /// <c>true</c> if [finish xaml]; otherwise, <c>false</c>.
        /// </value>
        public bool FinishXaml
        {
            // set if the user changes the UI language
            set
            {
                // The assigned value is ignored. Any assignment redraws the y axes.
                updateYAxes();
            }
            get // Have to have this get defined, but it doesn't have to actually return anything.
            {
                return false;
            }
        }

        /// <summary>
        /// Call to redraw the chart
        /// </summary>
        public void update()
        {
            m_viewModel.update();
        }
        
        /// <summary>
        /// Adds one point to the chart's existing collection
        /// </summary>
        public DataPoint addPoint(DataPoint pt, LineSeries series)
        {
            ContainsData = true;
            m_viewModel.addPoint(pt, series);
            return pt;
        }

        /// <summary>
        /// Adds one point to the chart's collection and creates a new axis and line series for it
        /// </summary>
        public LineSeries addSeries(LineSeries series, double? minimum = null, double? maximum = null)
        {
            // Create and add it to the axes
            int next = m_viewModel.getSeriesCount();
            var key = next.ToString();
            var axis = new Axis();
            axis.Title = series.Title;
            if (minimum.HasValue) axis.Minimum = minimum.Value;
            if (maximum.HasValue) axis.Maximum = maximum.Value;

            // CurrentX is only ever raised here, never lowered.
            if (maximum.HasValue && CurrentX < maximum)
            {
                CurrentX = maximum.Value;
            }

            axis.Key = key;
            // The axis only goes into YAxes. It reaches the plot model when updateYAxes runs.
            YAxes.Add(axis);

            var dataColor = colors[next % colors.Count];
            series.Color = dataColor;
            series.MarkerFill = dataColor;
            series.MarkerStroke = OxyColor.FromRgb(0, 0, 0);
            series.YAxisKey = key;

            m_viewModel.addSeries(series);
            return series;
        }

        /// <summary>
        /// Get all of the data points within the visible range of the horizontal axis, as a 2-d array of series to
        /// points within each series
        /// For serialization
        /// </summary>
        /// <returns></returns>
        public List<DataPoint>[] getVisibleData()
        {
            return m_viewModel.getVisibleData();
        }

        public List<DataPoint>[] getAllData()
        {
            return m_viewModel.getAllData();
        }

        /// <summary>
        /// Takes a 2-d array of series to points within each series and inserts them into the chart's collection
        /// Useful for deserialization
        /// </summary>
        public void setData(List<DataPoint>[] data)
        {
            m_viewModel.setData(data);
        }

        /// <summary>
        /// Resets the chart
        /// </summary>
        public void reset()
        {
            // The x axis is kept. Only the y axes and the series are removed.
            m_yAxes.Clear();
            m_viewModel.reset();
            ContainsData = false;
        }

        /// <summary>
        /// Gets the <see cref="PlotModel"/> related to this chart, for manual manipulation
        /// Useful for setting formatting options
        /// </summary>
        public PlotModel getPlotModel()
        {
            return m_viewModel.Model;
        }

    }

    public class Axis : LinearAxis
    {
        // This override allows us to set the Tag to a string dynamically,
        // meaning we don't have to create a new axis every time we change the UI language.
        public new object Tag
        {
            get
            {
                return base.Tag;
            }

            set
            {
                base.Tag = value;

                // The translated tag becomes the title only while Title is still null. The value
                // must be a string, or the cast throws.
                if (base.Title != null)
                {
                    base.Title = Title;
                }
                else
                {
                    base.Title = LanguageManager.getText((string)value);
                }
            }
        }

        // Do this just to force a redraw
        public new bool IsPanEnabled
        {
            get { return base.IsPanEnabled; }
            set { base.IsPanEnabled = value; }
        }
    }
    public class ViewModel
    {
        private Axis m_xAxis;
        private bool m_ignore;
        // We don't want to infinitely fill up memory with new points
        private const int MAX_SAMPLES = 500000;
        public bool resetZoom = false;

        public PlotModel Model { get; set; }

        public int getSeriesCount()
        {
            return Model.Series.Count;
        }

        public double CurrentX { get; set; }

        public bool LockXAxis { get; set; }

        public Axis XAxis
        {
            get { return m_xAxis; }
            set
            {
                // The x axis always sits at index 0 of Model.Axes, and reset() relies on that.
                if (m_xAxis != null) Model.Axes.RemoveAt(0);
                m_xAxis = value;
                Model.Axes.Insert(0, m_xAxis);
                m_xAxis.AxisChanged += xAxis_AxisChanged;
            }
        }
        /// <summary>
        /// Width of the visible x range while LockXAxis is set. It is updated by user zoom and
        /// restored to 20 by resetZoom.
        /// </summary>
        private double m_zoom = 20;

        public ViewModel()
        {
            Model = new PlotModel();
            // OxyPlot draws legends only from Model.Legends; IsLegendVisible shows or hides it.
            Model.Legends.Add(new OxyPlot.Legends.Legend());
        }

        public void reset()
        {
            lock (Model.SyncRoot)
            {
                Model.Series.Clear();

                // Axes, the first one is the x-Axis
                // so delete the first one until there's only one axis left
                for (; Model.Axes.Count > 1; )
                    Model.Axes.RemoveAt(1);
            }
        }
        /// <summary>
        /// Updates the plot's title
        /// </summary>
        /// <param name="title"></param>
        public void setTitle(string title)
        {
            lock (Model.SyncRoot)
            {
                Model.Title = title;
            }
        }

        /// <summary>
        /// Adds data to the Viewmodel
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="series"></param>
        public void addPoint(DataPoint pt, LineSeries series)
        {
            lock (Model.SyncRoot)
            {
                // Keep the number of samples limited
                if (series.Points.Count > MAX_SAMPLES)
                    series.Points.RemoveAt(0);

                series.Points.Add(pt);
            }
        }

        /// <summary>
        /// Adds a new series, defined by it's Y-Axis, to the Viewmodel
        /// </summary>
        public void addSeries(LineSeries series)
        {
            lock (Model.SyncRoot)
            {
                Model.Series.Add(series);
            }
        }

        /// <summary>
        /// Updates the plot
        /// </summary>
        public void update()
        {
            lock (Model.SyncRoot)
            {
                if (LockXAxis)
                {
                    // Zoom and still have 10% of the graph to the right of the current position
                    double backProp = 0.1;
                    // With CurrentX 100 and m_zoom 20, the window is [80, 102].
                    m_xAxis.Maximum = CurrentX + m_zoom * backProp;
                    m_xAxis.Minimum = CurrentX - m_zoom;

                    // Near the start of the data, the window is pinned to [0, 22] instead of
                    // showing space before the first point.
                    if (m_xAxis.Minimum < m_xAxis.DataMinimum)
                    {
                        m_xAxis.Maximum = m_zoom + m_zoom * backProp;
                        m_xAxis.Minimum = 0;
                    }
                }

                Model.InvalidatePlot(true);
            }
        }
        
        /// <summary>
        /// Gets the data visible in the chart's area, along with the data's Y value
        /// </summary>
        /// <returns></returns>
        public List<DataPoint>[] getVisibleData()
        {
            lock (Model.SyncRoot)
            {
                // The actual range is the one last drawn, including the user's zoom or pan.
                double left = m_xAxis.ActualMinimum;
                double right = m_xAxis.ActualMaximum;

                var result = new List<DataPoint>[Model.Series.Count];
                for (int i = 0; i < Model.Series.Count; i++)
                {
                    result[i] = new List<DataPoint>();
                    var series = (LineSeries) Model.Series[i];
                    for (int j = 0; j < series.Points.Count; j++)
                    {
                        var pt = series.Points[j];
                        // Just an optimization, these are ordered by X value
                        if (pt.X < left) continue;
                        // The early break assumes X never decreases within a series. Points after
                        // a drop in X would be skipped.
                        if (pt.X > right) break;

                        result[i].Add(pt);
                    }
                }

                return result;
            }
        }

        public List<DataPoint>[] getAllData()
        {
            lock (Model.SyncRoot)
            {
                var max = m_xAxis.Maximum;

                var result = new List<DataPoint>[Model.Series.Count];
                for (int i = 0; i < Model.Series.Count; i++)
                {
                    result[i] = new List<DataPoint>();
                    var series = (LineSeries) Model.Series[i];
                    // The returned lists are the series' own Points lists, not copies. Later
                    // addPoint calls change them.
                    result[i] = series.Points;
                }

                return result;
            }
        }

        public void setData(List<DataPoint>[] data)
        {
            lock (Model.SyncRoot)
            {
                // Data is matched to series by index, one list per existing series.
                if (Model.Series.Count != data.Length)
                {
                    throw new InvalidOperationException("data does not match series");
                }

                for (int i = 0; i < data.Length; i++)
                {
                    var series = (LineSeries) Model.Series[i];
                    series.Points.Clear();
                    series.Points.AddRange(data[i]);
                }

                Model.InvalidatePlot(true);
            }
        }

        private void xAxis_AxisChanged(object sender, AxisChangedEventArgs e)
        {
            // Kind of a hack, but it should work
            if (m_ignore == true || LockXAxis == false)
            {
                m_ignore = false;
                return;
            }

            if (resetZoom == true)
            {
                m_zoom = 20;
                resetZoom = false;
                m_ignore = true;
                m_xAxis.Reset();
                return;
            }

            double left = m_xAxis.ActualMinimum;
            double right = m_xAxis.ActualMaximum;

            // The width the user zoomed to becomes the new lock width. The reset hands positioning
            // back to update().
            m_zoom = right - left;

            m_ignore = true;
            m_xAxis.Reset();
        }
    }
}
