/*
 * Shows the stored activate feedback type as a LIN node number, and raises the stored value's
 * property changes again under the same names.
 */
using System.ComponentModel;

namespace BusLink2.Buslink2Configuration.Domain {
	public class LinNodeConfigurationValue : ObservableObject, IConfigurationValue {

		// The activate feedback type for a LIN node is 15 plus the LIN node;
		// values below the offset are shown as LIN node 1

		private const int LIN_FEEDBACK_OFFSET = 15;

		private readonly ConfigurationValue actFeedbackTypeValue;

		public int Value { get { return getLinNode(actFeedbackTypeValue.Value); } }

		public int UnappliedValue {
			get { return getLinNode(actFeedbackTypeValue.UnappliedValue); }
			set { actFeedbackTypeValue.UnappliedValue = getActFeedbackType(value); }
		}

		public LinNodeConfigurationValue(ConfigurationValue actFeedbackTypeValue) {
			this.actFeedbackTypeValue = actFeedbackTypeValue;
			actFeedbackTypeValue.PropertyChanged += actFeedbackTypePropertyChange;
		}

		private void actFeedbackTypePropertyChange(object sender, PropertyChangedEventArgs args) {
			onPropertyChanged(args.PropertyName);
		}

		/// <summary>
		/// Example: a stored 17 shows as node 2, a stored 15 as node 0, and a stored 3 as node 1.
		/// </summary>
		private int getLinNode(int actFeedbackType) {
			int linNode = actFeedbackType;
			if (linNode >= LIN_FEEDBACK_OFFSET) {
				linNode -= LIN_FEEDBACK_OFFSET;
			} else {
				linNode = 1;
			}
			return linNode;
		}

		/// <summary>
		/// There is no bounds check. Node 1 stores 16, so a stored 3 that shows as node 1 becomes
		/// 16 once it is set back.
		/// </summary>
		private int getActFeedbackType(int linNode) {
			return linNode + LIN_FEEDBACK_OFFSET;
		}
	}
}
