namespace Torvaria
{
    /// <summary>
    /// Servant.characterType (캐릭터 테이블의 character_type, int) 와 비교하는 값. (CharacterType 과 같은 값)
    /// </summary>
    public static class ResCharacterType
    {
        /// <summary>
        /// These are cast from CharacterType, so they cannot drift from the enum's values.
        /// </summary>
        public const int Hero_Character = (int)CharacterType.Hero;
        public const int Guardian_Character = (int)CharacterType.Guardian;
    }
}
