/*
 * Runs a CameraAnimation on the follow camera. It disables the follow camera and starts the
 * cinematic UI, then starts the look-at track at the follow target. At the end it re-enables the
 * camera and ends the cinematic, unless disableFTC or neverEndingCinematic says otherwise.
 */
using UnityEngine;
using System.Xml.Serialization;
using Fensanix;

namespace Torvaria
{
	public class FollowTargetCameraAnimation : CameraAnimation
	{
		public bool disableFTC;
		public bool neverEndingCinematic;
		
		void StartCinematic()
		{
			References2D.Inst.refInGameUI.cinematicUI.StartCinematic();
		}
		
		void EndCinematic()
		{
			References2D.Inst.refInGameUI.cinematicUI.EndCinematic();
		}

		protected override void OnStart()
		{
			FollowTargetCamera ftc = References.Inst.ftc;
			// Must be set before base.OnStart creates the look-at object at startLookAt.
			startLookAt = ftc.target;
			ftc.enabled = false;
			StartCinematic();
			base.OnStart();
		}

		protected override void OnEnd()
		{
			if(!disableFTC)
			{
				References.Inst.ftc.enabled = true;
			}

			if(!neverEndingCinematic)
			{
				EndCinematic();
			}

			base.OnEnd();
		}
	}
}
