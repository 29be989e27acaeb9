/*
 * At Start, sets a mask material's alpha, the screen aspect and a clip rectangle, converting a
 * rectangle given in screen pixels into normalized shader parameters.
 */
using UnityEngine;

public class CustomMask : MonoBehaviour
{
    [Range(0f, 1f)]
    public float MaskAlpha;
    private Vector2 m_Center_Normalized;
    private float m_Width_Normalized;
    private float m_Height_Normalized;

    private float m_Radius_Normalized;

    private void Start()
    {
        // The rectangle is centred at (800, 500) and is 500 by 300 pixels; on a 1920x1080 screen
        // this gives centre (0.417, 0.463), width 0.463 and height 0.278.
        SetRectangleParams(new Vector2(800, 500), 500, 300);

        Material mat = GetComponent<MeshRenderer>().material;
        mat.SetFloat("_Alpha", MaskAlpha);
        mat.SetFloat("_Aspect", (float)Screen.width / (float)Screen.height);
        mat.SetVector("_ClipParams", new Vector4(m_Center_Normalized.x, m_Center_Normalized.y, m_Width_Normalized / 2, m_Height_Normalized / 2));
    }

    private void SetRectangleParams(Vector2 center_InScreen, float width_InScreen, float height_InScreen)
    {
        m_Center_Normalized = new Vector2(center_InScreen.x / Screen.width, center_InScreen.y / Screen.height);
        // Width and height are both divided by Screen.height, so they share one unit, and the
        // _Aspect value set in Start carries the width-to-height ratio.
        m_Width_Normalized = width_InScreen / Screen.height;
        m_Height_Normalized = height_InScreen / Screen.height;
    }

    private void SetCircleParams(Vector2 center_InScreen, float radius_InScreen)
    {
        m_Center_Normalized = new Vector2(center_InScreen.x / Screen.width, center_InScreen.y / Screen.height);
        m_Radius_Normalized = radius_InScreen / Screen.height; // height as p remain aspect
    }
}
