/*
 * Broadcast message of type Msg.Type.Request that wraps the BaseData of a request to send.
 */
using Fensanix;
using Torvaria.Net.Request;

namespace Torvaria.Msg
{
    public class RequestServer : BaseBroadCaster.AMessage
    {
        public readonly BaseData reqData;

        public RequestServer(BaseData _reqData) : base(Msg.Type.Request)
        {
            reqData = _reqData;
        }
    }
}
