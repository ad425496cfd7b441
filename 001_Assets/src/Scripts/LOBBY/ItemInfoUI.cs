/*
 * A BaseSceneUI subclass that adds no members of its own.
 */
using Fensanix;
using UnityEngine;

namespace Torvaria
{
	public class ItemInfoUI : BaseSceneUI
	{

	}
}
