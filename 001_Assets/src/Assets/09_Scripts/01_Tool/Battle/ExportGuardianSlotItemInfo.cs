using UnityEngine;
using Fensanix;
using Fensanix.ANewGDR;

namespace Torvaria
{
	public class ExportGuardianSlotItemInfo : MonoBehaviour
	{
	}
}
