using System;

namespace AlnoZa.Utils
{
    /// <summary>Tells which field of a DliItem changed.</summary>
    public class FieldUpdatedEventArgs : EventArgs
    {
        public FieldUpdatedEventArgs(DliItem.FieldType fieldType)
        {
            FieldType = fieldType;
        }

        public DliItem.FieldType FieldType;
    }
}
