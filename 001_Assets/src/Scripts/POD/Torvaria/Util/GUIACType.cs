namespace Torvaria
{
    //GUI 효과음.. 이름이 Resources/Sounds/GUI/ 밑의 파일 이름이다 (ReferencesSound 가 26칸까지 캐시한다).
    public enum GUIACType
    {
        snd_button_press = 0,
        snd_button_a_click,
        snd_inventory_gold,
        snd_hitbleeding_plate_02,
        snd_Pluck,
        snd_inventorymove_rune,
        snd_pocket_success,
        Snd_Toto_Skill_12,
        FX_CardRote,
        CoinGet,
        Gacha,
        snd_Coin,
        snd_Coin_drop,
        snd_Fill,
        snd_Hammer,
        snd_Shuffle,
        snd_Star,
        snd_Victory,
        snd_levelup,
        snd_use_potion,
    }
}
