using BusLink2.Logic;
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;

namespace BusLink2.View
{
    /// <summary>
    /// Class ParameterTweaker.
    /// </summary>
    public partial class ParameterTweaker : UserControl
    {
        /// <summary>
        /// The m_value
        /// </summary>
        protected int m_value;
        /// <summary>
        /// The m_unapplied value
        /// </summary>
        protected int m_unappliedValue;
        /// <summary>
        /// The m_title
        /// </summary>
        protected string m_title;
        /// <summary>
        /// The parameter key
        /// </summary>
        protected ConfigParameters _paramKey;
        /// <summary>
        /// The m_native value
        /// </summary>
        protected int m_nativeValue;
        /// <summary>
        /// Whether a value has been loaded
        /// </summary>
        protected bool m_isValueLoaded;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterTweaker" /> class.
        /// </summary>
        public ParameterTweaker()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the current actuator.
        /// </summary>
        /// <value>The current actuator.</value>
        public Actuator CurrentActuator { get; set; }
        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title { get => m_title; set { m_title = value; label_title.Content = UILanguage.getTranslation(m_title + "_TITLE"); } }
        /// <summary>
        /// Gets or sets the minimum.
        /// </summary>
        /// <value>The minimum.</value>
        public int Minimum { get => slider.Minimum; set { slider.Minimum = value; this.upDown.Minimum = value; } }
        /// <summary>
        /// Gets or sets the maximum.
        /// </summary>
        /// <value>The maximum.</value>
        public int Maximum { get => slider.Maximum; set { slider.Maximum = value; this.upDown.Maximum = value; } }
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public virtual int Value
        {
            get => m_value;
            set
            {
                m_value = value;
                RaiseValueChanged();
            }
        }

        /// <summary>
        /// Gets or sets the unapplied value.
        /// </summary>
        /// <value>The unapplied value.</value>
        public virtual int UnappliedValue
        {
            get => m_unappliedValue;
            set
            {
                // Clamped against the tweaker's own range so the native value handed to
                // SetValueFunction stays inside Minimum..Maximum.
                if (value < Minimum)
                {
                    value = Minimum;
                }
                else if (value > Maximum)
                {
                    value = Maximum;
                }

                m_unappliedValue = value;
                // Every change of the pending value redraws slider and box; UpdateControls
                // detaches the up-down handler while it writes, so this does not loop back through
                // upDown_ValueChanged.
                UpdateControls();
            }
        }

        /// <summary>
        /// Gets the formatted value.
        /// </summary>
        /// <value>The formatted value.</value>
        public virtual string FormattedValue
        {
            get
            {
                // Formatting always uses the first unit in the list, not the one currently
                // selected, so ToString output does not depend on the user's picker choice.
                string units = (string)(comboBox.Items[0] as ComboBoxItem).Tag;
                // The native int is passed as a string because nativeToUnit works on strings; the
                // result is parsed with the current culture.
                double valueInUnits = Math.Round(double.Parse(Units.nativeToUnit(units, this.Value + "", Minimum, Maximum, CurrentActuator)), (int)DecimalPlaces);
                return valueInUnits + " " + Units.getSuffix(units);
            }
        }

        /// <summary>
        /// Gets the formatted unapplied value.
        /// </summary>
        /// <value>The formatted unapplied value.</value>
        public virtual string FormattedUnappliedValue
        {
            get
            {
                string units = (string)(comboBox.Items[0] as ComboBoxItem).Tag;
                double valueInUnits = Math.Round(double.Parse(Units.nativeToUnit(units, this.UnappliedValue + "", Minimum, Maximum, CurrentActuator)), (int)DecimalPlaces);
                return valueInUnits + " " + Units.getSuffix(units);
            }
        }

        /// <summary>
        /// Gets or sets the decimal places.
        /// </summary>
        /// <value>The decimal places.</value>
        public uint DecimalPlaces
        {
            get => slider.DecimalPlaces;
            set { upDown.DecimalPlaces = value; slider.DecimalPlaces = value; }
        }

        /// <summary>
        /// Gets the units items.
        /// </summary>
        /// <value>The units items.</value>
        public ItemCollection UnitsItems => comboBox.Items;

        /// <summary>
        /// Initializes the tweaker.
        /// </summary>
        /// <param name="paramKey">The parameter key.</param>
        /// <param name="actuator">The actuator.</param>
        /// <param name="minimum">The minimum.</param>
        /// <param name="maximum">The maximum.</param>
        public void InitTweaker(ConfigParameters paramKey, Actuator actuator, int minimum, int maximum)
        {
            CurrentActuator = actuator;
            // Maximum is set before Minimum; each DefaultSlider bound setter clamps its value
            // first, so this order matters when the new range does not overlap the old one.
            Maximum = maximum;
            Minimum = minimum;
            InitTweaker(paramKey, actuator);
        }

        /// <summary>
        /// Initializes the tweaker.
        /// </summary>
        /// <param name="paramKey">The parameter key.</param>
        /// <param name="actuator">The actuator.</param>
        public void InitTweaker(ConfigParameters paramKey, Actuator actuator)
        {
            // Selecting the first unit up front makes GetUnits return a non-empty unit once a
            // value arrives.
            comboBox.SelectedIndex = 0;
            CurrentActuator = actuator;
            _paramKey = paramKey;
            string parameter = actuator.GetParameterName(paramKey);
            GetValueFunction = CreateGetValueFunction(parameter);
            SetValueFunction = CreateSetValueFunction(parameter);
        }

        /// <summary>
        /// Initializes the tweaker.
        /// </summary>
        /// <param name="getValueFunc">The get value function.</param>
        /// <param name="setValueFunc">The set value function.</param>
        /// <param name="actuator">The actuator.</param>
        public void InitTweaker(Action<Action<int?>> getValueFunc, Action<Action<bool>, int> setValueFunc, Actuator actuator)
        {
            comboBox.SelectedIndex = 0;
            GetValueFunction = getValueFunc;
            SetValueFunction = setValueFunc;
            CurrentActuator = actuator;
        }

        /// <summary>
        /// Gets or sets the get value function.
        /// </summary>
        /// <value>The get value function.</value>
        public Action<Action<int?>> GetValueFunction { get; set; }
        /// <summary>
        /// Gets or sets the set value function.
        /// </summary>
        /// <value>The set value function.</value>
        public Action<Action<bool>, int> SetValueFunction { get; set; }
        /// <summary>
        /// Occurs when [value changed].
        /// </summary>
        public event Action<ParameterTweaker> ValueChanged;
        /// <summary>
        /// Occurs when [unapplied value changed].
        /// </summary>
        public event Action<ParameterTweaker> UnappliedValueChanged;
        /// <summary>
        /// Occurs when [value loaded].
        /// </summary>
        public event Action<ParameterTweaker, int> ValueLoaded;

        /// <summary>
        /// Creates the get value function.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>Action&lt;System.Action&lt;System.Nullable&lt;System.Int32&gt;&gt;&gt;.</returns>
        private Action<Action<int?>> CreateGetValueFunction(string parameter)
        {
            return delegate (Action<int?> func)
            {
                // The -1 passed through is forwarded unchanged to the actuator call; the callback
                // reports progress only after the caller's function has run.
                CurrentActuator.GetParameterValue(delegate (int? value)
                {
                    func(value);
                    // A null value counts as a failed read in the progress report.
                    DialogManager.Instance.ReportProgress(parameter, value.HasValue);
                }, parameter, -1);
            };
        }

        /// <summary>
        /// Creates the set value function.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>Action&lt;System.Action&lt;System.Boolean&gt;, System.Int32&gt;.</returns>
        private Action<Action<bool>, int> CreateSetValueFunction(string parameter)
        {
            return delegate (Action<bool> func, int value)
            {
                // Progress is reported after func, so OnValueSet and its reload start before the
                // dialog is told of the result.
                CurrentActuator.SetParameterValue(delegate (bool result)
                {
                    func(result);
                    DialogManager.Instance.ReportProgress(parameter, result);
                }, parameter, value, -1);
            };
        }

        /// <summary>
        /// Handles the Loaded event of the UserControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            comboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Handles the ValueChanged event of the slider control.
        /// </summary>
        private void slider_ValueChanged()
        {
            // The slider already clamps to its own range; UnappliedValue clamps again to the
            // tweaker range, which is the same because both bounds are set together.
            UnappliedValue = slider.Value;
            UnappliedValueChanged?.Invoke(this);
        }

        /// <summary>
        /// Validates the text of the up-down control and accepts both , and . as decimal delimiter (no matter what culture)
        /// Handles the ValueChanged event of the upDown control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedPropertyChangedEventArgs{System.Object}" /> instance containing the event data.</param>
        protected virtual void upDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (upDown.Text != null && comboBox != null && comboBox.SelectedItem != null)
            {
                string units = (string)(comboBox.SelectedItem as ComboBoxItem).Tag;

                string valueString = upDown.Text;
                string suffix = Units.getSuffix(units);
                string numberPattern;
                // A minus sign is only accepted when the range allows negatives.
                if (Minimum < 0)
                    numberPattern = string.Format(@"^-?[0-9]+([,\.][0-9]+)? ?({0})?$", suffix);
                else
                    numberPattern = string.Format(@"^[0-9]+([,\.][0-9]+)? ?({0})?$", suffix);

                bool isValid = Regex.IsMatch(valueString, numberPattern);
                if (isValid)
                {
                    if (!string.IsNullOrEmpty(suffix))
                        valueString = valueString.Replace(suffix, "").Trim();

                    // Normalising to a comma and parsing with the da-DK culture, whose decimal
                    // separator is a comma, makes 1.5 and 1,5 both read as one and a half on any
                    // machine culture.
                    valueString = valueString.Replace('.', ',');

                    double valueInUnits = double.Parse(valueString, new CultureInfo("da-DK"));

                    this.upDown.Value = valueInUnits;
                    // The box keeps the typed unit value while the stored pending value is
                    // converted back to native counts and then clamped.
                    this.UnappliedValue = Units.unitToNative(units, valueInUnits, Minimum, Maximum, CurrentActuator);
                }

                // Runs even for invalid text, so a rejected entry is overwritten with the last
                // valid pending value.
                UpdateControls();
            }
        }

        /// <summary>
        /// Handles the SelectionChanged event of the comboBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem selectedItem = (ComboBoxItem)comboBox.SelectedItem;
            if (selectedItem != null)
            {
                string units = (string)selectedItem.Tag;

                // Hex values are shown as text in the suffix, so the spinner buttons are hidden.
                if (units.Equals("UNIT_HEX"))
                {
                    this.upDown.ShowButtonSpinner = false;
                }
                else
                {
                    this.upDown.ShowButtonSpinner = true;
                }

                string suffix = Units.getSuffix(units);

                slider.Suffix = suffix;
                upDown.Suffix = suffix;

                // Before the first successful read Value is still zero, so only the suffix is
                // switched and no conversion is drawn.
                if (!m_isValueLoaded)
                    return;
                UpdateControls();
                // Detaching first stops the null-then-restore from being parsed as user input and
                // overwriting UnappliedValue.
                upDown.ValueChanged -= upDown_ValueChanged;
                //Forces a reload of the value bound to the NumericUpDown
                var tempValue = this.upDown.Value;
                this.upDown.Value = null;
                this.upDown.Value = tempValue;
                upDown.ValueChanged += upDown_ValueChanged;
            }
        }
        /// <summary>
        /// Updates all UI components to show current setting in currently selected units
        /// </summary>
        protected void UpdateControls()
        {
            try
            {
                string units = GetUnits();

                if (!string.IsNullOrEmpty(units))
                {
                    string currentValue = Units.nativeToUnit(units, this.Value + "", Minimum, Maximum, CurrentActuator);
                    string unappliedValue = Units.nativeToUnit(units, this.UnappliedValue + "", Minimum, Maximum, CurrentActuator);
                    string maximum = Units.nativeToUnit(units, this.Maximum + "", Minimum, Maximum, CurrentActuator);
                    string minimum = Units.nativeToUnit(units, this.Minimum + "", Minimum, Maximum, CurrentActuator);

                    double currentValueNum;
                    double unappliedValueNum;
                    double maximumNum;
                    double minimumNum;

                    // Hex strings carry a 0x prefix that must be stripped before hex parsing.
                    if (units == "UNIT_HEX")
                    {
                        currentValueNum = int.Parse(currentValue.Replace("0x", ""), System.Globalization.NumberStyles.HexNumber);
                        unappliedValueNum = int.Parse(unappliedValue.Replace("0x", ""), System.Globalization.NumberStyles.HexNumber);
                        maximumNum = int.Parse(maximum.Replace("0x", ""), System.Globalization.NumberStyles.HexNumber);
                        minimumNum = int.Parse(minimum.Replace("0x", ""), System.Globalization.NumberStyles.HexNumber);
                    }
                    else
                    {
                        // Parsed with the current culture, matching how nativeToUnit formats its
                        // result.
                        currentValueNum = double.Parse(currentValue);
                        unappliedValueNum = double.Parse(unappliedValue);
                        maximumNum = double.Parse(maximum);
                        minimumNum = double.Parse(minimum);

                    }

                    // A NaN from any conversion disables the whole tweaker; it stays disabled
                    // until a later LoadValue completes.
                    if (double.IsNaN(currentValueNum) || double.IsNaN(unappliedValueNum) || double.IsNaN(maximumNum) || double.IsNaN(minimumNum))
                    {
                        this.IsEnabled = false;
                        return;
                    }

                    // Size of one native step in display units: a range 0..1000 shown as 0..10
                    // gives 0.01, hence 2 decimal places. With Maximum equal to Minimum this
                    // divides by zero.
                    double increment = (maximumNum - minimumNum) / (this.Maximum - this.Minimum);

                    // Increments below 0.0001 leave DecimalPlaces at its previous value.
                    if (increment >= 1)
                        DecimalPlaces = 0;
                    else if (increment < 1 && increment >= 0.1)
                        DecimalPlaces = 1;
                    else if (increment < 0.1 && increment >= 0.01)
                        DecimalPlaces = 2;
                    else if (increment < 0.01 && increment >= 0.001)
                        DecimalPlaces = 3;
                    else if (increment < 0.001 && increment >= 0.0001)
                        DecimalPlaces = 4;

                    // Wheel and page steps are 5% of the native range, truncated: range 50 gives
                    // 2, and ranges under 20 give 0.
                    int largeChange = (int)((Maximum - Minimum) * 0.05);

                    // The slider's default marker shows the value last read from the device, the
                    // moving thumb shows the pending one.
                    slider.DefaultValue = this.Value;
                    slider.Value = this.UnappliedValue;
                    slider.DisplayedDefaultValue = currentValueNum;
                    slider.LargeChange = largeChange;

                    upDown.Maximum = maximumNum;
                    upDown.Minimum = minimumNum;
                    upDown.Increment = increment;

                    upDown.ValueChanged -= upDown_ValueChanged;
                    if (units == "UNIT_HEX")
                    {
                        // In hex mode the numeric value is cleared and the hex string is placed in
                        // the suffix so it is the only text shown.
                        upDown.Value = null;
                        upDown.Suffix = unappliedValue;
                    }
                    else
                    {
                        upDown.Value = unappliedValueNum;
                    }
                    upDown.ValueChanged += upDown_ValueChanged;
                }
            }
            catch (InvalidOperationException)
            {

            }
        }
        /// <summary>
        /// Gets the units.
        /// </summary>
        /// <returns>System.String.</returns>
        private string GetUnits()
        {
            ComboBoxItem selectedItem = (ComboBoxItem)comboBox.SelectedItem;
            if (selectedItem != null)
                return (string)selectedItem.Tag;
            else
                return string.Empty;
        }

        /// <summary>
        /// Loads the value.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">GetValueFunction is null</exception>
        public void LoadValue()
        {
            // Disabled until the asynchronous read returns; OnValueGet re-enables it even when the
            // read fails.
            this.IsEnabled = false;
            if (GetValueFunction == null)
                throw new InvalidOperationException("GetValueFunction is null");
            GetValueFunction(OnValueGet);
        }

        /// <summary>
        /// Applies the change.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">SetValueFunction is null</exception>
        public void ApplyChange()
        {
            if (SetValueFunction == null)
                throw new InvalidOperationException("SetValueFunction is null");

            // The pending value is captured now, so later edits before the callback do not change
            // what is sent.
            int unappliedValue = UnappliedValue;
            SetValueFunction(OnValueSet, unappliedValue);
        }

        /// <summary>
        /// Reverts the change.
        /// </summary>
        public virtual void RevertChange()
        {
            // Goes through the setter, so the value is clamped and the controls redraw.
            UnappliedValue = Value;
        }

        /// <summary>
        /// Called when [value get].
        /// </summary>
        /// <param name="value">The value.</param>
        private void OnValueGet(int? value)
        {
            this.IsEnabled = true;
            if (value.HasValue)
            {
                //Get is asynchronous, so UpdateControls may run before a value has been loaded
                this.m_isValueLoaded = true;
                // Value is assigned before UnappliedValue so UpdateControls, triggered by the
                // latter, sees the new device value as the default.
                Value = value.Value;
                UnappliedValue = value.Value;
                ValueLoaded?.Invoke(this, value.Value);
            }
        }

        /// <summary>
        /// Called when [value set].
        /// </summary>
        /// <param name="success">if set to <c>true</c> [success].</param>
        private void OnValueSet(bool success)
        {
            if (success)
            {
                // After a successful write the device is read back, so Value reflects what the
                // device actually stored rather than what was sent.
                LoadValue();
            }
        }

        /// <summary>
        /// Updates the value.
        /// </summary>
        /// <param name="minPos">The minimum position.</param>
        /// <param name="maxPos">The maximum position.</param>
        internal void UpdateValue(int minPos, int maxPos)
        {
            // Resetting the slider to 0 first keeps its value inside the new bounds as they are
            // applied one after the other.
            slider.Value = 0;
            this.Minimum = minPos;
            this.Maximum = maxPos;
            LoadValue();
        }

        /// <summary>
        /// Raises the value changed.
        /// </summary>
        protected void RaiseValueChanged()
        {
            ValueChanged?.Invoke(this);
        }
        /// <summary>
        /// Convert to string.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            return "Title=" + Title + ", " + 
                string.Format("Minimum={0}, ", Minimum) +
                string.Format("Maximum={0}, ", Maximum) +
                string.Format("Value={0}({1}), ", Value, FormattedValue) +
                string.Format("UnappliedValue={0}({1})", UnappliedValue, FormattedUnappliedValue);
        }
    }
}
