namespace Fensanix.Action
{
    /// 사용 가능 사거리 AI 가 알려주는 정보
    public interface IAI4UsableRange
    {
        AActionAgent GetMySelf();
        AActionAgent GetTarget();
        ANewGDR.AData GetSkillData();
        float GetMyRaidus();
        float GetTargetRadius();
        float GetTargetDistance();
    }
}
