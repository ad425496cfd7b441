/*
 * A MonoBehaviour component type that declares no fields or methods.
 */
using UnityEngine;
using AdvancedInspector;

namespace Torvaria
{
	public class ExportStageRewardInfo : MonoBehaviour
	{
	}
}
