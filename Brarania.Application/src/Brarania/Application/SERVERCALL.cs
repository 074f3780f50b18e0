/*
 * COM's answer from IMessageFilter.HandleInComingCall (objidl.h): the call is accepted.
 */
namespace Brarania.Application
{
    public enum SERVERCALL
    {
        SERVERCALL_ISHANDLED = 0
    }
}
