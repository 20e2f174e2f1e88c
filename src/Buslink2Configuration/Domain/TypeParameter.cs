/*
 * Presents an integer parameter as named types. The allowed values are the map's keys, and the
 * display strings look the value up, showing "N/A" for unmapped values. Setting a name selects its
 * key.
 */
using BusLink2.Logic;
using System.Collections.Generic;
using System.Linq;

namespace BusLink2.Buslink2Configuration.Domain
{
    public class TypeParameter : SpecificValuesParameter
    {
        private readonly Dictionary<int, string> typeMap;

        public override string ValueString {
            get {
                return typeMap.ContainsKey(Value) ?
                    typeMap[Value] :
                    "N/A";
            }
        }

        public override string UnappliedValueString {
            get {
                return typeMap.ContainsKey(UnappliedValue) ?
                    typeMap[UnappliedValue] :
                    "N/A";
            }
            set {
                // Unknown names are ignored and leave the unapplied value unchanged; if names
                // repeat, the first matching key in enumeration order wins.
                if(typeMap.ContainsValue(value)) {
                    UnappliedValue = typeMap.First(kvp => kvp.Value.Equals(value)).Key;
                }
            }
        }

        public List<string> Types => typeMap.Values.ToList();

        public TypeParameter(string name, IConfigurationValue configurationValue, Dictionary<int, string> typeMap) :
            base(name, configurationValue, typeMap.Keys.ToList())
        {
            this.typeMap = typeMap;
        }
    }
}
