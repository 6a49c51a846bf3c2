using System;

namespace AlnoZa.VideoUtils
{
    public static class IntPtrConversion
    {
        /// <summary>The size of a pointer in bytes: 4 in a 32-bit process, 8 in a 64-bit one.</summary>
        public static int PtrSize
        {
            get { return IntPtr.Size; }
        }
    }
}
