/*
 * A MonoBehaviour component type that declares no fields or methods.
 */
using UnityEngine;

namespace Torvaria
{
	public class ExportItemMaterialInfo : MonoBehaviour
	{
	}
}
