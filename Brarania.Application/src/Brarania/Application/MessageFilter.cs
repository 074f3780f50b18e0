/*
 * Answers COM's message-filter callbacks: every incoming call is accepted and logged, and messages
 * pending during an outgoing call are left unprocessed.
 */
using System;
using System.Windows.Threading;

namespace Brarania.Application
{
    public class MessageFilter : IMessageFilter
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(MessageFilter));

        int IMessageFilter.HandleInComingCall(int dwCallType, IntPtr hTaskCaller, int dwTickCount, IntPtr lpInterfaceInfo)
        {
            Log.Info("MessageFilter::HandleInComingCall was called.");
            return (int)SERVERCALL.SERVERCALL_ISHANDLED;
        }

        int IMessageFilter.RetryRejectedCall(IntPtr hTaskCallee, int dwTickCount, int dwRejectType)
        {
            Log.Info("MessageFilter::RetryRejectedCall was called.");
            // A return of 100 or more tells COM to wait that many milliseconds and then retry the
            // rejected call.
            return 1000;
        }

        int IMessageFilter.MessagePending(IntPtr hTaskCallee, int dwTickCount, int dwPendingType)
        {
            return (int)PENDINGMSG.PENDINGMSG_WAITNOPROCESS;
        }
    }
}
