/*
 * Views an actuator with no editable parameters; import, summary reload and initialization all do
 * nothing.
 */
using BusLink2.Logic;

namespace BusLink2.View
{
    public partial class IOLinkView
    {
        public IOLinkView()
        {
            InitializeComponent();
        }

        public override void Import(Configuration configuration)
        {
        }

        public override void ReloadSummary()
        {
        }

        protected override void Initialize()
        {
        }
    }
}
