/*
 * Edits an actuator's CAN settings: protocol type, bit rate where supported, and node address
 * through a tweaker. Initialize builds a Parameter per setting with format, apply and revert
 * callbacks. LoadValues requests the device values, and each load callback stores the value,
 * selects it in its combo box and clears pending changes. Combo box handlers compare the selection
 * against the loaded Value and queue the Parameter in the unapplied list when they differ; apply
 * callbacks send the value and adopt it only on success. Changing the type also changes the
 * address limits and default address, so type and address move together.
 */
using BusLink2.Logic;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;

namespace BusLink2.View
{
    /// <summary>
    /// Interaction logic for CanView.xaml
    /// </summary>
    public partial class CanView : BaseTabItem
    {
        private CanActuator canActuator;

        private Parameter
            canTypeParam,
            bitRateParam;

        // needed to set min and max accordingly when CAN_TYPE combobox selection changes since we need to know which item
        // was select earlier in the combobox since that corresponds to the setting CanAddress had
        private int currentCanAddress;

        /// <summary>
        /// Keys are the codes exchanged with the actuator and the values are display text. Handlers
        /// cast SelectedValue to the int key, and formatBitRate looks up text by that key.
        /// </summary>
        private readonly Dictionary<int, string> BIT_RATES = new Dictionary<int, string>()
        {
            { 0, "Default (250)" },
            { 1, "Auto" },
            { 50, "50" },
            { 100, "100" },
            { 125, "125" },
            { 250, "250" },
            { 500, "500" },
        };

        /// <summary>
        /// The same two codes pick the address limits in setCanAddressMinMax and the default
        /// address in the type selection handler.
        /// </summary>
        private readonly Dictionary<int, string> CAN_TYPES = new Dictionary<int, string>()
        {
            { 32, "J1939" },
            { 35, "CANopen" }
        };

        public CanView()
        {
            InitializeComponent();

            comboBox_bitRates.ItemsSource = BIT_RATES;
            comboBox_canTypes.ItemsSource = CAN_TYPES;
        }

        #region Initialize And Load Values
        protected override void Initialize()
        {
            canActuator = actuator as CanActuator;

            canTypeParam = new Parameter()
            {
                InternalName = actuator.GetParameterName(ConfigParameters.CanType),
                FormatFunction = formatCanType,
                ApplyFunction = applyCanType,
                RevertFunction = revertCanType
            };

            // When unsupported, bitRateParam stays null; ReloadSummary checks for that.
            if (canActuator.BitRateSupported)
            {
                bitRateParam = new Parameter()
                {
                    InternalName = actuator.GetParameterName(ConfigParameters.CanBitRate),
                    FormatFunction = formatBitRate,
                    ApplyFunction = applyBitRate,
                    RevertFunction = revertBitRate
                };
            }
            else
            {
                hideBitRateControl();
            }

            // CanAddress tweaker gets changed visibility here since it needs other parts of the window to load first
            // and was messing the resize
            tweak_canAddress.comboBox.Visibility = Visibility.Visible;

            tweak_canAddress.InitTweaker(ConfigParameters.CanAddress, actuator);
            tweakers.Add(tweak_canAddress);

            // Keeps the device address so the type handler can restore it before applying a type
            // default.
            tweak_canAddress.ValueLoaded += (tweaker, value) => currentCanAddress = value;
        }

        protected override void LoadValues()
        {
            base.LoadValues();

            // Bit rate is requested only when supported, since onBitRateLoaded shows the control
            // and writes bitRateParam.
            if (canActuator.BitRateSupported)
                canActuator.LoadBitRate((bitRate) => onBitRateLoaded(bitRate));
            canActuator.LoadCanType((interfaceSelection) => onCanTypeLoaded(interfaceSelection));
        }

        private void showBitRateControl()
        {
            stackPanel_bitRate.Visibility = Visibility.Visible;

            Grid.SetColumnSpan(tweak_canAddress, 1);
            tweak_canAddress.HorizontalAlignment = HorizontalAlignment.Right;
        }

        private void hideBitRateControl()
        {
            stackPanel_bitRate.Visibility = Visibility.Collapsed;
            
            Grid.SetColumnSpan(tweak_canAddress, 2);
            tweak_canAddress.HorizontalAlignment = HorizontalAlignment.Center;
        }

        private void onBitRateLoaded(int bitRate)
        {
            showBitRateControl();
            
            // Value is set before SelectedValue, so the SelectionChanged that the selection
            // triggers finds no difference and queues nothing. The Clear then drops any entry left
            // from before.
            bitRateParam.Value = bitRate;
            unappliedChangesItems.Clear();

            comboBox_bitRates.SelectedValue = bitRate;

            raiseValueChanged();
        }

        private void onCanTypeLoaded(int interfaceSelection)
        {
            // Limits are set before the combo box changes, so the address tweaker already has the
            // range of the loaded type.
            setCanAddressMinMax(interfaceSelection);

            canTypeParam.Value = interfaceSelection;
            unappliedChangesItems.Clear();

            comboBox_canTypes.SelectedValue = interfaceSelection;

            raiseValueChanged();
        }

        private void setCanAddressMinMax(int interfaceSelection)
        {
            // Code 32 allows addresses 128 to 247 and code 35 allows 1 to 127; any other code
            // leaves the limits as they were.
            if (interfaceSelection == 32)
            {
                tweak_canAddress.Maximum = 247;
                tweak_canAddress.Minimum = 128;
            }
            else if (interfaceSelection == 35)
            {
                tweak_canAddress.Maximum = 127;
                tweak_canAddress.Minimum = 1;
            }
        }
        #endregion

        #region Events
        private void ComboBox_canTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBox_canTypes.SelectedValue != null)
            {
                // Dropping the pending entry first means that selecting the loaded type again
                // leaves nothing queued.
                removeUnappliedChange(canTypeParam);

                var newInterfaceSelection = (int)comboBox_canTypes.SelectedValue;
                var oldInterfaceSelection = (int)canTypeParam.Value;

                setCanAddressMinMax(newInterfaceSelection);
                // The address goes back to the loaded one before any default is applied. With type
                // 35 and address 10 loaded, choosing 32 sets limits 128 to 247 and address 200 and
                // queues the type; choosing 35 again removes that entry, sets 1 to 127 and
                // restores 10.
                tweak_canAddress.UnappliedValue = currentCanAddress;

                if (newInterfaceSelection != oldInterfaceSelection)
                {
                    if (newInterfaceSelection == 32)
                    {
                        tweak_canAddress.UnappliedValue = 200;
                    }
                    else if (newInterfaceSelection == 35)
                    {
                        tweak_canAddress.UnappliedValue = 32;
                    }

                    canTypeParam.UnappliedValue = newInterfaceSelection;
                    addUnappliedChange(canTypeParam);
                    raiseUnappliedValueChanged();
                }
            }
        }

        private void applyCanType()
        {
            // The selection is read when apply runs and is captured, so the callback records the
            // value that was sent.
            var newInterfaceSelection = (int)comboBox_canTypes.SelectedValue;

            canActuator.SetCanType(delegate (bool result)
            {
                // On failure, Value and the pending entry stay, so the change is still listed.
                if (result)
                {
                    canTypeParam.Value = newInterfaceSelection;
                    removeUnappliedChange(canTypeParam);
                }
            }, newInterfaceSelection);
        }

        private void revertCanType()
        {
            // Selecting the loaded value makes the selection handler remove the entry and queue
            // nothing. The address limits and address are then restored to match.
            comboBox_canTypes.SelectedValue = canTypeParam.Value;

            setCanAddressMinMax((int)canTypeParam.Value);
            
            tweak_canAddress.RevertChange();

            unappliedChangesItems.Remove(canTypeParam);
            raiseUnappliedValueChanged();
        }

        private string formatCanType(object obj)
        {
            // The dictionary indexer throws for a code missing from CAN_TYPES.
            return CAN_TYPES[(int)obj];
        }

        private void comboBox_bitRates_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBox_bitRates.SelectedValue != null)
            {
                removeUnappliedChange(bitRateParam);
                var newBitRate = (int)comboBox_bitRates.SelectedValue;
                var oldBitRate = (int)bitRateParam.Value;

                // Choosing the loaded rate again leaves nothing queued, because the entry was
                // removed above.
                if (newBitRate != oldBitRate)
                {
                    bitRateParam.UnappliedValue = newBitRate;
                    addUnappliedChange(bitRateParam);
                    raiseUnappliedValueChanged();
                }
            }
        }

        private void applyBitRate()
        {
            var newBitRate = (int)comboBox_bitRates.SelectedValue;

            // Same pattern as applyCanType: Value changes and the entry is removed only when the
            // actuator reports success.
            canActuator.SetBitRate(delegate (bool result)
            {
                if (result)
                {
                    bitRateParam.Value = newBitRate;
                    removeUnappliedChange(bitRateParam);
                }
            }, newBitRate);
        }

        private void revertBitRate()
        {
            comboBox_bitRates.SelectedValue = bitRateParam.Value;

            unappliedChangesItems.Remove(bitRateParam);
            raiseUnappliedValueChanged();
        }

        private string formatBitRate(object obj)
        {
            return BIT_RATES[(int)obj];
        }
        #endregion

        #region Summary
        public override void ReloadSummary()
        {
            // Adds to configureSummaryItems without clearing it.
            if (canTypeParam != null)
                configureSummaryItems.Add(canTypeParam);
            if (bitRateParam != null)
                configureSummaryItems.Add(bitRateParam);
            // The address entry is a new wrapper on each call, unlike the two shared Parameters.
            configureSummaryItems.Add(new TweakParameter(tweak_canAddress));
        }
        #endregion

        #region Import
        public override void Import(Configuration configuration)
        {
            if (configuration.Contains(ConfigParameters.CanBitRate, actuator))
            {
                // The handler is called directly because setting SelectedValue to the value
                // already selected raises no SelectionChanged. If the event fires as well, the
                // handler removes the entry before adding, so nothing is doubled.
                comboBox_bitRates.SelectedValue = int.Parse(configuration.GetValue(ConfigParameters.CanBitRate, actuator));
                comboBox_bitRates_SelectionChanged(null, null);
            }

            // Done before the address because the type handler overwrites the address with the
            // device address or the protocol default; the imported address then replaces it.
            if (configuration.Contains(ConfigParameters.CanType, actuator))
            {
                comboBox_canTypes.SelectedValue = int.Parse(configuration.GetValue(ConfigParameters.CanType, actuator));
                ComboBox_canTypes_SelectionChanged(null, null);
            }

            // As with the entries above, int.Parse throws on a value that is not an integer.
            if (configuration.Contains(ConfigParameters.CanAddress, actuator))
                tweak_canAddress.UnappliedValue = int.Parse(configuration.GetValue(ConfigParameters.CanAddress, actuator));
        }
        #endregion
    }
}
