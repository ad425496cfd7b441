/*
 * Immutable message broadcast with type Msg.Type.Response that carries a request's network error,
 * its result code, the parsed JSON body and the ID of the request it answers.
 */
using Fensanix;
using LitJson;
using Torvaria.Net.Request;

namespace Torvaria.Msg
{
    public class ResultRequestServer : BaseBroadCaster.AMessage
    {
        public readonly string error;
        public readonly string result;
        public readonly JsonData data;

        public readonly ID requestID;

        public ResultRequestServer(string _e, string _r, JsonData _d, ID _rid) : base(Msg.Type.Response)
        {
            error = _e;
            result = _r;
            data = _d;

            requestID = _rid;
        }
    }
}
