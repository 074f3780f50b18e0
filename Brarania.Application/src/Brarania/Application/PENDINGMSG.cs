/*
 * COM's answer from IMessageFilter.MessagePending (objidl.h): keep waiting for the call's reply and
 * leave the pending message unprocessed.
 */
namespace Brarania.Application
{
    public enum PENDINGMSG
    {
        PENDINGMSG_WAITNOPROCESS = 1
    }
}
