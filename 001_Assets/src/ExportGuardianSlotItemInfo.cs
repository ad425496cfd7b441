/*
 * A MonoBehaviour component type that declares no fields or methods.
 */
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria
{
	public class ExportGuardianSlotItemInfo : MonoBehaviour
	{
	}
}
