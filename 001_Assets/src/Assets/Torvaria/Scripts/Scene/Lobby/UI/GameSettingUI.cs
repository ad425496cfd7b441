/*
 * Shows four on/off settings as toggles and keeps them in the shared setting data. OnShow loads
 * the stored values into the toggles, each click flips the stored value through its Set method,
 * and Save updates the toggle, plays a click and writes the data. The mIsSetting flag is true
 * while toggles are being set; Save returns at once while it is true, so a Set method reached in
 * that window neither writes nor plays a sound.
 */
using UnityEngine;

namespace Torvaria
{
    //설정 탭 (PlayerUI).. 배경음, 효과음, 푸시, 무료 상점 알림을 켜고 끈다. 바꾸면 바로 적용하고 저장한다.
    public class GameSettingUI : BaseSceneUI
    {
        public UIToggle mBGM;
        public UIToggle mEffectSound;
        public UIToggle mPush;
        public UIToggle mShop;

        public UILabel mBGMLabel;
        public UILabel mEffectSoundLabel;
        public UILabel mPushLabel;
        public UILabel mShopLabel;

        private bool mIsSetting;

        protected override void OnShow(object _param)
        {
            SetLabel();

            References.SettingData data = References.Inst.settingData;
            // The flag is raised only around the toggle writes, so labels are filled first and
            // loading ends with the flag cleared again.
            mIsSetting = true;
            SetToggle(mBGM, data.IsBGM);
            SetToggle(mEffectSound, data.IsEffectSound);
            SetToggle(mPush, data.IsPush);
            SetToggle(mShop, data.IsShop);
            mIsSetting = false;
        }

        void SetLabel()
        {
            if (mBGMLabel != null) mBGMLabel.text = StringTable.Get("$$BGM");
            if (mEffectSoundLabel != null) mEffectSoundLabel.text = StringTable.Get("$$EffectSound");
            if (mPushLabel != null) mPushLabel.text = StringTable.Get("$$Push");
            if (mShopLabel != null) mShopLabel.text = StringTable.Get("$$FreeShopAlarm");
        }

        static void SetToggle(UIToggle _Toggle, bool _Value)
        {
            if (_Toggle != null)
            {
                _Toggle.value = _Value;
            }
        }

        public void OnClickBGM()
        {
            // The new value comes from the stored setting, not the toggle: stored IsBGM true gives
            // SetBGM(false), which mutes the player.
            SetBGM(!References.Inst.settingData.IsBGM);
        }

        public void OnClickEffectSound()
        {
            SetEffectSound(!References.Inst.settingData.IsEffectSound);
        }

        public void OnClickPush()
        {
            SetPush(!References.Inst.settingData.IsPush);
        }

        public void OnClickShop()
        {
            SetShop(!References.Inst.settingData.IsShop);
        }

        public void SetBGM(bool _On)
        {
            // The value is changed before Save, so if Save returns early it stays changed in
            // memory but is not written.
            References.Inst.settingData.IsBGM = _On;
            if (References.Inst.bgmPlayer != null)
            {
                // Mute takes the inverse: music on means SetMute(false).
                References.Inst.bgmPlayer.SetMute(!_On);
            }
            Save(mBGM, _On);
        }

        public void SetEffectSound(bool _On)
        {
            References.Inst.settingData.IsEffectSound = _On;
            // Unlike music, the other three settings only change the stored value here, with no
            // live effect in this class.
            Save(mEffectSound, _On);
        }

        public void SetPush(bool _On)
        {
            References.Inst.settingData.IsPush = _On;
            Save(mPush, _On);
        }

        public void SetShop(bool _On)
        {
            References.Inst.settingData.IsShop = _On;
            Save(mShop, _On);
        }

        void Save(UIToggle _Toggle, bool _On)
        {
            if (mIsSetting)
            {
                return;
            }

            // The flag is raised around this write so that a toggle handler calling back into a
            // Set method returns from Save without saving twice.
            mIsSetting = true;
            SetToggle(_Toggle, _On);
            mIsSetting = false;

            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.Button1);
            // The click sound plays before the data is written; both are skipped together when
            // Save returns early.
            References.Inst.WriteData();
        }

        public override void Hide()
        {
            window.SetActive(false);
        }
    }
}
