/*
 * Rocks the object about its local X axis by up to maxAngle degrees on a sine of time.
 */
using UnityEngine;

public class SinRot : MonoBehaviour
{
    public float Speed = 10;
    public float maxAngle = 30;
    private void Update()
    {
        transform.localEulerAngles = Vector3.right * Mathf.Sin(Time.time * Speed) * maxAngle;
    }

}
