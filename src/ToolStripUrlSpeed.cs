/*
 * Hosts a UrlSpeed control so it can sit on a ToolStrip, and exposes the hosted instance through
 * UrlSpeedControl. The event subscription overrides only defer to the base class.
 */
using System.Windows.Forms;

namespace SignIn
{
    public class ToolStripUrlSpeed : ToolStripControlHost
    {
        public ToolStripUrlSpeed()
            : base(new UrlSpeed())
        { }

        public UrlSpeed UrlSpeedControl
        {
            // Returns null if the hosted control is not a UrlSpeed.
            get { return Control as UrlSpeed; }
        }

        protected override void OnSubscribeControlEvents(Control c)
        {
            base.OnSubscribeControlEvents(c);
        }

        protected override void OnUnsubscribeControlEvents(Control c)
        {
            base.OnUnsubscribeControlEvents(c);
        }

        public event DateRangeEventHandler DateChanged;
        /// <summary>
        /// Re-raises the event with this host as the sender.
        /// </summary>
        private void OnDateChanged(object sender, DateRangeEventArgs e)
        {
            if (DateChanged != null)
            {
                DateChanged(this, e);
            }
        }// OnDateChanged end.
    }// ToolStripUrlSpeed end..
} // SignIn end ---->>>
