// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Event
{
    /// <summary>서버 요청 Event.Package ("/Event/Package")</summary>
    public class Package : BaseData
    {
        /// <summary>
        /// Each readonly field keeps the constructor argument of the same name, so the caller can
        /// read back what this request holds; the values cannot change after construction.
        /// </summary>
        public readonly int version;
        public readonly int event_id;
        public readonly int package_id;
        public readonly Torvaria.ServerDataScheme.PurchaseGoogle receipt;
        public readonly string build_type;

        public Package(int _version, int _event_id, int _package_id, Torvaria.ServerDataScheme.PurchaseGoogle _receipt, string _build_type) : base(ID.Event_Package)
        {
            version = _version;
            event_id = _event_id;
            package_id = _package_id;
            receipt = _receipt;
            build_type = _build_type;
            // The AddField keys are spelled exactly like the fields, following the naming rule
            // shared with the server; build_type is the one key this request adds beyond
            // PackageGoogle.
            AddField("version", _version);
            AddField("event_id", _event_id);
            AddField("package_id", _package_id);
            AddField("receipt", _receipt);
            AddField("build_type", _build_type);
        }
    }
}
