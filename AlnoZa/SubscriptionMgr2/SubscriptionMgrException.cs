/*
 * An exception that carries two integer codes, SystemError and CustomError, alongside its message.
 */
using System;

namespace AlnoZa.SubscriptionMgr2
{
    public class SubscriptionMgrException : Exception
    {
        public int SystemError;
        public int CustomError;

        public SubscriptionMgrException(int systemError, int customError, string message)
            : base(message)
        {
            SystemError = systemError;
            CustomError = customError;
        }
    }
}
