using UnityEngine;

/// <summary>
/// 가디언 장비 정보 창
/// </summary>
public class GuardianEquipInfoUI : MonoBehaviour 
{
	/// <summary>
	/// Start and Update are empty, so this window runs no setup or per-frame logic of its own.
	/// </summary>
	private void Start () 
	{
	}
	
	private void Update () 
	{
	}
}
