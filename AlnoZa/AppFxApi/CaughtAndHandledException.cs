using System;

namespace AlnoZa.AppFxApi
{
    /// <summary>An error that was already shown to the user; whoever catches it only stops quietly.</summary>
    public class CaughtAndHandledException : Exception
    {
    }
}
