/*
 * Parses an XML description file once, in the constructor, into two lookup tables, each keyed by
 * the value of the first attribute on a register or enumeration element. Register entries hold
 * attribute name/value pairs, while enumeration entries hold pairs made from two attribute values
 * at a time. Attributes of other elements are merged into whichever entry was opened last, because
 * the key and flags carry over from one element to the next. The other methods only read these
 * tables: checkIfEnum follows a register's enum attribute to its table, checkType formats a value
 * by the register's type attribute, and getWordCount converts its byte count into two-byte words.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;


namespace BusLink2.Logic
{
    class CustomerViewXmlReader
    {

        /// <summary>
        /// Register name to that register's attributes, as attribute name to attribute value.
        /// </summary>
        Dictionary<string, Dictionary<string, string>> cfgDic;
        /// <summary>
        /// Enumeration name to pairs built from consecutive attribute values; see the constructor
        /// for which value becomes the key.
        /// </summary>
        Dictionary<string, Dictionary<string, string>> enumDic;

        /// <summary>
        /// Does all parsing here, so both tables are complete once the constructor returns; when
        /// the file does not exist the read loop is skipped and both tables stay empty.
        /// </summary>
        public CustomerViewXmlReader(string filepath)
        {
            cfgDic = new Dictionary<string, Dictionary<string, string>>();
            enumDic = new Dictionary<string, Dictionary<string, string>>();
            using XmlTextReader reader = new XmlTextReader(filepath);
            // With no resolver the reader does not fetch external resources such as DTDs
            // referenced by the file.
            reader.XmlResolver = null;
            // Declared outside the loop on purpose: the key and both flags persist across
            // elements, so a child element's attributes land in the entry of the nearest preceding
            // register or enumeration.
            String key = "";

            bool startOfListEntry = false;
            bool isEnumeration = false;

            if(File.Exists(filepath))
            {
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element: // The node is an Element.
                            if (reader.Name == "register")
                            {
                                startOfListEntry = true;
                                isEnumeration = false;
                            }
                            else if (reader.Name == "enumeration")
                            {
                                startOfListEntry = true;
                                isEnumeration = true;
                            }

                            // Collects this element's attributes before they are merged into the
                            // table for the current key.
                            Dictionary<string, string> doublet = new Dictionary<string, string>();

                            while (reader.MoveToNextAttribute()) // Read the attributes.
                            {
                                // Only the first attribute of a register or enumeration element is
                                // taken as the key; it is not stored as a pair.
                                if (startOfListEntry)
                                {
                                    key = reader.Value;
                                    startOfListEntry = false;
                                }
                                else if (!isEnumeration)
                                {
                                    // Dictionary.Add throws ArgumentException if one element
                                    // repeats an attribute name.
                                    doublet.Add(reader.Name, reader.Value);
                                }
                                else if (isEnumeration)
                                {
                                    // Consumes two attributes per pass: the first value is kept,
                                    // the reader advances, and the second value becomes the key.
                                    // Example: attribute values "0" then "Off" store "Off" mapped
                                    // to "0".
                                    string tempValue = reader.Value;

                                    reader.MoveToNextAttribute();

                                    doublet.Add(reader.Value, tempValue);
                                }
                            }

                            // Elements with no attributes, or seen before any key was set, add
                            // nothing.
                            if (doublet.Count > 0 && key != "")
                            {
                                if (!isEnumeration)
                                {
                                    // A key already present is extended pair by pair, so an
                                    // attribute name repeated under the same key, across elements,
                                    // throws ArgumentException.
                                    if (cfgDic.ContainsKey(key))
                                    {
                                        foreach (var d in doublet)
                                        {
                                            cfgDic[key].Add(d.Key, d.Value);
                                        }
                                    }
                                    else
                                    {
                                        cfgDic.Add(key, doublet);
                                    }
                                }
                                if (isEnumeration)
                                {
                                    if (enumDic.ContainsKey(key))
                                    {
                                        foreach (var d in doublet)
                                        {
                                            enumDic[key].Add(d.Key, d.Value);
                                        }
                                    }
                                    else
                                    {
                                        enumDic.Add(key, doublet);
                                    }
                                }
                            }

                            break;
                        case XmlNodeType.Text:
                            break;
                        case XmlNodeType.EndElement:
                            break;
                    }
                }
            }
            
        }

        /// <summary>
        /// Returns an empty dictionary unless regDic has an "enum" attribute whose value names an
        /// enumeration; the matching entries are copied into a new dictionary.
        /// </summary>
        public Dictionary<String, String> checkIfEnum(Dictionary<string, string> regDic)
        {
            Dictionary<String, String> returnDic = new Dictionary<string, string>();

            foreach (var d in regDic)
            {
                if (d.Key == "enum")
                {
                    foreach (var dicEnum in enumDic)
                    {
                        if (dicEnum.Key == d.Value)
                        {
                            foreach (var entry in dicEnum.Value)
                            {
                                returnDic.Add(entry.Key, entry.Value);
                            }
                        }
                    }
                }
            }

            return returnDic;
        }

        /// <summary>
        /// Only the "type" attribute drives the result; without it, or when an "ascii" value does
        /// not parse, valueConverted stays "".
        /// </summary>
        public void checkType(Dictionary<string, string> regDic, out string valueConverted, object valueToConvert, string existingValue)
        {

            valueConverted = "";

            foreach (var d in regDic)
            {
                if (d.Key == "type")
                {
                    if(d.Value == "decimal")
                    {                        
                        int highWord, lowWord  = 0;

                        //Parsing the existing values to see which ones are usable
                        if ((int.TryParse(existingValue, out lowWord)) && (int.TryParse(valueToConvert.ToString(), out highWord)))
                        {
                            //Shifting 
                            int? shiftedValues = (highWord << 16 | lowWord);
                            valueConverted = shiftedValues.ToString() ?? "";
                        }
                        else
                        {
                            // If either part fails to parse, the new value is returned on its own,
                            // unshifted.
                            valueConverted = valueToConvert.ToString();
                        }
                    }
                    else if (d.Value == "ascii")
                    {
                        ushort letters;
                        // The ushort's two bytes, in the machine's byte order as BitConverter
                        // gives them, are decoded as UTF-8 and appended to existingValue, so a
                        // string can be built up one word at a time.
                        if (ushort.TryParse(valueToConvert.ToString(), out letters))
                        {
                            byte[] bytes = BitConverter.GetBytes(letters);
                        
                            char[] converted = System.Text.Encoding.UTF8.GetString(bytes).ToCharArray();
                            valueConverted = existingValue + new String(converted);
                        }

                    }
                    else
                    {
                        valueConverted = valueToConvert.ToString();
                    }

                }
            }
        }

        public int getWordCount(Dictionary<string, string> regDic)
        { 
        
            foreach (var d in regDic)
            {
                if (d.Key == "bytes")
                {
                    // Integer division, so "5" bytes gives 2 words; int.Parse throws
                    // FormatException on a non-numeric value.
                    return int.Parse(d.Value) / 2;
                }
            }

            // A register without a "bytes" attribute counts as zero words.
            return 0;
        }

        public Dictionary<string, Dictionary<string, string>> getCfgDic()
        {
            // Returns the table itself, so changes a caller makes are seen by this reader too.
            return cfgDic;
        }

        public Dictionary<string, string> getCfgDicEntry(string key)
        {
            // Throws KeyNotFoundException for an unknown register name.
            return cfgDic[key];
        }

        /// <summary>
        /// Matches on attribute name rather than register name; since attribute names are unique
        /// within a register, each register appears at most once.
        /// </summary>
        public List<KeyValuePair<string, Dictionary<string, string>>> getCfgDicEntryWithKey(string key)
        {
            List<KeyValuePair<string, Dictionary<string, string>>> returnvalue = new List<KeyValuePair<string, Dictionary<string, string>>>();

            foreach (var d in cfgDic)
            {
                foreach (var a in d.Value)
                {
                    if (a.Key == key)
                    {
                        returnvalue.Add(new KeyValuePair<string, Dictionary<string, string>>(d.Key, d.Value));
                    }
                }
            }

            return returnvalue;
        }

        public Dictionary<string, Dictionary<string, string>> getEnumDic()
        {
            return enumDic;
        }

        public Dictionary<string, string> getEnumDicEntry(string key)
        {
            // Throws KeyNotFoundException for an unknown enumeration name.
            return enumDic[key];
        }
    }
}
