namespace AlnoZa.Utils
{
    public static partial class VssHelpers
    {
        private static readonly uint[] DRStandards = { 4320, 2160, 1440, 1080, 720, 480, 360, 240, 144 };

        /// <summary>
        /// The resolution standard (its line count: 1080, 720, ...) that a frame height reaches;
        /// 0 for an unknown height or one below the smallest standard.
        /// </summary>
        public static uint GetDRStandard(uint height)
        {
            foreach (uint standard in DRStandards)
            {
                if (height >= standard)
                {
                    return standard;
                }
            }
            return 0;
        }
    }
}
