/*
 * Supplies AData entries, either default or by index, with a success callback.
 */
using static Fensanix.ANewGDR;

namespace Fensanix.Action
{
    public interface IDefaultActionDatas
    {
        AData GetData();
        AData GetData(int _index);
        void OnSucceed(AData _skillData);
    }
}
