/*
 * Extends the CAN configuration with a bit-rate parameter, appended after type and address so it
 * becomes a third column.
 */
namespace BusLink2.Buslink2Configuration.Domain {
	public class CanBitRateConfiguration : CanConfiguration {

		public Parameter CanBitRateParameter { get; }

		public CanBitRateConfiguration(Parameter canTypeParameter, RangeParameter canAddressParameter, Parameter canBitRateParameter) : base(canTypeParameter, canAddressParameter) {
			this.CanBitRateParameter = canBitRateParameter;
			Configurables.Add(canBitRateParameter);
		}

	}

}
