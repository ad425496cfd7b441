namespace Fensanix
{
    /// 읽어들인 데이터를 스스로 검증하는 객체
    public interface IVerifiable
    {
        void OnVerify();
    }
}
