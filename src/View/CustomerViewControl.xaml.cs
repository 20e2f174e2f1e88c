/*
 * Shows a configurable list of device values for an actuator and writes the user's edits back to
 * the device. Initialize reads the internal parameter named BUSLINK_CUSTOMER_XML_SELECTOR, and its
 * value picks the XML file that getAndDisplayCustData loads; each configured entry becomes a
 * CfgItem in the grid, filled in by asynchronous raw reads. Edits arrive through the combo box
 * Return-key and selection-changed handlers, which find the row's CfgItem and pass it to
 * SetNewRawValue. SetNewRawValue dispatches to setDecimal, setAscii or setEnum, which encode the
 * value as ushort words, and sendData queues one write per word plus a final step that commits or
 * rolls back the shown value. All device access goes through RequestQueue callbacks, so the grid
 * fills in after Initialize has returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BusLink2.Logic;
using System.Data;
using BusLink2.Logic.Requests;
using Xceed.Wpf.Toolkit;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Security.Cryptography;
using System.IO;
using System.Windows.Input;
using Key = System.Windows.Input.Key;
using BusLink2.View;

namespace BusLink2.View
{
    /// <summary>
    /// Customer view page for connected station.
    /// </summary>

    public partial class CustomerViewControl : UserControl, ITabControl
    {
        /// <summary>
        /// Raised by getAndDisplayCustData: true when a positive selector value loaded a non-empty
        /// configuration, false otherwise.
        /// </summary>
        public event Action<bool> CustomerViewUpdated;

        Dictionary<SubMenuItemKey, string> _activeTabs;
        Actuator _currentActuator;
        CustomerViewXmlReader customerViewXmlReader;
        ObservableCollection<CfgItem> customerData;
        /// <summary>
        /// Resolved from the process's current directory, so the XML files are found only when the
        /// working directory contains Resources/CustomerViewXmlFiles.
        /// </summary>
        private readonly string XML_PATH = Path.Combine(Directory.GetCurrentDirectory(), "Resources", "CustomerViewXmlFiles");
        /// <summary>
        /// Holds the same CfgItems as customerData; GetExpertParameterValue replaces its entries by
        /// reference.
        /// </summary>
        List<Object> listItems = new List<Object>();
        public CustomerViewControl()
        {
            InitializeComponent();
        }

        public void Initialize(MenuManager menuManager, Actuator actuator)
        {
            // The cast leaves _currentActuator null for any actuator that is not an IcLeftCommon,
            // and the early return then leaves the grid without an ItemsSource.
            _currentActuator = actuator as IcLeftCommon;
            if (_currentActuator == null)
            {
                return;
            }
            _activeTabs = menuManager.GetSubTabsForMainTab(_currentActuator, MenuItemKey.CustomerView);
            customerData = new ObservableCollection<CfgItem>();
            dataGrid_customerData.ItemsSource = customerData;
            List<InternalParameter_OLD> parameters = _currentActuator.GetAllInternalParameters();
            InternalParameter_OLD internalparam = parameters.Find(x => x.Name == "BUSLINK_CUSTOMER_XML_SELECTOR");

            int internalparamVal = 0;
            
            // Without the selector parameter nothing is read, so the grid stays empty and
            // CustomerViewUpdated is never raised.
            if (internalparam != null)
            {
                var request = new GetRawValueRequest(response =>
                {
                    if (!response.hasError())
                    {
                        // For example, a raw value of 3 selects 3.xml under XML_PATH. The load
                        // runs inside the callback because the value exists only once the queued
                        // read completes.
                        internalparamVal = int.Parse(response.getObject().ToString());
                        getAndDisplayCustData(menuManager, internalparam, internalparamVal, parameters);
                    }
                }, internalparam.Address);
                RequestQueue.enqueue(request);

            }
        }

        public void getAndDisplayCustData(MenuManager menuManager, InternalParameter_OLD internalparam, int internalparamVal, List<InternalParameter_OLD> parameters)
        {
            List<KeyValuePair<string, Dictionary<string, string>>> custConstEntries;
            customerViewXmlReader = new CustomerViewXmlReader(XML_PATH + "\\" + internalparamVal.ToString() + ".xml");

            // A selector of 0 or below still builds a path and loads it, but reports false.
            if (internalparam != null && internalparamVal > 0 && customerViewXmlReader.getCfgDic().Count > 0)
            {
                CustomerViewUpdated(true);
            }
            else
            {
                CustomerViewUpdated(false);
            }

            if (customerViewXmlReader.getCfgDic() != null)
            {
                // Each entry pairs a key with the attribute dictionary of one configured value;
                // those attributes drive the loops below.
                custConstEntries = customerViewXmlReader.getCfgDicEntryWithKey("cust_name");



                DataTable dataTable_temp = new DataTable();
                dataTable_temp.Columns.Clear();
                Parameter_OLD param = new Parameter_OLD();




                // One CfgItem per entry. Its attributes are applied in dictionary order, and the
                // check that adds it to the grid runs after each attribute and word pass.
                for (int i = 0; i < custConstEntries.Count; i++)
                {
                    bool hasTextOrBytes = false;
                    bool hasAddress = false;
                    CfgItem cfgItem = new CfgItem();

                    foreach (var kvp in custConstEntries[i].Value)
                    {
                        // A copy of i for the read callback: a for loop has one shared variable,
                        // so a lambda capturing i would see its final value by the time the read
                        // completes.
                        int index = i;
                        ushort.TryParse(kvp.Value, out ushort numberOfAddr);
                        int wordCount = 0;
                        // getWordCount minus one is the last word offset, so the k loop runs once
                        // per word; a count of 2 runs k = 0 and 1.
                        wordCount = customerViewXmlReader.getWordCount(custConstEntries[i].Value) - 1;
                        // Each attribute pass starts Values again with one empty slot, which the
                        // read callback later fills.
                        cfgItem.Values = new ObservableCollection<string>();
                        cfgItem.Values.Add("");
                        cfgItem.SelectedIndex = -1;
                        cfgItem.Editable = true;



                        for (int k = 0; k <= wordCount; k++)
                        {
                            if (kvp.Key == "cust_name") // Add initial value for customer view
                            {
                                // cust_name names an internal parameter whose address is the
                                // value's base address; word k is read from base + k.
                                var internalparameter = parameters.Find(x => x.Name == kvp.Value);

                                if (internalparameter != null)
                                {
                                    // Bus_link_addr keeps the base address, and sendData later
                                    // writes word i to Bus_link_addr + i.
                                    cfgItem.Bus_link_addr = Convert.ToInt32(internalparameter.Address);
                                    ushort.TryParse((k + internalparameter.Address).ToString(), out numberOfAddr);
                                    System.Console.WriteLine("Reference value = " + internalparameter.Address.ToString() + "numberOfAddr = " + numberOfAddr.ToString());

                                    var request = new GetRawValueRequest(value =>
                                    {
                                        if (!value.hasError())
                                        {
                                            string result = "";
                                            // A non-empty enum dictionary maps raw keys to display
                                            // texts and turns the row into a dropdown.
                                            Dictionary<string, string> enumDic = customerViewXmlReader.checkIfEnum(custConstEntries[index].Value);
                                            if (enumDic != null && enumDic.Count > 0)
                                            {
                                                cfgItem.EnumDic = enumDic;
                                                cfgItem.Selection = true;
                                                // Each display text fills the trailing empty slot
                                                // and a new one is appended, and the text of the
                                                // read value becomes the selection. For 0 to Off and
                                                // 1 to On with a read value of 1: [""] becomes [Off,
                                                // ""], then [Off, On, ""] with SelectedIndex 1, and
                                                // the final RemoveAt leaves [Off, On].
                                                foreach (KeyValuePair<string, string> item in enumDic)
                                                {
                                                    if (item.Key == value.getObject().ToString())
                                                    {
                                                        cfgItem.CurrentVal = item.Value.ToString();
                                                        cfgItem.Values[cfgItem.Values.Count - 1] = item.Value.ToString();
                                                        cfgItem.SelectedIndex = cfgItem.Values.Count - 1;
                                                        cfgItem.Values.Add("");
                                                        continue;
                                                    }
                                                    cfgItem.Values[cfgItem.Values.Count - 1] = item.Value.ToString();
                                                    cfgItem.Values.Add("");
                                                }
                                                cfgItem.Values.RemoveAt(cfgItem.Values.Count - 1);
                                            }
                                            else
                                            {
                                                cfgItem.Selection = false;

                                                if (wordCount > 0)
                                                {
                                                    // checkType formats the read value by the entry's
                                                    // type and also receives the current Values[0]; its
                                                    // result replaces that text.
                                                    customerViewXmlReader.checkType(custConstEntries[index].Value, out result, value.getObject(), cfgItem.Values[0]);
                                                    cfgItem.Values[0] = result.ToString();
                                                }
                                                else
                                                {
                                                    customerViewXmlReader.checkType(custConstEntries[index].Value, out result, value.getObject(), cfgItem.Values[0]);
                                                    cfgItem.Values[0] = result.ToString();
                                                }
                                                // CurrentVal records the device value, and the
                                                // setters put it back into the cell when an input is
                                                // rejected or a write fails.
                                                cfgItem.SelectedIndex = 0;
                                                cfgItem.CurrentVal = cfgItem.Values[0];
                                            }
                                        }
                                    }, numberOfAddr);
                                    RequestQueue.enqueue(request);

                                    hasAddress = true;
                                }

                            }

                            if (kvp.Key == "type")
                            {
                                cfgItem.Type = kvp.Value;
                            }


                            if (kvp.Key == "readonly")
                            {
                                // Only the exact text "no" leaves the row editable; any other
                                // readonly value makes it read-only.
                                if (kvp.Value.Equals("no") && cfgItem.Editable == true)
                                {
                                    cfgItem.Editable = true;
                                }
                                else
                                {
                                    cfgItem.Editable = false;
                                }
                            }

                            if (kvp.Key == "text")
                            {
                                cfgItem.Name = kvp.Value;
                                hasTextOrBytes = true;
                            }

                            if (kvp.Key == "bytes")
                            {
                                cfgItem.Bytes = Convert.ToInt32(kvp.Value);
                                hasTextOrBytes = true;
                            }

                            // The row joins the grid once an address, a text or byte count, a
                            // positive Bytes and a Type or EnumDic have all been seen. Clearing
                            // both flags stops the same item being added again until both are set
                            // anew.
                            if (hasAddress && hasTextOrBytes && cfgItem.Bytes > 0)
                            {

                                if (cfgItem.Type != null || cfgItem.EnumDic != null)
                                {
                                    hasTextOrBytes = false;
                                    hasAddress = false;
                                    listItems.Add(cfgItem);
                                    customerData.Add(cfgItem);
                                }
                            }
                        }
                    }
                }
            }

        }

        public TabItem GetSelectedMenuItem()
        {
            return null;
        }

        public void Disconnect()
        {

        }

        /// <summary>
        /// Commits typed text when Return is pressed in an editable combo box, walking up the
        /// visual tree from the sender to its DataGridRow to reach the bound CfgItem.
        /// </summary>
        private void dataGrid_custParameters_CellEditEnding(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Console.WriteLine((sender as ComboBox).SelectedItem);
                DependencyObject obj = sender as DependencyObject;

                // Typed text is the editable ComboBox's text, so the raw input and the shown value
                // are the same string.
                string rawInput = (sender as ComboBox).Text;
                while (obj != null && !(obj is DataGridRow))
                {
                    obj = VisualTreeHelper.GetParent(obj);
                }
                var cfgItem = (obj as DataGridRow).Item as CfgItem;
                SetNewRawValue(cfgItem, rawInput, rawInput);
            }
    }

        /// <summary>
        /// Reads the parameter named by InternalName, stores the value on param, and replaces the
        /// listItems entry that is the same object as param with a new Parameter_OLD copy.
        /// </summary>
        private void GetExpertParameterValue(IParameter param)
         {
             _currentActuator.GetParameterValue(value =>
             {
                 param.Value = value;
                 IParameter newParameter = new Parameter_OLD
                 {
                
                     InternalName = param.InternalName,
                     Address = param.Address,
                     Value = param.Value,
                     IsChecked = param.IsChecked
                 };
                 for (int i = 0; i < listItems.Count; i++)
                 {
                     if (listItems[i] == param)
                     {
                         listItems[i] = newParameter;
                         break;
                     }
                 }
             }, param.InternalName, -1);

         }
        private void ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var comboBox = e.OriginalSource as ComboBox;
            // Reacts only when the dropdown has more than one item and a selection.
            if (comboBox.Items.Count > 1)
            {
                DependencyObject obj = sender as DependencyObject;
                if ((obj as ComboBox).SelectedValue == null)
                {
                    return;
                }
                    string rawValue = (obj as ComboBox).SelectedValue.ToString();
                    string shownValue = (obj as ComboBox).SelectedValue.ToString();

                    while (obj != null && !(obj is DataGridRow))
                    {
                        obj = VisualTreeHelper.GetParent(obj);
                    }
                    var cfgItem = (obj as DataGridRow).Item as CfgItem;

                    // Translates the selected display text back to its raw key. If no display text
                    // matches, rawValue keeps the text and setEnum rejects it.
                    foreach (var item in cfgItem.EnumDic)
                    {
                        if (item.Value == rawValue)
                        {
                            rawValue = item.Key;
                        }
                    }
                    // Skipping a selection equal to CurrentVal stops the read callback and the
                    // rollbacks in setEnum and sendData, which reselect the current value, from
                    // writing it back to the device. The count check writes only when the dropdown
                    // shows exactly the entries in Values.
                    if (shownValue != cfgItem.CurrentVal)
                    {
                        if (comboBox.Items.Count == cfgItem.Values.Count)
                        {
                            SetNewRawValue(cfgItem, rawValue, shownValue);
                        }
                    }
            }
        }

        /// <summary>
        /// Type takes precedence: an item whose Type is neither decimal nor ascii is not written,
        /// and EnumDic is used only when Type is null.
        /// </summary>
        private void SetNewRawValue(CfgItem cfgItem, string newValue, string newShownValue)
        {
            if (cfgItem.Type != null)
            {
                if (cfgItem.Type.Equals("decimal"))
                {
                    setDecimal(cfgItem, newValue);
                }
                else if (cfgItem.Type.Equals("ascii"))
                {
                    setAscii(cfgItem, newValue);
                }
            } else if (cfgItem.EnumDic != null) {
                setEnum(cfgItem, newValue);
                
            }

        }

        private void setDecimal(CfgItem cfgItem, string newValue) 
        {
            if (uint.TryParse(newValue, out uint parsedValue))
            {
                // Range check against the field's byte width: Bytes 1 allows 0 to 255 and Bytes 2
                // allows up to 65535; from Bytes 4 on, every uint passes.
                if (parsedValue < Math.Pow(2.0, (double)cfgItem.Bytes * 8))
                {
                    int offset = cfgItem.Bus_link_addr;
                    // Bytes round up to words, so Bytes 3 gives 2 words. The low word goes first:
                    // 70000 (0x00011170) becomes [0x1170, 0x0001], written to Bus_link_addr and
                    // Bus_link_addr + 1.
                    int wordCount = ((cfgItem.Bytes + 1) / 2);
                    // A uint fills at most two words, so any higher words stay zero.
                    ushort[] data = new ushort[wordCount];
                    for (int i = 0; i < wordCount && i < 2; i++)
                    {
                        data[i] = (ushort)(parsedValue >> (i * 16) & 0xFFFF);
                    }
                    sendData(cfgItem, data, newValue);
                } else
                {
                    // Puts the device value back into the cell before the error dialog is shown.
                    cfgItem.Values[0] = cfgItem.CurrentVal;
                    DialogManager.ShowFailedDialog("ERROR", "CUSTOMER_VIEW_INPUT_TO_LARGE", true);
                }
            }
            else
            {
                cfgItem.Values[0] = cfgItem.CurrentVal;
                DialogManager.ShowFailedDialog("ERROR", "CUSTOMER_VIEW_INVALID_INPUT", true);
            }

        }

        private void setAscii(CfgItem cfgItem, string newValue) 
        {
            if(newValue.Length == 0)
            {
                DialogManager.ShowFailedDialog("ERROR", "CUSTOMER_VIEW_EMPTY_STRING", true);
                cfgItem.Values[0] = cfgItem.CurrentVal;
                return;
            }

            // A string may use every byte of the field; shorter strings are padded with zero
            // characters.
            if (newValue.Length <= cfgItem.Bytes)
            {
                int wordCount = ((cfgItem.Bytes + 1) / 2);
                char[] asciiChars = new char[wordCount * 2];
                Array.Copy(newValue.ToCharArray(), asciiChars, newValue.Length);
                ushort[] data = new ushort[wordCount];
                for (int i = 0; i < wordCount; i++)
                {
                    // Two characters per word, with the earlier one in the low byte: "ABC" with
                    // Bytes 4 gives [0x4241, 0x0043].
                    data[i] = (ushort)(asciiChars[i * 2 + 1] << 8 | asciiChars[i * 2]);
                }

                sendData(cfgItem, data, newValue);
            }
            else
            {
                DialogManager.ShowFailedDialog("ERROR", "CUSTOMER_VIEW_STRING_TO_LONG", true);
                cfgItem.Values[0] = cfgItem.CurrentVal;
            }

        }

        private void setEnum(CfgItem cfgItem, string newValue)
        {
            // newValue must be a raw key, such as the one ComboBox_SelectionChanged looks up;
            // display text that matches no key is rejected.
            if (cfgItem.EnumDic.ContainsKey(newValue))
            {
                int offset = cfgItem.Bus_link_addr;
                // The key is sent as a single word, and the stored shown value is its display
                // text.
                ushort enumVal = ushort.Parse(newValue);
                ushort[] data = new ushort[] { enumVal };
                sendData(cfgItem, data, cfgItem.EnumDic[newValue]);
            } else
            {
                DialogManager.ShowFailedDialog("ERROR", "CUSTOMER_VIEW_INVALID_ENUM", true);
                // Reselects the entry of the current value rather than editing Values, so the
                // dropdown keeps its options.
                cfgItem.SelectedIndex = cfgItem.Values.IndexOf(cfgItem.CurrentVal);
            }
        }

        /// <summary>
        /// Queues one write per word at Bus_link_addr + i, followed by a FunctionRequest that
        /// settles the shown state.
        /// </summary>
        private void sendData(CfgItem cfgItem, ushort[] data, string valueToSet) {
            var numberOfRequests = data.Length;
            int offset = cfgItem.Bus_link_addr;

            List<Request> requests = new List<Request>();
            // Shared by every write callback and the final step; a single failed write clears it.
            var allSucceeded = true;
            for (int i = 0; i < numberOfRequests; i++)
            {
                ushort busAddr = (ushort)(offset + i);

                
                requests.Add(new SetRawValueRequest(response =>
                {

                    if (response.hasError())
                    {
                        // A failure calls cancel on each write request in the batch. The
                        // FunctionRequest sits at index numberOfRequests, outside this loop, so it
                        // is not cancelled and still reports the outcome.
                        for (int j = 0; j < numberOfRequests; j++)
                        {
                            requests[j].cancel();
                        }
                        allSucceeded = false;
                    }
                }, busAddr, data[i]));


            }

            requests.Add(new FunctionRequest(result =>
            {
                // An enum dropdown keeps its options; only the shown text is stored, or the
                // selection is put back on failure.
                if (allSucceeded)
                {
                    cfgItem.CurrentVal = valueToSet;
                    if (!cfgItem.Selection)
                        cfgItem.Values[0] = valueToSet;
                }
                else
                {
                    DialogManager.ShowFailedDialog("ERROR", "CUSTOMER_VIEW_VALUE_NOT_SET", true);
                    if (cfgItem.Selection)
                        cfgItem.SelectedIndex = cfgItem.Values.IndexOf(cfgItem.CurrentVal);
                    else
                        cfgItem.Values[0] = cfgItem.CurrentVal;
                }
            }
            ));

            RequestQueue.enqueueMany(requests.ToArray());
        }
    }
}
