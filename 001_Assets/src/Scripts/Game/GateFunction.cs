/*
 * Moves a stage gate between its starting local position and a point `height` units below it,
 * either as an iTween move over `time` or instantly when time is 0 or less. Lowering the gate
 * disables its collider so the path opens, and raising it enables the collider again; touching the
 * gate lowers it.
 */
using UnityEngine;

namespace Torvaria
{
	/// <summary>
	/// 스테이지의 문. Down 이면 내려가 길이 열리고(콜라이더 끔), Up 이면 올라와 막는다.
	/// </summary>
	public class GateFunction : TouchEffect
	{
		public Transform gate;          // 움직일 문 (없으면 이 오브젝트)
		public float height = 5f;       // 내려가는 깊이
		public float time = 1f;

		bool down;
		Vector3 upPos;
		bool init;

		public bool IsDown
		{
			get { return down; }
		}

		Transform Gate
		{
			get { return gate != null ? gate : transform; }
		}

		void Init()
		{
			if (init)
			{
				return;
			}
			init = true;
			// The up position is captured only once, so repeated Down and Up calls always return
			// to the original spot. Down and Up call Init themselves in case they run before
			// Awake.
			upPos = Gate.localPosition;
		}

		void Awake()
		{
			Init();
			// A gate is never an auto-move destination.
			node = false;
		}

		public void Down()
		{
			Init();
			down = true;
			// Example: with upPos (0, 2, 0) and height 5, the gate moves to (0, -3, 0).
			Move(upPos - Vector3.up * height);
			if (collider != null)
			{
				collider.enabled = false;
			}
		}

		public void Up()
		{
			Init();
			down = false;
			Move(upPos);
			if (collider != null)
			{
				collider.enabled = true;
			}
		}

		void Move(Vector3 _local)
		{
			if (time > 0f)
			{
				iTween.MoveTo(Gate.gameObject, iTween.Hash("position", _local, "time", time, "islocal", true));
			}
			else
			{
				Gate.localPosition = _local;
			}
		}

		protected override void OnTouch()
		{
			Down();
		}
	}
}
