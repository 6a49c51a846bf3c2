using System;

namespace AlnoZa.Utils
{
    public partial class DliItem
    {
        /// <summary>The fields a view of the item shows, named in FieldUpdatedEventHandler.</summary>
        public enum FieldType
        {
            Title, Duration, EstimatedSize, State, Checked, CheckedVideoCount, Enabled
        }

        private bool enabled = true;

        /// <summary>Raised with the field that changed, so the views that show the item can follow it.</summary>
        public event EventHandler<FieldUpdatedEventArgs> FieldUpdatedEventHandler;

        /// <summary>False locks the item's check: the user can no longer tick or untick it.</summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled == value)
                {
                    return;
                }
                enabled = value;
                NotifyFieldUpdated(FieldType.Enabled);
            }
        }

        /// <summary>True while the engine is still reading the item, so its videos cannot be changed or sorted yet.</summary>
        public bool IsBusy
        {
            get { return State == ItemState.Opening; }
        }

        /// <summary>Raises FieldUpdatedEventHandler for the field that changed.</summary>
        public void NotifyFieldUpdated(FieldType fieldType)
        {
            EventHandler<FieldUpdatedEventArgs> handler = FieldUpdatedEventHandler;
            if (handler != null)
            {
                handler(this, new FieldUpdatedEventArgs(fieldType));
            }
        }
    }
}
