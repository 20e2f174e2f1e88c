using System;
using System.Windows;
using System.Windows.Controls;

namespace BusLink2.View
{
    /// <summary>
    /// Two TabControls stacked in one Grid act as a single strip. The left strip grows from the
    /// left edge. The right one uses RightToLeft flow, so its tabs start at the right edge. Only
    /// one control is expanded at a time; the other shrinks to a header-height strip.
    /// </summary>
    internal class TwoSideTabControl : ContentControl
    {
        private TabControl m_leftTabControl;
        private TabControl m_rightTabControl;
        private TabControl m_topControl;
        public event Action SelectionChanged;

        public ItemCollection LeftTabs { get { return m_leftTabControl.Items; } }
        public ItemCollection RightTabs { get { return m_rightTabControl.Items; } }
        public double HeaderHeight { get; set; }

        public int SelectedIndex
        {
            get { return 42; }

            set
            {
                int leftTabCount = m_leftTabControl.Items.Count;
                int rightTabCount = m_rightTabControl.Items.Count;

                // Both sides are cleared first so only one side ever holds a selection. The
                // handlers ignore the -1 that clearing produces.
                m_rightTabControl.SelectedIndex = -1;
                m_leftTabControl.SelectedIndex = -1;

                if (value >= 0 && value < leftTabCount)
                {
                    // Clearing the flag lets the next SelectionChanged through even without the
                    // mouse over the control. The handler then sets the flag back to true.
                    m_initialIndexSet = false;
                    m_leftTabControl.SelectedIndex = value;
                }
                else if (value >= leftTabCount && value - leftTabCount < rightTabCount)
                {
                    m_initialIndexSet = false;
                    // The combined index counts the left tabs, then the right tabs in reverse
                    // order, because the right strip is mirrored. Example: 3 left and 4 right
                    // tabs, value 4 gives right index (4-1)-(4-3) = 2.
                    m_rightTabControl.SelectedIndex = (rightTabCount - 1) - (value - leftTabCount);
                }
                else
                    throw new ArgumentOutOfRangeException("SelectedIndex", value, "Index is out of range");
            }
        }

        public object SelectedItem { get; set; }
        public double LeftToRightRatio { get; set; }      // A value in [0..1] that determines the left control width

        private bool m_initialIndexSet = true;

        public TwoSideTabControl()
        {
            HeaderHeight    = 50;
            LeftToRightRatio = 0.5;

            Loaded        += TwoSideTabControl_Loaded;
            SizeChanged   += TwoSideTabControl_SizeChanged;

            m_leftTabControl = new TabControl();
            // -1 means nothing is selected. Loaded uses this to decide which side starts expanded.
            m_leftTabControl.SelectedIndex = -1;

            m_rightTabControl = new TabControl();
            m_rightTabControl.SelectedIndex = -1;
            m_rightTabControl.FlowDirection = FlowDirection.RightToLeft;

            // Set z-index to be sure that they overlap on top of each other order (left in the front)
            Panel.SetZIndex(m_rightTabControl, -1);
            Panel.SetZIndex(m_leftTabControl, 0);

            m_leftTabControl.SelectionChanged  += LeftTabControl_SelectionChanged;
            m_rightTabControl.SelectionChanged += RightTabControl_SelectionChanged;
        }

        // when the first loading of the content, default the left to be on top
        private void TwoSideTabControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A disabled, blank tab sits behind both controls at header height as a backdrop for
            // the header band. Being disabled, it can never be selected.
            var headerTab = new TabItem();
            headerTab.IsEnabled           = false;
            headerTab.Height              = HeaderHeight;
            headerTab.VerticalAlignment   = VerticalAlignment.Top;
            headerTab.Header              = "";
            Panel.SetZIndex(headerTab, -2);

            // The layout is built on Loaded because expand/collapse sizes read ActualWidth and
            // ActualHeight.
            Grid InnerContent = new Grid();
            InnerContent.Children.Add(m_leftTabControl);
            InnerContent.Children.Add(headerTab);
            InnerContent.Children.Add(m_rightTabControl);
            Content = InnerContent;

            if (m_rightTabControl.SelectedIndex != -1)
            {
                // RIGHT index is selected, keep it on top
                collapseLeft();
                expandRight();
                m_topControl = m_rightTabControl;
            }
            else {
                // The expanded left goes behind, so the collapsed right header strip stays
                // clickable.
                Panel.SetZIndex(m_rightTabControl, 0);
                Panel.SetZIndex(m_leftTabControl, -1);
                collapseRight();
                expandLeft();
                m_topControl = m_leftTabControl;
            }
        }

        // When the size of the TAbControl changes, update the size of the m_topControl
        private void TwoSideTabControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // m_topControl is null until Loaded. Only the expanded control is resized here; the
            // collapsed one keeps the width set at its last collapse.
            if (m_topControl == null)
                return;

            m_topControl.Width    = ActualWidth;
            m_topControl.Height   = ActualHeight;
        }

        // An item was selected on the LEFT - need to expand the left and collapse the right
        private void LeftTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes without the mouse are ignored unless the SelectedIndex setter has
            // just cleared the flag. The flag starts true, so such changes before any setter call
            // are dropped.
            if (!IsMouseOver && m_initialIndexSet)
                return;

            m_initialIndexSet = true;

            if (m_leftTabControl.SelectedIndex == -1)
                return;

            m_rightTabControl.SelectedIndex = -1;
            // The expanded control goes behind, so the collapsed control's header strip stays on
            // top and its tabs remain clickable.
            Panel.SetZIndex(m_rightTabControl, 0);
            Panel.SetZIndex(m_leftTabControl, -1);

            collapseRight();
            expandLeft();
            m_topControl     = m_leftTabControl;
            SelectedItem     = m_leftTabControl.SelectedItem;

            if (SelectionChanged != null)
                SelectionChanged();
        }

        // An item was selected on the RIGHT - need to expand the right and collapse the left
        private void RightTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!IsMouseOver && m_initialIndexSet)
                return;

            m_initialIndexSet = true;

            if (m_rightTabControl.SelectedIndex == -1)
                return;

            m_leftTabControl.SelectedIndex = -1;
            Panel.SetZIndex(m_leftTabControl, 0);
            Panel.SetZIndex(m_rightTabControl, -1);

            collapseLeft();
            expandRight();
            m_topControl     = m_rightTabControl;
            SelectedItem     = m_rightTabControl.SelectedItem;

            if (SelectionChanged != null)
                SelectionChanged();
        }

        // Expand the RIGHT tab TAB key, set the width and height
        private void expandRight()
        {
            m_rightTabControl.HorizontalAlignment = HorizontalAlignment.Right;
            m_rightTabControl.VerticalAlignment   = VerticalAlignment.Top;
            m_rightTabControl.Width               = ActualWidth + 5;
            m_rightTabControl.Height              = ActualHeight;
        }

        // Collapse the RIGHT tab TAB key, set the width and height
        private void collapseRight()
        {
            m_rightTabControl.HorizontalAlignment = HorizontalAlignment.Right;
            m_rightTabControl.VerticalAlignment   = VerticalAlignment.Top;
            // Collapsed widths split the full width by the ratio. Example: width 800 and ratio 0.3
            // give left 240 and right 560.
            m_rightTabControl.Width               = ActualWidth * (1-LeftToRightRatio);
            m_rightTabControl.Height              = HeaderHeight;
        }

        // Expand the LEFT tab TAB key, set the width and height
        private void expandLeft()
        {
            m_leftTabControl.HorizontalAlignment = HorizontalAlignment.Left;
            m_leftTabControl.VerticalAlignment   = VerticalAlignment.Top;
            m_leftTabControl.Width               = ActualWidth;
            m_leftTabControl.Height              = ActualHeight;
        }

        // Collapse the LEFT tab TAB key, set the width and height
        private void collapseLeft()
        {
            m_leftTabControl.HorizontalAlignment = HorizontalAlignment.Left;
            m_leftTabControl.VerticalAlignment   = VerticalAlignment.Top;
            m_leftTabControl.Width               = ActualWidth * LeftToRightRatio;
            m_leftTabControl.Height              = HeaderHeight;
        }
    }
}
