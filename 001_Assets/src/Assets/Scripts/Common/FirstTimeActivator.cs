/*
 * When enabled, activates every child unless gamer data exists and its current stage is already
 * cleared. While References.Inst is still null, the check waits one frame first.
 */
using UnityEngine;
using System.Collections;

namespace Torvaria
{

	public class FirstTimeActivator : MonoBehaviour 
	{
		void SetActive()
		{
			if( References._GamerData != null && References._GamerData.StageData.IsClearStage( References._GamerData.StageData.CurrentStageID) == true)
			{
				return;
			}
			
			foreach( Transform trn in transform )
			{
				trn.gameObject.SetActive( true);
			}
		}
		
		IEnumerator CoroutineSelect()
		{
			yield return null;

			SetActive();
		}
		
		void OnEnable()
		{
			if( References.Inst == null)
			{
				StartCoroutine(CoroutineSelect());
			}
			else
			{
				SetActive();
			}
		}
		
	}
}
