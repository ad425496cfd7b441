namespace Torvaria
{
    //로비 효과음 종류 (LobbySceneLogic.PlayAudio 가 GUIACType 으로 바꿔 튼다).
    public enum LobbyAudio
    {
        Button1,            //버튼
        Gold,               //골드타입
        GuardianSelect,     //가디언선택
        GuardianUnSelect,   //가디언반환
        GuardianWear,       //가디언 착용
        GuardianRarity,     //가디언 희귀도
        GuardianLevelUP,    //가디언 레벨업
        GuardianSkillUP,    //가디언 스킬업
        UIClose,            //UI닫기
        MailSend,           //메일 전송
        UITab,              //탭 이동
        CharCard,           //캐릭터 카드
    }
}
