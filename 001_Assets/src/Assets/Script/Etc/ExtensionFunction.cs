using System;
using UnityEngine;

namespace Extension
{
	/// <summary>
	/// 씬/프리팹에 적어 두는 함수 호출 목록. Call 하면 차례로 NCustomFunctions 의 같은 이름 함수를 부른다.
	/// </summary>
	[Serializable]
	public class ExtensionFunction
	{
		[Serializable]
		public class Function
		{
			public string name = string.Empty;     // NCustomFunctions 의 함수 이름
			public float delay;                     // 이만큼 뒤에 부른다
			public bool inactive;
			[NonSerialized]
			public object[] param = new object[0];
		}

		public Function[] functions;

		public void Call()
		{
			if (functions == null)
			{
				return;
			}

			foreach (Function f in functions)
			{
				if (f == null || f.inactive || string.IsNullOrEmpty(f.name))
				{
					continue;
				}

				if (NCustomFunctions.Inst == null)
				{
					Debug.LogWarning("ExtensionFunction: no NCustomFunctions for " + f.name);
					continue;
				}

				if (f.delay > 0f)
				{
					Function call = f;
					Fensanix.MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(f.delay, (_p) => { NCustomFunctions.Inst.Call(call.name, call.param); }, null);
				}
				else
				{
					NCustomFunctions.Inst.Call(f.name, f.param);
				}
			}
		}
	}
}
