// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Event
{
    /// <summary>서버 요청 Event.PackageGoogle ("/Event/PackageGoogle")</summary>
    public class PackageGoogle : BaseData
    {
        /// <summary>
        /// These are the same four values as Package, without build_type; each field keeps its
        /// constructor argument so it can be read later.
        /// </summary>
        public readonly int version;
        public readonly int event_id;
        public readonly int package_id;
        public readonly Torvaria.ServerDataScheme.PurchaseGoogle receipt;

        public PackageGoogle(int _version, int _event_id, int _package_id, Torvaria.ServerDataScheme.PurchaseGoogle _receipt) : base(ID.Event_PackageGoogle)
        {
            version = _version;
            event_id = _event_id;
            package_id = _package_id;
            receipt = _receipt;
            // The four AddField keys match the field names, and the receipt object is passed as
            // one field rather than split into separate keys here.
            AddField("version", _version);
            AddField("event_id", _event_id);
            AddField("package_id", _package_id);
            AddField("receipt", _receipt);
        }
    }
}
