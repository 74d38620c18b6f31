/*
 * Copies the transforms under this object into CarRoadPointsPositions at Awake, skipping index 0,
 * which GetComponentsInChildren fills with the object's own transform.
 */
using UnityEngine;

public class CarRoadPositions : MonoBehaviour
{
    public Transform[] CarRoadPointsPositions; //道路位置坐标数组
    private Transform[] positions;     //道路位置数组。
    void Awake()
    {   
        positions = this.GetComponentsInChildren<Transform>(); 
        CarRoadPointsPositions = new Transform[positions.Length - 1];
        for (int i=1;i< positions.Length;i++)
        {
            CarRoadPointsPositions[i - 1] = positions[i];
        }
    }
}
