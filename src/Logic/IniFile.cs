using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace BusLink2.Logic
{
    /// <summary>
    /// Provides file access to .ini files
    /// </summary>
    public class IniFile
    {
        #region Private fields

        /// <summary>
        /// The default buffer size
        /// </summary>
        private const uint g_bufferSize = 100000;

        /// <summary>
        /// The default builder size
        /// </summary>
        private const uint g_builderSize = 255;

        /// <summary>
        /// The path to the ini file
        /// </summary>
        private string m_path;

        #endregion

        #region P/Invoke

        /// <summary>
        /// Writes a value to an ini file. Win32 API.
        /// </summary>
        /// <param name="section">Section of the ini file to write a value to</param>
        /// <param name="key">Which variable to write the value to</param>
        /// <param name="val">The value to write to the ini file</param>
        /// <param name="filePath">Path to the ini file</param>
        /// <returns>Returns non-zero if successful, allows return value to be ignored</returns>
        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString", SetLastError = true)]
        private extern static int WritePrivateProfileString(string section, string key, string val, string filePath);

        /// <summary>
        /// Reads a value from the ini file. Win32 API.
        /// </summary>
        /// <param name="section">Section of the ini file to write a value to</param>
        /// <param name="key">Which variable to write the value to</param>
        /// <param name="def">The default value if the section and key is not found</param>
        /// <param name="retVal">Output buffer to be filled with the contents of the variable</param>
        /// <param name="size">Size of the buffer</param>
        /// <param name="filePath">Path to the ini file</param>
        /// <returns></returns>
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private extern static int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// Reads the section names from the ini file. Win32 API.
        /// </summary>
        /// <param name="lpszReturnBuffer">Output buffer to be filled with the contents of the variable</param>
        /// <param name="nSize">Size of the buffer</param>
        /// <param name="lpFileName">Path to the ini file</param>
        /// <returns></returns>
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileSectionNames")]
        private extern static int GetPrivateProfileSectionNames(byte[] lpszReturnBuffer, int nSize, string lpFileName);

        /// <summary>
        /// Copies keys and values from a section of the ini file to an array of strings. Win32 API.
        /// </summary>
        /// <param name="lpAppName">Name of the section</param>
        /// <param name="lpReturnedString">Output buffer to be filled with the contents of the variable</param>
        /// <param name="nSize">Size of the buffer</param>
        /// <param name="lpFileName">Path to the ini file</param>
        /// <returns></returns>
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileSection")]
        private extern static int GetPrivateProfileSection(string lpAppName, byte[] lpReturnedString, int nSize, string lpFileName);

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes the class
        /// </summary>
        /// <param name="iniPath">The file path to the .ini</param>
        /// <param name="type">Type of ini entity</param>
        /// <exception cref="System.IO.FileNotFoundException">Throws if the ini file is not found</exception>
        public IniFile(string iniPath, IniType type)
        {
            // Both types resolve to the same path. An IniType value outside the two cases leaves
            // m_path null, and File.Exists(null) is false, so the constructor then throws
            // FileNotFoundException.
            switch (type)
            {
                case IniType.PARAMETER:
                    m_path = iniPath;
                    break;
                case IniType.CONFIGURATION:
                    m_path= iniPath;
                    break;
            }

            // This is checked only at construction, so the readers check again. setValue does not
            // check and goes straight to the Win32 call.
            if (!File.Exists(m_path))
                throw new FileNotFoundException();
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Returns the names of all sections in the ini file
        /// </summary>
        /// <returns>List of section names</returns>
        public string[] getSectionNames()
        {
            if (!File.Exists(m_path))
                throw new FileNotFoundException("INI file does not exist", m_path);

            byte[] buffer = new byte[g_bufferSize];

            // The API returns the buffer size minus 2 when the list was truncated, so that value
            // is treated as overflow rather than as a partial list.
            if (GetPrivateProfileSectionNames(buffer, buffer.Length, m_path) == buffer.Length - 2)
                throw new InternalBufferOverflowException("Buffer is too small for section names");

            // Names are separated by single nulls and end with a double null, e.g. "A\0B\0\0"
            // gives ["A","B"]. The bytes are decoded as ASCII, so non-ASCII names do not survive.
            string[] sections = Encoding.ASCII.GetString(buffer).TrimEnd('\0').Split('\0');

            // An empty file leaves one empty string after the split, and this maps it to an empty
            // array.
            if (sections.Length == 1 && sections[0].Length == 0)
                return new string[] { };

            return sections;
        }

        /// <summary>
        /// Returns the keys and values of a section in the ini file
        /// </summary>
        /// <param name="section">Name of the section</param>
        /// <returns>List of name=value strings</returns>
        public string[] getSection(string section)
        {
            if (!File.Exists(m_path))
                throw new FileNotFoundException("INI file does not exist", m_path);

            if (section == null)
                throw new ArgumentNullException("section");

            byte[] buffer = new byte[g_bufferSize];

            // This uses the same truncation signal as the section names.
            if (GetPrivateProfileSection(section, buffer, buffer.Length, m_path) == buffer.Length - 2)
                throw new InternalBufferOverflowException("Buffer is too small for section data");

            // Each entry comes back as a "key=value" string, and it is not split further here.
            string[] data = Encoding.ASCII.GetString(buffer).TrimEnd('\0').Split('\0');

            if (data.Length == 1 && data[0].Length == 0)
                return new string[] { };

            return data;
        }

        /// <summary> Sets a new value in the ini file </summary>
        /// <param name="section">The name of the section</param>
        /// <param name="key">The name of the variable to set</param>
        /// <param name="value">The new value for the variable</param>
        public void setValue(string section, string key, object value)
        {
            if (section == null)
                throw new ArgumentNullException("section");

            if (key == null)
                throw new ArgumentNullException("key");

            if (value == null)
                throw new ArgumentNullException("value");

            // ToString uses the current culture, and getValue converts with the current culture
            // too, so a number written under one culture may not parse under another.
            string val = value.ToString();

            // A zero return means failure, and the system error text goes into the exception
            // message.
            if (WritePrivateProfileString(section, key, val, m_path) == 0)
            {
                string message = new Win32Exception(Marshal.GetLastWin32Error()).Message;
                throw new InvalidOperationException(string.Format("Unable to write value to INI file. {0}", message));
            }
        }

        /// <summary>
        /// Gets a value from the ini file
        /// </summary>
        /// <typeparam name="T">The type of the value</typeparam>
        /// <param name="section">The section the variable resides in</param>
        /// <param name="key">The name of the variable to get</param>
        /// <returns>The value the variable contains, with the requested type</returns>
        public T getValue<T>(string section, string key)
        {
            if (!File.Exists(m_path))
                throw new FileNotFoundException("INI file does not exist", m_path);

            if (section == null)
                throw new ArgumentNullException("section");

            if (key == null)
                throw new ArgumentNullException("key");

            // Values longer than the 255-character capacity are cut off by the API, which then
            // returns the capacity less one, and that is reported as an overflow.
            StringBuilder builder = new StringBuilder((int)g_builderSize);

            // The default of "" makes a missing key and an empty value indistinguishable.
            int result = GetPrivateProfileString(section, key, "", builder, builder.Capacity, m_path);
            if (result == builder.Capacity - 1 || result == builder.Capacity - 2)
                throw new InternalBufferOverflowException("Buffer is too small for value");

            string value = builder.ToString();
            // So both cases return default(T), which is 0, false, or null for string.
            if (value.Length == 0)
                return default(T);

            // Only these six types are supported, and any other throws InvalidCastException.
            // Malformed text throws from Convert, e.g. "abc" requested as Int32.
            switch (Type.GetTypeCode(typeof(T)))
            {
                // This accepts only "true" or "false" in any case, so "1" or "yes" throw
                // FormatException.
                case TypeCode.Boolean:
                    return (T)(object)Convert.ToBoolean(value);
                case TypeCode.Int32:
                    return (T)(object)Convert.ToInt32(value);
                case TypeCode.UInt32:
                    return (T)(object)Convert.ToUInt32(value);
                case TypeCode.Single:
                    return (T)(object)Convert.ToSingle(value);
                case TypeCode.Double:
                    return (T)(object)Convert.ToDouble(value);
                case TypeCode.String:
                    return (T)(object)value;
                default:
                    throw new InvalidCastException("Type is not supported");
            }
        }

        #endregion
    }
}
