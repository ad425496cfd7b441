/*
 * Periodically sets the follow camera's distance during battle so that the player, its summoned
 * creatures and nearby enemies fit in view. A coroutine wakes every checkInterval seconds. It
 * collects targetable, non-fixed enemy agents inside a sphere around the camera target and passes
 * them to SetDefaultView. SetDefaultView finds the farthest actable ally or enemy from the target
 * and turns that span into a distance clamped to the battle-view range. A positive forceDistance
 * overrides this, pause suspends it, and loading a world level restarts the loop.
 */
using UnityEngine;
using System.Collections;

namespace Torvaria
{
public class AutoFTCameraModifier : MonoBehaviour
{
	public PlayerController pc;
	public FollowTargetCamera ftc;
	public bool pause;
	public float forceDistance;
	public float checkInterval = 0.1f;

	private void Start()
	{
		Resume();
	}

	public void Stop()
	{
		StopCoroutine("CoroutineUpdate");
	}

	public void Resume()
	{
		// Stopping first means repeated Resume calls never leave two loops running at once.
		StopCoroutine("CoroutineUpdate");
		StartCoroutine("CoroutineUpdate");
	}

	void SetDefaultView(System.Collections.ArrayList _enemies)
	{
		// forceDistance wins even when no enemies are near.
		if(forceDistance > 0)
		{
			ftc.distance = forceDistance;
			return;
		}
		// With no enemies the distance stays at the far end of the battle range, which the
		// coroutine has just set.
		if(_enemies.Count == 0)
		{
			return;
		}
		if(References.Inst.ftc.target == null)
		{
			return;
		}
		ftc.distance = Define.Value.CameraDistBattleView.y;
		if(References.Inst != null)
		{
			// Starting at float.MinValue lets the check below tell whether any agent was measured
			// at all.
			float maxDist = float.MinValue;
			System.Collections.ArrayList allies = new System.Collections.ArrayList(References.Inst.summoner.Creatures);
			allies.Add(References.Inst.pc.PlayerGameObject);
			foreach(GameObject go in allies)
			{
				ActionAgent agent = ActionAgent.Get(go);
				if(!agent.IsActable())
				{
					continue;	
				}
				Vector3 dist = References.Inst.ftc.target.position-go.transform.position;
				if(dist.magnitude > maxDist)
				{
					maxDist = dist.magnitude;
				}
			}
			foreach(ActionAgent agent in _enemies)
			{
				Vector3 dist = References.Inst.ftc.target.position-agent.transform.position;
				if(dist.magnitude > maxDist)
				{
					maxDist = dist.magnitude;
				}
			}
			if(maxDist > float.MinValue)
			{
				float bottomDist = 0;
				// The farthest span is treated as the half-width the view must cover. Example:
				// maxDist 10, a 16:9 screen (aspect 1.78) and a 60 degree field of view (tan 30 =
				// 0.577) give 10/1.78/0.577, about 9.7, which is then clamped to the battle range.
				float distance = maxDist/((float)Screen.width/Screen.height)/Mathf.Tan(Mathf.Deg2Rad*Camera.main.fieldOfView/2.0f)+bottomDist;
				ftc.distance = Mathf.Clamp(distance,Define.Value.CameraDistBattleView.x,Define.Value.CameraDistBattleView.y);
			}
			else
			{
				ftc.distance = Define.Value.CameraDistBattleView.x;
			}
		}
	}

	IEnumerator CoroutineUpdate()
	{
		while(true)
		{
			// The wait comes first, so the first adjustment happens checkInterval seconds after
			// the loop starts.
			yield return new WaitForSeconds(checkInterval);
			if(pause)
			{
				if(forceDistance > 0)
				{
					ftc.distance = forceDistance;
				}
				continue;
			}
			if(References.Inst.ftc.target == null)
			{
				continue;
			}
			// Resets to the far battle distance on every tick; SetDefaultView only narrows it when
			// enemies are present.
			ftc.distance = Define.Value.CameraDistBattleView.y;
			Collider[] cols = Physics.OverlapSphere(References.Inst.ftc.target.position,Define.Value.CameraDistCheckEnemyRange,Fensanix.Identifier.Instance.GetEnemyLayerMask());
			if(cols == null)
			{
				continue;
			}
			System.Collections.ArrayList enemies = new System.Collections.ArrayList();
			foreach(Collider col in cols)
			{
				ActionAgent agent = ActionAgent.Get(col.gameObject);
				if(agent == null || !agent.IsTargetable())
				{
					continue;	
				}
				if(agent.Motor.IsFixed())
				{
					continue;
				}
				enemies.Add(agent);
			}
			SetDefaultView(enemies);
		}
	}

	private void OnLevelWasLoaded(int _level)
	{
		forceDistance = 0;
		// Scenes not named in SceneManager.SceneName, or listed before WorldStart, leave the loop
		// running as it was; forceDistance is cleared for every scene.
		if(!System.Enum.IsDefined(typeof(SceneManager.SceneName),Application.loadedLevelName))
		{
			return;
		}
		SceneManager.SceneName sn = (SceneManager.SceneName)System.Enum.Parse(typeof(SceneManager.SceneName),Application.loadedLevelName);
		if((int)sn < SceneManager.WorldStart)
		{
			return;
		}
		Stop();
		Resume();
	}
}
}
