/*
 * Application class that takes all its behaviour unchanged from BaseApp.
 */
using UnityEngine;
using Fensanix;

namespace Torvaria
{
	public class TorvariaApp : BaseApp
	{
	}
}
