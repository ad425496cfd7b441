/*
 * Activates target after delay seconds and target2 after a second delay, then keeps target2D at
 * the screen position of test3DPos.
 */
using UnityEngine;
using System.Collections;

public class TestWithBob : MonoBehaviour
{
    public float delay = 0f;
    public Transform target;
    public Transform target2;

    public Shader shader;
    public Color oColor;
    public float oWidth;
    public Vector3 test3DPos;
    public Transform target2D;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(this.delay);

        if (this.target != null)
            this.target.gameObject.SetActive(true);

        yield return new WaitForSeconds(this.delay);

        if(this.target2 != null)
            this.target2.gameObject.SetActive(true);
    }

    /// <summary>
    /// Subtracting half of 1280 by 720 measures the position from the center of a screen of that
    /// size; at other resolutions the result is offset.
    /// </summary>
    void Update()
    {
        if(this.target2D != null)
            this.target2D.localPosition = (Camera.main.WorldToScreenPoint(this.test3DPos) - new Vector3(1280f / 2f, 720f / 2f, 0f));
    }
}
