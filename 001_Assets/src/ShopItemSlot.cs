/*
 * Shows one item in a Unity UI slot. The InitData overloads choose the visual: an evolution
 * material slot, a character-piece sprite with its frame, a character icon for soul items, or the
 * plain item icon with a rarity tint. Both also write the count label. InitSlotData calls InitData
 * and then replaces the count text with NGUI color-tagged text. OnPress, OnDragOver and OnRelese
 * share IsDrag so that releasing after a drag does not open the item description. nItemID and the
 * stored counts are read by the click handlers, so an init call has to run before them.
 */
using System.Collections;
using UnityEngine;
using Torvaria;

namespace Torvaria
{
	public class ShopItemSlot : MonoBehaviour
	{
		public UISprite _ItemImg;

		public UISprite _CharImg;

		public UISprite _GradeImg;

		public UISprite _Back;

		public UILabel _ItemCount;

		public UILabel _Name;

		public EvolutionMaterialSlot mMaterialSlot;

		bool _IsDown;

		/// <summary>
		/// Cleared on press and set on drag-over. OnRelese opens the description only while it is
		/// still false.
		/// </summary>
		bool IsDrag;

		/// <summary>
		/// These two fields are set only by the max-count InitSlotData overload and forwarded by
		/// OnClickSeal. The other init methods leave them unchanged.
		/// </summary>
		private int mItemCount;

		private int mItemMaxCount;

		/// <summary>
		/// Stays -1 until an init call stores a table ID.
		/// </summary>
		private int nItemID = -1;

		public void InitData(int nTableID, int nCount, bool bDown)
		{
			nItemID = nTableID;
			_IsDown = bDown;
			DataInfoExtractor.EvolutionMaterialInfo item = DataInfoExtractor.GetEvolutionMaterialInfo(nItemID);
			// bSeal is true when the ID has evolution material info. The material slot then draws
			// the item, and every icon and rarity branch below is skipped.
			bool bSeal = false;
			if (item != null)
				bSeal = true;
			else
				bSeal = false;

			var itemData = GameDataRepository.Inst.GetItemTableData(nTableID);

			// Both images are hidden first so that only the branch chosen below shows one, even
			// when the slot is reused.
			_ItemImg.gameObject.SetActive(false);
			_CharImg.gameObject.SetActive(false);
			if (_GradeImg != null)
			{
				_GradeImg.spriteName = "Icon_back_Case";
				_GradeImg.color = Color.white;
			}
			int nLen = StringTable.GetItemText(nTableID, ItemTableKey.name_str, itemData).Length;

			if (mMaterialSlot!=null)
			{
				mMaterialSlot.gameObject.SetActive(bSeal);
				if (bSeal)
					mMaterialSlot.Init(item);
			}
			if (!bSeal)
			{
				bool bPice = DataInfoExtractor.IsPice(nTableID);
				if (!bPice)
				{
					// Soul stones and soul cards show the icon of the character at servant_id. If
					// that character row is missing, the item's own icon is used instead.
					if (itemData.GetValueInt(ItemTableKey.type) == (int)ItemTable.ItemType.SoulStone ||
						itemData.GetValueInt(ItemTableKey.type) == (int)ItemTable.ItemType.SoulCard )
					{
						_CharImg.gameObject.SetActive(true);
						var svData =
							GameDataRepository.Inst.GetCharacterTableData(
								itemData.GetValueInt(ItemTableKey.servant_id));
						if (svData == null)
							_CharImg.spriteName = itemData.GetValue(ItemTableKey.icon);
						else
							_CharImg.spriteName = svData.GetValue(CharacterTableKey.character_icon);
					}
					else
					{
						_ItemImg.gameObject.SetActive(true);
						_ItemImg.spriteName = itemData.GetValue(ItemTableKey.icon);
					}

					int nRarity = itemData.GetValueInt(ItemTableKey.rarity_type);
					// A rarity of 0 resets the frame and back to white. Any other value is cast to
					// a rarity type to pick the tint.
					if (nRarity != 0)
					{
						Color rarityColor = ServantTable.GetRarityColor((ServantTable.RarityType)nRarity);
						if (_GradeImg != null)
							_GradeImg.color = rarityColor;
						if (_Back != null)
							_Back.color = rarityColor;
					}
					else
					{
						if (_GradeImg != null)
							_GradeImg.color = Color.white;
						if (_Back != null)
							_Back.color = Color.white;
					}
				}
				else
				{
					_ItemImg.gameObject.SetActive(true);
					// 조각템의 경우는 이미지를 바꿔치기 하여 캐릭터의 조각으로 표시한다
					_ItemImg.spriteName = DataInfoExtractor.GetPiceSpriteName(nTableID);
					if (_GradeImg != null) 
						_GradeImg.spriteName = DataInfoExtractor.GetFrameSpriteName(nTableID);
				}
			}
			if (_Name != null)
				_Name.text = string.Empty;

			if (_ItemCount != null)
			{
				// A count of 0 leaves the label empty, while 3 becomes "x3".
				if (nCount == 0)
					_ItemCount.text = string.Empty;
				else
					_ItemCount.text = "x" + nCount.ToString();
			}
		}

		public void InitData(ServerDataScheme.NItem _Item, bool bDown)
		{
			nItemID = _Item.item_no;
			_IsDown = bDown;
			DataInfoExtractor.EvolutionMaterialInfo item = DataInfoExtractor.GetEvolutionMaterialInfo(nItemID);
			bool bSeal = false;
			if(item!=null)
				bSeal = true;
			else
				bSeal = false;

			var itemData = GameDataRepository.Inst.GetItemTableData(nItemID);

			_ItemImg.gameObject.SetActive(false);
			_CharImg.gameObject.SetActive(false);
			if (_GradeImg != null)
			{
				_GradeImg.spriteName = "Icon_back_Case";
				_GradeImg.color = Color.white;
			}
				
			if (mMaterialSlot != null)
			{
				mMaterialSlot.gameObject.SetActive(bSeal);
				if (bSeal)
					mMaterialSlot.Init(item);
			}
			if (!bSeal)
			{
				bool bPice = DataInfoExtractor.IsPice(nItemID);
				if (!bPice)
				{
					// In this overload only SoulStone takes the character-icon path.
					if (itemData.GetValueInt(ItemTableKey.type) == (int)ItemTable.ItemType.SoulStone)
					{
						_CharImg.gameObject.SetActive(true);

						var svData =
							GameDataRepository.Inst.GetCharacterTableData(itemData.GetValueInt(ItemTableKey.servant_id));

						if (svData == null)
							_CharImg.spriteName = itemData.GetValue(ItemTableKey.icon);
						else
							_CharImg.spriteName = svData.GetValue(CharacterTableKey.character_icon);
					}
					else
					{
						_ItemImg.gameObject.SetActive(true);
						_ItemImg.spriteName = itemData.GetValue(ItemTableKey.icon);
					}

					// The rarity tint is applied only when _Back is assigned. Without it,
					// _GradeImg keeps the white set above.
					if (_Back != null)
					{
						int nRarity = itemData.GetValueInt(ItemTableKey.rarity_type);
						if (nRarity != 0)
						{
							Color rarityColor = ServantTable.GetRarityColor((ServantTable.RarityType)nRarity);
							if (_GradeImg != null)
								_GradeImg.color = rarityColor;
							_Back.color = rarityColor;
						}
						else
						{
							if (_GradeImg != null)
								_GradeImg.color = Color.white;
							_Back.color = Color.white;
						}
					}
				}
				else
				{
					_ItemImg.gameObject.SetActive(true);
					// 조각템의 경우는 이미지를 바꿔치기 하여 캐릭터의 조각으로 표시한다
					_ItemImg.spriteName = DataInfoExtractor.GetPiceSpriteName(nItemID);
					if (_GradeImg != null)
						_GradeImg.spriteName = DataInfoExtractor.GetFrameSpriteName(nItemID);
				}
			}

			if (_Item.count == 0)
				_ItemCount.text = string.Empty;
			else
				_ItemCount.text = "x" + _Item.count.ToString();
		}

		public void InitSlotData(int nTableID, int nCount, bool bDown)
		{
			InitData(nTableID, nCount, bDown);

			// This replaces the text InitData wrote, so a count of 0 shows as "[FF0000]x0" in red
			// instead of staying empty.
			string countColor = "[FFFFFF]";
			if (nCount <= 0)
				countColor = "[FF0000]";

			_ItemCount.text = countColor + "x" + nCount.ToString();
		}

		public void InitSlotData(int nTableID, int nCount, int nMaxCount)
		{
			InitData(nTableID, nCount, false);
			string countColor = "[FFFFFF]";
			// The count is red until it reaches the maximum. For example, 2 of 5 becomes
			// "[FF0000]2[FFFFFF]/5", and the slash and maximum are always white.
			if (nCount < nMaxCount)
				countColor = "[FF0000]";

			_ItemCount.text = countColor + nCount.ToString() + "[FFFFFF]/" + nMaxCount.ToString();
			mItemCount = nCount;
			mItemMaxCount = nMaxCount;
		}

		public void OnClickSeal()
		{
			LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianStageStoneListUI.Show(nItemID, mItemCount,
				mItemMaxCount);
		}

		public void OnPress()
		{
			IsDrag = false;
		}

		public void OnRelese()
		{
			// The description popup is reached through References2D, so nothing happens when that
			// instance is absent.
			if (References2D.Inst == null)
				return;
			if(!IsDrag)
				References2D.Inst.refInGameUI.itemDescUI.OnShow(nItemID);
		}

		public void OnDragOver()
		{
			IsDrag = true;
		}

		public IEnumerator SetCollier(float _Time, GameObject _Effect, AudioClip _Audio)
		{
			// The wait is 0.01 seconds longer than the requested time.
			yield return new WaitForSeconds(_Time + 0.01f);

			// Enables the first BoxCollider found on this object or its children.
			gameObject.GetComponentInChildren<BoxCollider>().enabled = true;

			GameObject FX = Instantiate(_Effect, transform.position, new Quaternion()) as GameObject;

			// The spawned effect and all its children are moved to the TransparentFX layer.
			References.ChangeLayersRecursively(FX.transform, "TransparentFX");

			NGUITools.PlaySound(_Audio);
		}
	}
}
