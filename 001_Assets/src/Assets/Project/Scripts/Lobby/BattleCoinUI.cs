/*
 * Animates battle coins. When a unit dies, coin effects spawn at its position and fly each frame
 * toward the point under the on-screen coin icon. On arrival they are destroyed and the gold
 * counter counts up. Stage gold is read once from the stage table and split into per-drop
 * increments, the counter climbs toward a total capped at that gold, and a level load resets
 * everything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria
{
	public class BattleCoinUI : MonoBehaviour
	{
		public GameObject root;
		public UILabel count;
		public GameObject[] prefabs;
		ArrayList fxs = new ArrayList();
		/// <summary>
		/// Maps an effect to its waiting time so far; the k-th coin of a drop starts at -k times
		/// CoinAnimInterval, so it is held longer before moving.
		/// </summary>
		Hashtable delays = new Hashtable();

		int accum = 0;
		/// <summary>
		/// A value of -1 means not yet read; GetGold loads gold and plus together on first use.
		/// </summary>
		int gold = -1;
		int plus = 0;
		int playCoinCount = 0;

		void OnLevelWasLoaded(int _level)
		{
			count.text = "0";
			gold = -1;
			accum = 0;
			plus = 0;
			playCoinCount = 0;

            foreach (GameObject fx in fxs)
            {
                if (fx == null)
                    continue;

                fx.SetActive(false);
                UnityEngine.Object.Destroy(fx);
            }
			fxs.Clear();
        }

        int GetGold()
		{
			if (gold < 0)
			{
				gold = 0;
				AData stageTable = GameDataRepository.Inst.GetStageTableData(References.CurrentStageID);
				if (stageTable != null)
				{
					this.gold = stageTable.GetValueInt(StageTableKey.gold);

					if (this.gold > 0)
					{
						int divide = 1;
						int stageID = References.CurrentStageID;
						// Example: stage gold 300 with 3 level tables gives plus = 100 per drop;
						// stage IDs from 3000 to 10000 keep divide at 1, so plus is the whole 300.
						if (stageID < 3000 || stageID > 10000)
						{
							divide = Mathf.Max(1, GameDataRepository.GetStageLevelTables(stageID).Count);
						}
						plus = this.gold / divide;
					}
				}
			}
			return gold;
		}

		public void PlayCoinFX(ActionAgent _dead)
		{
			if (GetGold() <= 0)
			{
				return;
			}

			ArrayList arr = new ArrayList();

			foreach (GameObject prefab in prefabs)
			{
				GameObject obj = Instantiate(prefab, _dead.transform.position, new Quaternion()) as GameObject;
				arr.Add(obj);
			}

			ReferencesSound.Inst.Play(GUIACType.snd_Coin_drop);
			fxs.AddRange(arr);

			if (Define.Value.CoinAnimDelay > 0)
			{
				int index = 0;
				foreach (GameObject item in arr)
				{
					// With an interval of 0.2, the three coins of one drop start at 0, -0.2 and
					// -0.4, so they leave CoinAnimDelay, CoinAnimDelay+0.2 and CoinAnimDelay+0.4
					// seconds after spawning.
					delays.Add(item, -1 * Define.Value.CoinAnimInterval * index++);
				}
			}

			// Each arriving coin uses up one count while any remain, so a drop with several coins
			// adds its increment once.
			playCoinCount++;
		}

		void Update()
		{
			Vector3 point = new Vector3();

			if (NewBattleInputSystem.Selected != null && NewBattleInputSystem.Selected.gameObject != null)
			{
				point = NewBattleInputSystem.Selected.transform.position;
			}
			else if (Camera.main != null)
			{
				RaycastHit ray;
				if (Physics.Raycast(Camera.main.transform.position, -Vector3.up, out ray, Mathf.Infinity, Util.ToLayerMask(Define.LayerName.Terrain)))
				{
					point = ray.point;
				}
			}

			ArrayList removeList = new ArrayList();

			foreach (GameObject item in fxs)
			{
				if (delays.Contains(item))
				{
					float delay = (float)delays[item];
					delay += Time.deltaTime;

					if (delay < Define.Value.CoinAnimDelay)
					{
						delays[item] = delay;
						continue;
					}
					else
					{
						delays.Remove(item);
					}
				}

				// Casts a camera ray through the coin icon's screen point and meets it with a
				// horizontal plane through point, which gives the world target.
				Ray r = Camera.main.ScreenPointToRay(References2D.Inst.refInGameUI.coinIconFXPos.localPosition + new Vector3(640, 360));
				Plane p = new Plane(Vector3.up, point);

                float distance = 0f;
				Vector3 target = new Vector3();
				if (p.Raycast(r, out distance))
				{
					target = r.GetPoint(distance);
					BattleCoinUIOffset battleCoinUIOffset = item.GetComponent<BattleCoinUIOffset>();
					if (battleCoinUIOffset != null)
					{
						Vector3 offset = new Vector3(battleCoinUIOffset.offset.x, 0, battleCoinUIOffset.offset.y);
						target -= offset;
					}
				}
				else
                {
                    // If the ray misses the plane, the coin is treated as arrived.
                    removeList.Add(item);
                    continue;
                }
						
                Vector3 direction = (target - item.transform.position).normalized;
                item.transform.position += direction * Time.deltaTime * Define.Value.CoinAnimSpeed;

                // This plane faces the direction of travel through the target; once the coin lies
                // on its front side, it has reached or passed the target.
                p = new Plane(direction, target);

                if (!p.GetSide(item.transform.position))
                    continue;

                removeList.Add(item);
			}

            // Arrivals are handled after the loop because OnStartCoinFX removes items from fxs,
            // which the loop above enumerates.
            foreach (GameObject item in removeList)
            {
                OnStartCoinFX(item);
            }
		}

		IEnumerator CoroutineIncreseGold()
		{
			float cur = accum;

			// Adds one increment unless that would leave less than another below gold, in which
			// case it jumps to gold; with gold 300 and plus 100 the total goes 0, 100, 200, 300.
			if (gold >= accum + plus * 2)
			{
				accum += plus;
			}
			else
			{
				accum = gold;
			}

			while (true)
			{
				yield return null;

				cur += plus * Time.deltaTime * Define.Value.CoinTextAnimSpeed;
				if (cur >= accum)
				{
					count.text = (accum).ToString();
					break;
				}
				count.text = ((int)cur).ToString();
			}
		}

		IEnumerator CoroutineDecreaseGold()
		{
			// The speed equals the starting value, so the count reaches zero in about one second.
			float speed = accum;
			float cur = accum;

			while (true)
			{
				yield return null;

				cur -= Time.deltaTime * speed;
				if (cur <= 0)
				{
					count.text = (0).ToString();
					break;
				}
				count.text = ((int)cur).ToString();
			}
		}

		public void SetZero()
		{
			StopCoroutine("CoroutineIncreseGold");
			StopCoroutine("CoroutineDecreaseGold");
			StartCoroutine("CoroutineDecreaseGold");
		}

		void OnStartCoinFX(object _params)
		{
			ReferencesSound.Inst.Play(GUIACType.CoinGet);
			GameObject fx = _params as GameObject;
			fxs.Remove(fx);
			fx.SetActive(false);
			UnityEngine.Object.Destroy(fx);

			Util.InstantiateResource(Define.EffectPath.UI_Coin_Get_FX, References2D.Inst.refInGameUI.coinIconFXPos);
			if (playCoinCount > 0)
			{
				StopCoroutine("CoroutineIncreseGold");
				StartCoroutine("CoroutineIncreseGold");
				playCoinCount--;
			}

			float scaleUpValue = 1.8f;
			root.transform.localScale = new Vector3(scaleUpValue, scaleUpValue, scaleUpValue);
			// Pops the counter to 1.8 times its size and tweens it back over 0.1 seconds.
			iTween.ScaleTo(root, new Vector3(1f, 1f, 1f), 0.1f);
		}
	}
}
