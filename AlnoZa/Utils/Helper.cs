using System;

namespace AlnoZa.Utils
{
    public static class Helper<T>
    {
        /// <summary>The member of enum T named by value; an unknown name throws.</summary>
        public static T StringToEnum(string value)
        {
            return (T)Enum.Parse(typeof(T), value);
        }
    }
}
