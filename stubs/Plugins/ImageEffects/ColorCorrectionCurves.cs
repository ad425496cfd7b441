// Stand-in for Unity's standard-assets image effect ColorCorrectionCurves: no renderer, so it is a switchable component with nothing to draw; not Unity's code.
using UnityEngine;

/// <summary>Colour-grading camera effect; scripts only switch it on and off (enabled).</summary>
[RequireComponent(typeof(Camera))]
public class ColorCorrectionCurves : MonoBehaviour { }
