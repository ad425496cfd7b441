/*
 * Spawns shop visual effects. These are a star upgrade effect with a grade-specific background and
 * a delayed star particle, and one-pull or ten-pull gacha effects parented under this object.
 * ItemAnimtion pairs a shop slot with a tween helper and shifts that tween's path by given
 * offsets.
 */
using UnityEngine;
using System.Collections;
using Fensanix; using static Fensanix.Util;
using System.Collections.Generic;

namespace Torvaria {
	public class ItemAnimtion : MonoBehaviour
	{

		public ShopItemSlot			mItem;
		public iTweenEx.Helper		mAnimetion;

		/// <summary>
		/// Adds _Postions[i] to each waypoint in place, so (0,0,0) plus (10,5,0) becomes (10,5,0).
		/// _Postions needs at least as many entries as the path, or indexing throws.
		/// </summary>
		public void SetPosAnimtion( Vector3[] _Postions)
		{
			int i = 0;
			foreach( Vector3 mPostion in mAnimetion.moveProp.postions )
			{
				Vector3 aaa = mPostion + _Postions[i];
				mAnimetion.moveProp.postions[i] = aaa;
				i++;
			}
		}
	}

	public class ShopEffectUI : MonoBehaviour {

		public GameObject		mStarEffect;

		public Transform[]		mStarFxEffect;
		public GameObject[]		mCharFxBackEffect;

		public GameObject		mGachOneEffect;
		public GameObject		mGachTenEffect;

		/// <summary>
		/// _Grade is 1-based and selects index _Grade - 1 in mStarFxEffect and mCharFxBackEffect,
		/// so it must run from 1 to their length. Returns the star effect and the background
		/// effect, in that order. The star particle spawns 0.3 s later and is not in the array.
		/// </summary>
		public Object[] CreateStarEffect( int _Grade , Transform _StarEffectTrans , Transform _CharFxBackEffectTrans , string _BackLayer , string _StarLayer)
		{
			Object[] Effect = new Object[2];

			GameObject StarFX = Util.InstantiatePrefab( mStarEffect , _StarEffectTrans ) ;
			StarFX.transform.localPosition = new Vector3(-27.47405f , 339 , 1);

			StarFX.GetComponent<ServantUpgadeEffectUI>().mAnimtionTime = 1;
			StarFX.GetComponent<ServantUpgadeEffectUI>().SetStarEffect( _Grade - 1 );

			// The particle is placed at the star effect's world position as it stands now, after
			// localPosition has been set.
			StartCoroutine(	SetStarParticle(_Grade - 1 , StarFX.transform.position  ,_StarLayer) );

			GameObject CharBackFX = Object.Instantiate( mCharFxBackEffect[_Grade - 1] , _CharFxBackEffectTrans.position , new Quaternion() ) as GameObject ;

			Effect[0] = StarFX;
			Effect[1] = CharBackFX;

			if( !string.IsNullOrEmpty( _BackLayer ) )
			{
				References.ChangeLayersRecursively( CharBackFX.transform , _BackLayer );
			}

			if( !string.IsNullOrEmpty( _StarLayer ) )
			{
				References.ChangeLayersRecursively( StarFX.transform , _StarLayer );
			}

			return Effect ;
		}

		IEnumerator SetStarParticle( int _Grade , Vector3 _Pos , string _StarLayer)
		{
			yield return new WaitForSeconds(0.3f) ;

			GameObject StarFX = Object.Instantiate( mStarFxEffect[_Grade].gameObject , _Pos , new Quaternion() ) as GameObject ;

			// Without a layer name the particle goes to the "FadeOut" layer, while the background
			// effect keeps its prefab layers.
			if( string.IsNullOrEmpty( _StarLayer ) )
			{
				References.ChangeLayersRecursively( StarFX.transform , "FadeOut" );
			}
			else
			{
				References.ChangeLayersRecursively( StarFX.transform , _StarLayer );
			}
		}

		// 1회 뽑기 이펙트
		public GameObject CreateGachOneEffect( int _TableId , int _Count)
		{
			GameObject GachOne = Util.InstantiatePrefab( mGachOneEffect , this.transform ) ;

			GachOne.GetComponent<ServantUpgadeEffectUI>().SetGachaOne( _TableId , _Count );

			return GachOne;

		}

		// 10회 뽑기 이펙트
		public GameObject CreateGachTenEffect( ShopGachaUI.GachaItem[] _Items)
		{
			GameObject GachTen = Util.InstantiatePrefab( mGachTenEffect , this.transform ) ;

			for( int i = 0 ; i < _Items.Length ; i++)
			{
				GachTen.GetComponent<ServantUpgadeEffectUI>().SetGachaTen( _Items );
			}

			return GachTen;
		}
	}
}
