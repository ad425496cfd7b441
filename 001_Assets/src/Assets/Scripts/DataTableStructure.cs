/*
 * Declares a serializable KeyData subclass that holds a color and a float life value.
 */
using UnityEngine;
using System.Xml.Serialization;
using Ionic.Zip;
using Fensanix;
using static Fensanix.ANewGDR;


namespace Torvaria
{
	[System.Serializable]
	public class ColorBlendingInfo : KeyData
	{
		public Color color;
		public float life;
	}
}
