/*
 * Displays one mail's title and body, and turns a click on the gacha button into a ticket-redeem
 * request for that mail. SetMail must run first, because it stores the mail that SetPanel,
 * ConfimMail and the response handler all read. On a successful response the handler updates the
 * shared gamer data and converts the returned dice pairs into gacha results. It then plays the
 * first result's effect in the shop, removes the mail from the notice list and refreshes the
 * lobby's player info.
 */
using UnityEngine;

namespace Torvaria 
{
    public class GachaSubstanceUI : BaseSceneUI
    {
        public UILabel mTitle;
        public UILabel mBoby;
        public UILabel mSendTime;

        /// <summary>
        /// Null until SetMail is called; OnClickGacha and OnResponseConfimMails dereference it, so
        /// neither may run before a mail is set.
        /// </summary>
        private Mail mMail;

	    public void Refersh()
        {

        }

        protected override void OnShow(object _param)
        {
            
        }

        public void SetMail(Mail _Mail)
        {
            mMail = _Mail;

            SetLabel();
            SetPanel();
        }

        void SetLabel()
        {
        }

        void SetPanel()
        {
            mTitle.text = mMail.mTitle;
            mBoby.text = mMail.mBody;

            // Only Normal mails blank the send-time label; for a TimeEvent mail the label keeps
            // whatever text it already had.
            if (mMail.mType == Mail.EventType.Normal)
            {
                mSendTime.text = string.Empty;
            }
        }
        
        public override void Hide()
        {
            base.Hide();
        }

        public void OnClickGacha()
        {
            ConfimMail(mMail);
        }

        void ConfimMail(Mail _Mail)
        {
            // A TimeEvent mail sends no request, so clicking the gacha button on it has no effect.
            if (_Mail.mType == Mail.EventType.Normal)
            {                
                NetworkProcessor.Inst.Request(new Net.Request.Box.TicketOne(_Mail.mMailId), OnResponseConfimMails);
            }
        }
        
        void OnResponseConfimMails(Msg.ResultRequestServer _msg)
        {
            // On a failed result the handler returns before touching gamer data, the mail list or
            // the shop effect.
            if (Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
                return;

            References._GamerData.SetGachas(_msg);
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

		    LobbySceneLogic.mAnnounceWhere = StringTable.Get ("$$SummonTicketMsg");
		    
            LobbySceneLogic.Inst.shopUpperObject.mShopEventEffect.Close();

            LitJson.JsonData gachaItems = LitJson.JsonMapper.ToObject(_msg.data["items"].ToJson());
            LitJson.JsonData dicItems = LitJson.JsonMapper.ToObject(_msg.data["dice"].ToJson());

            // Each dice entry is read as a two-element array of table id and count, and the result
            // array gets one slot per entry; for example, [[3001, 5], [3002, 1]] yields two
            // results with table ids 3001 and 3002.
            int nArryCount = dicItems.Count;
            ShopGachaUI.GachaItem[] GachaResult = new ShopGachaUI.GachaItem[nArryCount];

            for (int i = 0; i < dicItems.Count; ++i)
            {
                int key = int.Parse(dicItems[i][0].ToJson());
                int value = int.Parse(dicItems[i][1].ToJson());

                Fensanix.ANewGDR.AData data = GameDataRepository.Inst.GetItemTableData(key);
                GachaResult[i].nType = (ItemTable.ItemType)data.GetValueInt(ItemTableKey.type);
                GachaResult[i].nTableID = key;

                // Soul card results get a count of 0 whatever the server sent; every other item
                // type keeps the count from its dice pair, so [3001, 5] for a non-card item shows
                // 5.
                if (GachaResult[i].nType == ItemTable.ItemType.SoulCard)
                {
                    int nHeroId = data.GetValueInt(ItemTableKey.servant_id);
                    Fensanix.ANewGDR.AData sGuardianTable = GameDataRepository.Inst.GetCharacterTableData(nHeroId);

                    int nNeedStoneCount = 0;
                    // Sums CostTable.GetStoneMax for each grade from 1 up to the character's
                    // grade; for example, grade 3 adds the values for grades 1, 2 and 3.
                    for (int nGrade = 1; nGrade <= sGuardianTable.GetValueInt(CharacterTableKey.grade); ++nGrade)
                    {
                        nNeedStoneCount += CostTable.GetStoneMax(nGrade);
                    }

                    GachaResult[i].nCount = 0;
                }
                else
                {
                    GachaResult[i].nCount = value;
                }
            }
            
            References._GamerData.Inven.AddItem(_msg);

            var guardiansInfo = LitJson.JsonMapper.ToObject<System.Collections.Generic.Dictionary<string, Torvaria.ServerDataScheme.Servant>>(_msg.data["guardians"].ToJson());
            References._GamerData.guardians.AddGuardian(guardiansInfo);

            // Only the first result is passed to the effect, so a dice list with several entries
            // still shows a single card.
            LobbySceneLogic.Inst.shopUpperObject.mShopEventEffect.ShowOne(GachaResult[0], 0, 5, false);

            LitJson.JsonData userInfo = _msg.data["user"];
            References._GamerData.SetPayment(_msg);
            References._GamerData.SetAchievement(_msg.data["user"]);

            // Removal uses the id and index stored when SetMail ran; the mail notification and
            // player info are refreshed afterwards.
            LobbySceneLogic.Inst.mailUpperObject.mMailUI.mNoticeListUI.DeleteMails(mMail.mMailId, mMail.mIndex);
            LobbySceneLogic.Inst.ShowNotyifyMail();

            LobbySceneLogic.Inst.UpdatePlayerInfo();
        }

        void OnResponseConfimEventMails(Msg.ResultRequestServer _msg)
        {
            if (Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
                return;
        }
    }
}
