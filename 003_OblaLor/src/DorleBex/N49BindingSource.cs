/*
 * A BindingSource that can mute its standard list, position, current-item and data-source
 * notifications through one flag. It also adds its own event that reports the position. Position
 * changes made through this type are applied with notifications muted, then reported once through
 * that event.
 */
namespace DorleBex
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    internal class N49BindingSource : BindingSource
    {
        public event OnPositionChanging PositionChanging;

        public bool FireEvents
        {
            get
            {
                return this.mFireEvents;
            }
            set
            {
                this.mFireEvents = value;
            }
        }

        /// <summary>
        /// This hides the base property rather than overriding it, so setting Position through a
        /// BindingSource reference skips this logic.
        /// </summary>
        public new int Position
        {
            get
            {
                return base.Position;
            }
            set
            {
                if (base.Position != value)
                {
                    bool fireEvents = this.FireEvents;
                    // The base setter raises CurrentItemChanged, which would call
                    // RaisePositionChanging; muting here keeps that nested call silent.
                    this.FireEvents = false;
                    base.Position = value;
                    this.FireEvents = fireEvents;
                    // Runs after the flag is restored, so a move from 2 to 5 reports 5 once,
                    // unless events were already off.
                    this.RaisePositionChanging();
                }
            }
        }

        protected override void OnListChanged(ListChangedEventArgs e)
        {
            if (this.FireEvents)
            {
                base.OnListChanged(e);
            }
        }

        protected override void OnPositionChanged(EventArgs e)
        {
            if (this.FireEvents)
            {
                base.OnPositionChanged(e);
            }
        }

        protected override void OnCurrentItemChanged(EventArgs e)
        {
            if (this.FireEvents)
            {
                base.OnCurrentItemChanged(e);
            }
            // Called even when the flag is off, but RaisePositionChanging checks the flag itself.
            this.RaisePositionChanging();
        }

        public void RaisePositionChanging()
        {
            if (this.mFireEvents && (this.PositionChanging != null))
            {
                this.PositionChanging(base.Position);
            }
        }

        protected override void OnCurrentChanged(EventArgs e)
        {
            if (this.FireEvents)
            {
                base.OnCurrentChanged(e);
            }
        }

        protected override void OnDataSourceChanged(EventArgs e)
        {
            if (this.FireEvents)
            {
                base.OnDataSourceChanged(e);
            }
        }

        private bool mFireEvents = true;

        public delegate void OnPositionChanging(int newPosition);
    }
}
