/*
 * Labels the object on screen with the LOD level from the assigned LODSwitcher, placed offsetY
 * units above the object.
 */
using UnityEngine;

public class SimpleLODShowInfo : MonoBehaviour
{
    public LODSwitcher lodSwitcher;
    public float offsetY = 2;

    void OnGUI()
    {
        if (lodSwitcher != null)
        {
            Vector3 point = Camera.main.WorldToScreenPoint(transform.position + new Vector3(0, offsetY, 0));
            // The label is drawn only when the point is in front of the camera. GUI space has y
            // pointing down, hence Screen.height minus y.
            if (point.z > 0)
            {
                GUIStyle gUIStyle = new GUIStyle(GUI.skin.label);
                gUIStyle.normal.textColor = Color.black;
                gUIStyle.alignment = TextAnchor.LowerCenter;
                GUI.Label(new Rect(point.x - 50, Screen.height - point.y - 20, 100, 20), "LOD " + lodSwitcher.GetLODLevel(), gUIStyle);
            }
        }
    }
}
