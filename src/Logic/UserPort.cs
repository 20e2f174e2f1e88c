/*
 * Models one configurable user port of an ICv2Actuator as two sets of values: the Configured
 * values last read from or written to the device, and the working HardwareType, ValueSelect and
 * Modifier that are edited before saving. The constructor decodes a capability bitmask into
 * allowed hardware types, and each setter then narrows the next level, so the hardware type
 * decides the allowed value selects and the value select decides the allowed modifiers. Every
 * setter falls back to the first allowed entry when given an unsupported code. The Save methods
 * write one working value to the actuator by parameter name and copy it into the configured value
 * only when the write reports success.
 */
using BusLink2.View;

using System;
using System.Collections.Generic;

namespace BusLink2.Logic
{
    /// <summary>
    /// Instances sort by Id through CompareTo, so a sorted list of ports follows their Id order.
    /// </summary>
    public class UserPort : IComparable<UserPort>
    {
        /// <summary>
        /// Zero-based port index; parameter names use Id + 1, so port 0 writes parameters named
        /// USER_PORT_1_....
        /// </summary>
        public int Id { get; private set; }
        /// <summary>
        /// The three Configured properties change only in the constructor and in the success branch
        /// of the matching Save method.
        /// </summary>
        public int ConfiguredHardwareType { get; private set; }
        public int ConfiguredValueSelect { get; private set; }
        public int ConfiguredModifier { get; private set; }

        /// <summary>
        /// Working values edited before saving; each is assigned only through its setter, which
        /// checks it against the current supported list.
        /// </summary>
        public int HardwareType { get; private set; }
        public int ValueSelect { get; private set; }
        public int Modifier { get; private set; }

        /// <summary>
        /// Derived from the sign of the device value select: a negative stored code means inverted,
        /// and SaveValueSelect negates the code again while this is true. It has a public setter,
        /// so it can be toggled without touching ValueSelect.
        /// </summary>
        public bool IsInverted { get; set; }

        /// <summary>
        /// Labels for hardware type codes 0 through 7, which are also the bit positions decoded
        /// from the capability mask, so every code determineSupportedHardwareTypes can produce has
        /// a label here.
        /// </summary>
        private Dictionary<int, string> ALL_HARDWARE_TYPES_MAP = new Dictionary<int, string>
        {
            {DISABLED, "Disabled"},
            {HARDWARE_TYPE_IN_DIFF_CURRENT, "Input Differential Current"},
            {HARDWARE_TYPE_IN_DIFF_VOLTAGE, "Input Differential Voltage"},
            {HARDWARE_TYPE_IN_SE_VOLTAGE, "Input Single-ended Voltage"},
            {HARDWARE_TYPE_IN_SE_PWM, "Input Single-ended PWM"},
            {HARDWARE_TYPE_OUT_DIFF_CURRENT, "Output Differential Current"},
            {HARDWARE_TYPE_OUT_DIFF_VOLTAGE, "Output Differential Voltage"},
            {HARDWARE_TYPE_OUT_SE_BINARY, "Output Single-ended Digital"}
        };

        /// <summary>
        /// Labels for every value select code that supportAll or the layout-6 branch can put in
        /// supportedValueSelects; GenerateValueSelectMap indexes this dictionary directly, so a
        /// code added to those lists needs an entry here or the lookup throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<int, string> ALL_VALUE_SELECTS_MAP = new Dictionary<int, string>
        {
            { DISABLED, "Disabled" },
            { VALUE_SELECT_OB_HIGH, "High" },
            { VALUE_SELECT_OB_LOW, "Low" },
            { VALUE_SELECT_OB_ERROR_CODES, "Error Codes" },
            { VALUE_SELECT_OB_HALL, "Hall" },
            { VALUE_SELECT_OB_EOS, "EOS" },
            { VALUE_SELECT_OB_INSIDE_EOS_ZONE, "Inside EOS Zone" },
            { VALUE_SELECT_OB_OVER_C_INSIDE_EOS_ZONE, "Overcurrent Inside EOS Zone" },
            { VALUE_SELECT_OB_APPLICATION_FEEDBACK, "Application Feedback" },
            { VALUE_SELECT_OB_RUN_WIRES_FEEDBACK, "Run Wires Feedback" },
            { VALUE_SELECT_OB_ERROR_ACTIVE, "Error Active" },
            { VALUE_SELECT_OB_LOAD_REACHED, "Load Reached" },
            { VALUE_SELECT_OB_RUNNING, "Running" },
            { VALUE_SELECT_OA_POSITION, "Position" },
            { VALUE_SELECT_OA_CURRENT, "Current" },
            { VALUE_SELECT_OA_LOAD, "Load" },
            { VALUE_SELECT_IB_RUN_OUT, "Run Out" },
            { VALUE_SELECT_IB_RUN_IN, "Run In" },
            { VALUE_SELECT_IB_RUN_ALTERNATING, "Run Alternating" },
            { VALUE_SELECT_IB_RUN_ALTERNATING_EOS_TO_EOS, "Run Alternating EOS To EOS" },
            { VALUE_SELECT_IB_IMPULSE_RUN_OUT, "Impulse Run Out" },
            { VALUE_SELECT_IB_IMPULSE_RUN_IN, "Impulse Run In" },
            { VALUE_SELECT_IB_IMPULSE_RUN_ALTERNATING, "Impulse Run Alternating" },
            { VALUE_SELECT_IB_IMPULSE_RUN_ALTERNATING_EOS_TO_EOS, "Impulse Run Alternating EOS To EOS" },
            { VALUE_SELECT_IB_STOP, "Stop" },
            { VALUE_SELECT_IB_ENABLE, "Enable" },
            { VALUE_SELECT_IB_RUN_TO_TARGET_POS_1, "Run To Target Position 1" },
            { VALUE_SELECT_IB_IMPULSE_RUN_TO_TARGET_POS_1, "Impulse Run To Target Position 1" },
            { VALUE_SELECT_IB_RUN_TO_TARGET_POS_2, "Run To Target Position 2" },
            { VALUE_SELECT_IB_IMPULSE_RUN_TO_TARGET_POS_2, "Impulse Run To Target Position 2" },
            { VALUE_SELECT_IB_RUN_TO_TARGET_POS_3, "Run To Target Position 3" },
            { VALUE_SELECT_IB_IMPULSE_RUN_TO_TARGET_POS_3, "Impulse Run To Target Position 3" },
            { VALUE_SELECT_IB_RUN_TO_TARGET_POS_4, "Run To Target Position 4" },
            { VALUE_SELECT_IB_IMPULSE_RUN_TO_TARGET_POS_4, "Impulse Run To Target Position 4" },
            { VALUE_SELECT_IA_PROPORTIONAL_OUT, "Proportional Out" },
            { VALUE_SELECT_IA_PROPORTIONAL_IN, "Proportional In" },
            { VALUE_SELECT_IA_PROPORTIONAL_SINGLE_WIRE, "Proportional Single Wire" },
            { VALUE_SELECT_IA_SERVO_DRIVE, "Servo Drive" },
            { VALUE_SELECT_IA_RUN_TO_LOAD_IN_INCREASES, "Run To Load In Increases" },
            { VALUE_SELECT_IA_RUN_TO_LOAD_OUT_INCREASES, "Run To Load Out Increases" },
            { VALUE_SELECT_IA_RUN_TO_LOAD_IN_INCREASES_AUTO_RETRIGGER, "Run To Load In Increases Auto Retrigger" },
            { VALUE_SELECT_IA_RUN_TO_LOAD_OUT_INCREASES_AUTO_RETRIGGER, "Run To Load Out Increases Auto Retrigger" },
            { VALUE_SELECT_IA_SPEED_OUT, "Speed Out" },
            { VALUE_SELECT_IA_SPEED_IN, "Speed In" },
            { VALUE_SELECT_IA_SPEED_BOTH, "Speed Both" },
            { VALUE_SELECT_IA_CURRENT_OUT, "Current Out" },
            { VALUE_SELECT_IA_CURRENT_IN, "Current In" },
            { VALUE_SELECT_IA_CURRENT_BOTH, "Current Both" }
        };

        /// <summary>
        /// Zero serves as both the Disabled hardware type and the Disabled value select, so both
        /// label maps and both supported lists use this one constant.
        /// </summary>
        private const int DISABLED = 0;

        /// <summary>
        /// Hardware type codes equal their bit index in the capability mask, e.g. bit 5 set means
        /// code 5 is offered.
        /// </summary>
        private const int HARDWARE_TYPE_IN_DIFF_CURRENT = 1;
        private const int HARDWARE_TYPE_IN_DIFF_VOLTAGE = 2;
        private const int HARDWARE_TYPE_IN_SE_VOLTAGE = 3;
        private const int HARDWARE_TYPE_IN_SE_PWM = 4;
        private const int HARDWARE_TYPE_OUT_DIFF_CURRENT = 5;
        private const int HARDWARE_TYPE_OUT_DIFF_VOLTAGE = 6;
        private const int HARDWARE_TYPE_OUT_SE_BINARY = 7;

        /// <summary>
        /// Value select codes fall into separate numeric ranges, 1 to 12, 50 to 52, 70 to 87 and 88
        /// to 101, and supportAll offers each range only for the hardware types grouped with it.
        /// </summary>
        private const int VALUE_SELECT_OB_HIGH = 1;
        private const int VALUE_SELECT_OB_LOW = 2;
        private const int VALUE_SELECT_OB_ERROR_CODES = 3;
        private const int VALUE_SELECT_OB_HALL = 4;
        private const int VALUE_SELECT_OB_EOS = 5;
        private const int VALUE_SELECT_OB_INSIDE_EOS_ZONE = 6;
        private const int VALUE_SELECT_OB_OVER_C_INSIDE_EOS_ZONE = 7;
        private const int VALUE_SELECT_OB_APPLICATION_FEEDBACK = 8;
        private const int VALUE_SELECT_OB_RUN_WIRES_FEEDBACK = 9;
        private const int VALUE_SELECT_OB_ERROR_ACTIVE = 10;
        private const int VALUE_SELECT_OB_LOAD_REACHED = 11;
        private const int VALUE_SELECT_OB_RUNNING = 12;

        private const int VALUE_SELECT_OA_POSITION = 50;
        private const int VALUE_SELECT_OA_CURRENT = 51;
        private const int VALUE_SELECT_OA_LOAD = 52;

        private const int VALUE_SELECT_IB_RUN_OUT = 70;
        private const int VALUE_SELECT_IB_RUN_IN = 71;
        private const int VALUE_SELECT_IB_RUN_ALTERNATING = 72;
        private const int VALUE_SELECT_IB_RUN_ALTERNATING_EOS_TO_EOS = 73;
        private const int VALUE_SELECT_IB_IMPULSE_RUN_OUT = 74;
        private const int VALUE_SELECT_IB_IMPULSE_RUN_IN = 75;
        private const int VALUE_SELECT_IB_IMPULSE_RUN_ALTERNATING = 76;
        private const int VALUE_SELECT_IB_IMPULSE_RUN_ALTERNATING_EOS_TO_EOS = 77;
        private const int VALUE_SELECT_IB_STOP = 78;
        private const int VALUE_SELECT_IB_ENABLE = 79;
        private const int VALUE_SELECT_IB_RUN_TO_TARGET_POS_1 = 80;
        private const int VALUE_SELECT_IB_IMPULSE_RUN_TO_TARGET_POS_1 = 81;
        private const int VALUE_SELECT_IB_RUN_TO_TARGET_POS_2 = 82;
        private const int VALUE_SELECT_IB_IMPULSE_RUN_TO_TARGET_POS_2 = 83;
        private const int VALUE_SELECT_IB_RUN_TO_TARGET_POS_3 = 84;
        private const int VALUE_SELECT_IB_IMPULSE_RUN_TO_TARGET_POS_3 = 85;
        private const int VALUE_SELECT_IB_RUN_TO_TARGET_POS_4 = 86;
        private const int VALUE_SELECT_IB_IMPULSE_RUN_TO_TARGET_POS_4 = 87;

        private const int VALUE_SELECT_IA_PROPORTIONAL_OUT = 88;
        private const int VALUE_SELECT_IA_PROPORTIONAL_IN = 89;
        private const int VALUE_SELECT_IA_PROPORTIONAL_SINGLE_WIRE = 90;
        private const int VALUE_SELECT_IA_SERVO_DRIVE = 91;
        private const int VALUE_SELECT_IA_RUN_TO_LOAD_IN_INCREASES = 92;
        private const int VALUE_SELECT_IA_RUN_TO_LOAD_OUT_INCREASES = 93;
        private const int VALUE_SELECT_IA_RUN_TO_LOAD_IN_INCREASES_AUTO_RETRIGGER = 94;
        private const int VALUE_SELECT_IA_RUN_TO_LOAD_OUT_INCREASES_AUTO_RETRIGGER = 95;
        private const int VALUE_SELECT_IA_SPEED_OUT = 96;
        private const int VALUE_SELECT_IA_SPEED_IN = 97;
        private const int VALUE_SELECT_IA_SPEED_BOTH = 98;
        private const int VALUE_SELECT_IA_CURRENT_OUT = 99;
        private const int VALUE_SELECT_IA_CURRENT_IN = 100;
        private const int VALUE_SELECT_IA_CURRENT_BOTH = 101;

        /// <summary>
        /// Hall modifier codes, offered by determineSupportedModifers and labelled by
        /// GenerateModifierMap only while ValueSelect is the Hall code (4).
        /// </summary>
        private const int OB_HALL_MODIFIER_VALUE_HALL_A = 0;
        private const int OB_HALL_MODIFIER_VALUE_HALL_B = 1;
        private const int OB_HALL_MODIFIER_VALUE_HALL_XOR = 2;

        /// <summary>
        /// The masks split a byte into its top bit (0x80) and its low seven bits (0x7F), which
        /// together cover 0xFF.
        /// </summary>
        private const int OB_EOS_MODIFIER_MASK_ERROR_CODES = 0x80;
        private const int OB_EOS_MODIFIER_MASK_VALUE = 0x7F;
        /// <summary>
        /// EOS modifier codes, offered and labelled only while ValueSelect is the EOS code (5).
        /// </summary>
        private const int OB_EOS_MODIFIER_VALUE_EOS_OUT = 0;
        private const int OB_EOS_MODIFIER_VALUE_EOS_IN = 1;
        private const int OB_EOS_MODIFIER_VALUE_EOS_OR = 2;

        /// <summary>
        /// Same top-bit and low-seven-bit split as the EOS masks, with its own Out, In and Or codes
        /// 0 to 2.
        /// </summary>
        private const int OB_RUNNING_MODIFIER_MASK_ERROR_CODES = 0x80;
        private const int OB_RUNNING_MODIFIER_MASK_VALUE = 0x7F;
        private const int OB_RUNNING_MODIFIER_VALUE_RUNNING_OUT = 0;
        private const int OB_RUNNING_MODIFIER_VALUE_RUNNING_IN = 1;
        private const int OB_RUNNING_MODIFIER_VALUE_RUNNING_OR = 2;

        private const int OB_APP_FB_MODIFIER_VALUE_1 = 0;
        private const int OB_APP_FB_MODIFIER_VALUE_2 = 1;
        private const int OB_APP_FB_MODIFIER_VALUE_3 = 2;
        private const int OB_APP_FB_MODIFIER_VALUE_4 = 3;

        /// <summary>
        /// Device the Save methods write through; determineSupportedValueSelects also reads its
        /// MemoryLayoutVersion each time the hardware type is set.
        /// </summary>
        private ICv2Actuator actuator;
        /// <summary>
        /// Allowed codes for each level; each list is cleared and refilled from scratch, and the
        /// setters use element 0 as the fallback, so an empty list makes that fallback throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private List<int> supportedHardwareTypes = new List<int>();
        private List<int> supportedValueSelects = new List<int>(); 
        private List<int> supportedModifiers = new List<int>();
        
        /// <summary>
        /// Order matters here: the capability must be decoded before SetHardwareType because its
        /// fallback reads supportedHardwareTypes, and the hardware type must be set before the
        /// value select because the value select list is built from HardwareType.
        /// </summary>
        public UserPort(ICv2Actuator actuator, int id, int capability, int configuredHardwareType, int configuredValueSelect, int configuredModifier)
        {
            this.actuator = actuator;
            this.Id = id;

            // The device encodes inversion as the sign of the value select, so for example -71
            // gives IsInverted true and ConfiguredValueSelect 71.
            IsInverted = configuredValueSelect < 0;
            
            ConfiguredHardwareType = configuredHardwareType;
            // Stored positive so it matches the positive codes held in the supported lists.
            ConfiguredValueSelect = Math.Abs(configuredValueSelect);
            ConfiguredModifier = configuredModifier;

            determineSupportedHardwareTypes(capability);

            // Inside SetHardwareType the value select is revalidated while it is still 0, so any
            // non-disabled type briefly takes its first allowed code; the next line then replaces
            // it with the configured one.
            SetHardwareType(configuredHardwareType);
            SetValueSelect(ConfiguredValueSelect);
            // Only the Hall and EOS selects have a modifier list, and SetModifier on any other
            // select would index an empty list, which this guard prevents.
            if (SupportsModifiers)
            {
                determineSupportedModifers();
                SetModifier(ConfiguredModifier);
            }
        }

        /// <summary>
        /// True exactly for the two value selects for which determineSupportedModifers fills in
        /// codes and GenerateModifierMap returns labels.
        /// </summary>
        public bool SupportsModifiers { get { return ValueSelect == VALUE_SELECT_OB_HALL || ValueSelect == VALUE_SELECT_OB_EOS; } }

        /// <summary>
        /// An unsupported code falls back to the lowest set capability bit, e.g. capability 0xA9
        /// (bits 0, 3, 5, 7) and a request for 2 gives 0, Disabled.
        /// </summary>
        public void SetHardwareType(int hardwareType)
        {
            if (isHardwareTypeSupported(hardwareType))
            {
                this.HardwareType = hardwareType;
            }
            else
            {
                this.HardwareType = supportedHardwareTypes[0];
            }
            determineSupportedValueSelects();
            // Rebuilding the value select list alone could leave ValueSelect outside it;
            // revalidating it also refreshes supportedModifiers for the resulting select.
            SetValueSelect(ValueSelect);  // needed to reload supported modifiers
        }

        /// <summary>
        /// Falls back to the first allowed select of the current hardware type, e.g. on layout 6
        /// with hardware type 7 a request for 12 yields 5, EOS, which then makes the EOS modifiers
        /// available.
        /// </summary>
        public void SetValueSelect(int valueSelect)
        {
            if (isValueSelectSupported(valueSelect))
            {
                this.ValueSelect = valueSelect;
            }
            else
            {
                this.ValueSelect = supportedValueSelects[0];
            }
            // Refreshes supportedModifiers for the new select but leaves Modifier itself
            // unchanged; a caller that needs a matching modifier must call SetModifier afterwards.
            determineSupportedModifers();
        }

        /// <summary>
        /// Precondition: SupportsModifiers must be true, since otherwise supportedModifiers is
        /// empty and the fallback index throws; an unlisted code such as 7 falls back to 0, the
        /// first modifier.
        /// </summary>
        public void SetModifier(int modifier)
        {
            if (isModifierSupported(modifier))
            {
                this.Modifier = modifier;
            }
            else
            {
                this.Modifier = supportedModifiers[0];
            }
        }

        /// <summary>
        /// Writes the working hardware type to the actuator; the lambda passed to SetParameterValue
        /// receives a bool telling whether the write succeeded.
        /// </summary>
        public void SaveHardwareType(Action<bool> callback)
        {
            actuator.SetParameterValue(result =>
            {
                if (result)
                {
                    // Updated only on success, so after a failed write ConfiguredHardwareType
                    // still holds the last value known to be on the device.
                    ConfiguredHardwareType = HardwareType;
                }
                // The caller's callback runs before the progress report and receives the result
                // whether or not the write succeeded.
                callback(result);
                DialogManager.Instance.ReportProgress($"USER_PORT_{Id + 1}_HW_TYPE_SELECTION", result);
            }, $"USER_PORT_{Id + 1}_HW_TYPE_SELECTION", HardwareType, -1);
        }

        /// <summary>
        /// The two branches differ only in the value written: with IsInverted set, ValueSelect 70
        /// is sent as -70, the same sign convention the constructor decodes.
        /// </summary>
        public void SaveValueSelect(Action<bool> callback)
        {
            if (IsInverted)
            {
                actuator.SetParameterValue(result =>
                {
                    if (result)
                    {
                        // ConfiguredValueSelect keeps the positive code even though the negated
                        // form was written; inversion is carried by IsInverted.
                        ConfiguredValueSelect = ValueSelect;
                    }
                    callback(result);
                    DialogManager.Instance.ReportProgress($"USER_PORT_{Id + 1}_VALUE_SELECTION", result);
                }, $"USER_PORT_{Id + 1}_VALUE_SELECTION", -ValueSelect, -1);
            }
            else
            {
                actuator.SetParameterValue(result =>
                {
                    if (result)
                    {
                        ConfiguredValueSelect = ValueSelect;
                    }
                    callback(result);
                    DialogManager.Instance.ReportProgress($"USER_PORT_{Id + 1}_VALUE_SELECTION", result);
                }, $"USER_PORT_{Id + 1}_VALUE_SELECTION", ValueSelect, -1);
            }
        }

        /// <summary>
        /// Writes the working Modifier under the USER_PORT_n_VALUE_MODIFIER parameter, with the
        /// same success-only update and callback order as SaveHardwareType.
        /// </summary>
        public void SaveModifier(Action<bool> callback)
        {
            actuator.SetParameterValue(result =>
            {
                if (result)
                {
                    ConfiguredModifier = Modifier;
                }
                callback(result);
                DialogManager.Instance.ReportProgress($"USER_PORT_{Id + 1}_VALUE_MODIFIER", result);
            }, $"USER_PORT_{Id + 1}_VALUE_MODIFIER", Modifier, -1);
        }

        /// <summary>
        /// Pairs each allowed hardware type with its label from ALL_HARDWARE_TYPES_MAP; capability
        /// 0xA9 gives entries for 0, 3, 5 and 7.
        /// </summary>
        public Dictionary<int, string> GenerateHardwareTypeMap()
        {
            Dictionary<int, string> map = new Dictionary<int, string>();
            for (int i = 0; i < supportedHardwareTypes.Count; i++)
            {
                map.Add(supportedHardwareTypes[i], ALL_HARDWARE_TYPES_MAP[supportedHardwareTypes[i]]);
            }
            return map;
        }

        /// <summary>
        /// Built from the list for the current HardwareType, so call it after SetHardwareType to
        /// get the selects of the new type.
        /// </summary>
        public Dictionary<int, string> GenerateValueSelectMap()
        {
            Dictionary<int, string> map = new Dictionary<int, string>();
            for (int i = 0; i < supportedValueSelects.Count; i++)
            {
                map.Add(supportedValueSelects[i], ALL_VALUE_SELECTS_MAP[supportedValueSelects[i]]);
            }
            return map;
        }

        /// <summary>
        /// Builds labels straight from ValueSelect rather than from supportedModifiers, with the
        /// same three codes per case; any select other than Hall or EOS yields an empty map.
        /// </summary>
        public Dictionary<int, string> GenerateModifierMap()
        {
            Dictionary<int, string> map = new Dictionary<int, string>();
            if (ValueSelect == VALUE_SELECT_OB_HALL)
            {
                map.Add(OB_HALL_MODIFIER_VALUE_HALL_A, "Hall A");
                map.Add(OB_HALL_MODIFIER_VALUE_HALL_B, "Hall B");
                map.Add(OB_HALL_MODIFIER_VALUE_HALL_XOR, "Xor");
            }
            else if (ValueSelect == VALUE_SELECT_OB_EOS)
            {
                map.Add(OB_EOS_MODIFIER_VALUE_EOS_OUT, "Out");
                map.Add(OB_EOS_MODIFIER_VALUE_EOS_IN, "In");
                map.Add(OB_EOS_MODIFIER_VALUE_EOS_OR, "Or");
            }
            return map;
        }

        /// <summary>
        /// Only bits 0 to 7 of capability are examined, one per hardware type code; higher bits are
        /// ignored, and a capability with none of these bits set leaves the list empty.
        /// </summary>
        private void determineSupportedHardwareTypes(int capability)
        {
            supportedHardwareTypes.Clear();
            // fill supported hardware types according to provided HARDWARE_TYPE_CAPABILITY
            for (int i = 0; i < 8; i++)
            {
                // example comparison for HARDWARE_TYPE_IN_DIFF_CURRENT:
                // (10101001 & (1<<1)) != 0
                // (10101001 & (00000010)
                // (00000000) == 0 - hw type not supported
                if ((capability & (1 << i)) != 0)
                {
                    // Bit index equals hardware type code, so the list is in ascending code order
                    // and its first element is the lowest set bit.
                    supportedHardwareTypes.Add(i);
                }
            }
        }

        /// <summary>
        /// Called from SetHardwareType, so it always works from the HardwareType just assigned.
        /// </summary>
        private void determineSupportedValueSelects()
        {
            supportedValueSelects.Clear();
            // Memory layout 6 offers each hardware type a fixed subset, and other layouts offer
            // every value select of the type. Disabled maps only to Disabled.
            if (actuator.MemoryLayoutVersion == 6)
            {
                // Layout 6 limits input types to Run Out and Run In (70, 71), the differential
                // output types to Position (50) and the binary output to EOS (5).
                if (HardwareType == HARDWARE_TYPE_IN_DIFF_CURRENT ||
                    HardwareType == HARDWARE_TYPE_IN_DIFF_VOLTAGE ||
                    HardwareType == HARDWARE_TYPE_IN_SE_VOLTAGE ||
                    HardwareType == HARDWARE_TYPE_IN_SE_PWM)
                {
                    supportedValueSelects.AddRange(new List<int> { VALUE_SELECT_IB_RUN_OUT, VALUE_SELECT_IB_RUN_IN });
                }
                else if (HardwareType == HARDWARE_TYPE_OUT_DIFF_CURRENT ||
                    HardwareType == HARDWARE_TYPE_OUT_DIFF_VOLTAGE)
                {
                    supportedValueSelects.AddRange(new List<int> { VALUE_SELECT_OA_POSITION });
                }
                else if (HardwareType == HARDWARE_TYPE_OUT_SE_BINARY)
                {
                    supportedValueSelects.AddRange(new List<int> { VALUE_SELECT_OB_EOS });
                }
                else if (HardwareType == DISABLED)
                {
                    supportedValueSelects.Add(DISABLED);
                }
            }
            else
            {
                supportAll();
            }
        }

        /// <summary>
        /// Clears first so that a select without modifiers leaves the list empty instead of keeping
        /// the codes of the previous select.
        /// </summary>
        private void determineSupportedModifers()
        {
            supportedModifiers.Clear();
            if (ValueSelect == VALUE_SELECT_OB_HALL)
            {
                supportedModifiers.Add(OB_HALL_MODIFIER_VALUE_HALL_A);
                supportedModifiers.Add(OB_HALL_MODIFIER_VALUE_HALL_B);
                supportedModifiers.Add(OB_HALL_MODIFIER_VALUE_HALL_XOR);
            }
            else if (ValueSelect == VALUE_SELECT_OB_EOS)
            {
                supportedModifiers.Add(OB_EOS_MODIFIER_VALUE_EOS_OUT);
                supportedModifiers.Add(OB_EOS_MODIFIER_VALUE_EOS_IN);
                supportedModifiers.Add(OB_EOS_MODIFIER_VALUE_EOS_OR);
            }
        }

        /// <summary>
        /// Plain membership tests against the lists built above; a false result makes the caller
        /// fall back to element 0.
        /// </summary>
        private bool isHardwareTypeSupported(int hardwareType)
        {
            return supportedHardwareTypes.Contains(hardwareType);
        }

        /// <summary>
        /// Tests the absolute value, so a negative code passes when its positive form is allowed.
        /// </summary>
        private bool isValueSelectSupported(int valueSelect)
        {
            return supportedValueSelects.Contains(Math.Abs(valueSelect));
        }

        private bool isModifierSupported(int modifier)
        {
            return supportedModifiers.Contains(modifier);
        }

        /// <summary>
        /// Orders ports by ascending Id; other must not be null because other.Id is read directly.
        /// </summary>
        public int CompareTo(UserPort other)
        {
            if(this.Id == other.Id)
            {
                return 0;
            }
            else if(this.Id > other.Id)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }



        /// <summary>
        /// Adds to supportedValueSelects without clearing it, relying on
        /// determineSupportedValueSelects having just cleared it.
        /// </summary>
        private void supportAll()
        {
            // Disabled hardware gets only the Disabled select; every other branch adds its group
            // in ascending code order, so its first entry is the fallback SetValueSelect uses.
            if (HardwareType == DISABLED)
            {
                supportedValueSelects.Add(DISABLED);
            }
            else if (HardwareType == HARDWARE_TYPE_IN_DIFF_CURRENT ||
                HardwareType == HARDWARE_TYPE_IN_DIFF_VOLTAGE ||
                HardwareType == HARDWARE_TYPE_IN_SE_VOLTAGE ||
                HardwareType == HARDWARE_TYPE_IN_SE_PWM)
            {
                // For any input hardware type the fallback is Run Out (70), the first code added.
                supportedValueSelects.Add(VALUE_SELECT_IB_RUN_OUT);
                supportedValueSelects.Add(VALUE_SELECT_IB_RUN_IN);
                supportedValueSelects.Add(VALUE_SELECT_IB_RUN_ALTERNATING);
                supportedValueSelects.Add(VALUE_SELECT_IB_RUN_ALTERNATING_EOS_TO_EOS);
                supportedValueSelects.Add(VALUE_SELECT_IB_IMPULSE_RUN_OUT);
                supportedValueSelects.Add(VALUE_SELECT_IB_IMPULSE_RUN_IN);
                supportedValueSelects.Add(VALUE_SELECT_IB_IMPULSE_RUN_ALTERNATING);
                supportedValueSelects.Add(VALUE_SELECT_IB_IMPULSE_RUN_ALTERNATING_EOS_TO_EOS);
                supportedValueSelects.Add(VALUE_SELECT_IB_STOP);
                supportedValueSelects.Add(VALUE_SELECT_IB_ENABLE);
                supportedValueSelects.Add(VALUE_SELECT_IB_RUN_TO_TARGET_POS_1);
                supportedValueSelects.Add(VALUE_SELECT_IB_IMPULSE_RUN_TO_TARGET_POS_1);
                supportedValueSelects.Add(VALUE_SELECT_IB_RUN_TO_TARGET_POS_2);
                supportedValueSelects.Add(VALUE_SELECT_IB_IMPULSE_RUN_TO_TARGET_POS_2);
                supportedValueSelects.Add(VALUE_SELECT_IB_RUN_TO_TARGET_POS_3);
                supportedValueSelects.Add(VALUE_SELECT_IB_IMPULSE_RUN_TO_TARGET_POS_3);
                supportedValueSelects.Add(VALUE_SELECT_IB_RUN_TO_TARGET_POS_4);
                supportedValueSelects.Add(VALUE_SELECT_IB_IMPULSE_RUN_TO_TARGET_POS_4);
                supportedValueSelects.Add(VALUE_SELECT_IA_PROPORTIONAL_OUT);
                supportedValueSelects.Add(VALUE_SELECT_IA_PROPORTIONAL_IN);
                supportedValueSelects.Add(VALUE_SELECT_IA_PROPORTIONAL_SINGLE_WIRE);
                supportedValueSelects.Add(VALUE_SELECT_IA_SERVO_DRIVE);
                supportedValueSelects.Add(VALUE_SELECT_IA_RUN_TO_LOAD_IN_INCREASES);
                supportedValueSelects.Add(VALUE_SELECT_IA_RUN_TO_LOAD_OUT_INCREASES);
                supportedValueSelects.Add(VALUE_SELECT_IA_RUN_TO_LOAD_IN_INCREASES_AUTO_RETRIGGER);
                supportedValueSelects.Add(VALUE_SELECT_IA_RUN_TO_LOAD_OUT_INCREASES_AUTO_RETRIGGER);
                supportedValueSelects.Add(VALUE_SELECT_IA_SPEED_OUT);
                supportedValueSelects.Add(VALUE_SELECT_IA_SPEED_IN);
                supportedValueSelects.Add(VALUE_SELECT_IA_SPEED_BOTH);
                supportedValueSelects.Add(VALUE_SELECT_IA_CURRENT_OUT);
                supportedValueSelects.Add(VALUE_SELECT_IA_CURRENT_IN);
                supportedValueSelects.Add(VALUE_SELECT_IA_CURRENT_BOTH);
            }
            else if (HardwareType == HARDWARE_TYPE_OUT_DIFF_CURRENT ||
                HardwareType == HARDWARE_TYPE_OUT_DIFF_VOLTAGE)
            {
                // For the two differential output types the fallback is Position (50).
                supportedValueSelects.Add(VALUE_SELECT_OA_POSITION);
                supportedValueSelects.Add(VALUE_SELECT_OA_CURRENT);
                supportedValueSelects.Add(VALUE_SELECT_OA_LOAD);
            }
            else if (HardwareType == HARDWARE_TYPE_OUT_SE_BINARY)
            {
                // For the binary output the fallback is High (1); Hall (4) and EOS (5) here are
                // the only selects that make modifiers available.
                supportedValueSelects.Add(VALUE_SELECT_OB_HIGH);
                supportedValueSelects.Add(VALUE_SELECT_OB_LOW);
                supportedValueSelects.Add(VALUE_SELECT_OB_ERROR_CODES);
                supportedValueSelects.Add(VALUE_SELECT_OB_HALL);
                supportedValueSelects.Add(VALUE_SELECT_OB_EOS);
                supportedValueSelects.Add(VALUE_SELECT_OB_INSIDE_EOS_ZONE);
                supportedValueSelects.Add(VALUE_SELECT_OB_OVER_C_INSIDE_EOS_ZONE);
                supportedValueSelects.Add(VALUE_SELECT_OB_APPLICATION_FEEDBACK);
                supportedValueSelects.Add(VALUE_SELECT_OB_RUN_WIRES_FEEDBACK);
                supportedValueSelects.Add(VALUE_SELECT_OB_ERROR_ACTIVE);
                supportedValueSelects.Add(VALUE_SELECT_OB_LOAD_REACHED);
                supportedValueSelects.Add(VALUE_SELECT_OB_RUNNING);
            }
        }
    }
}
