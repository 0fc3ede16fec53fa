/*
 * In LateUpdate, after Update has moved the target, copies its local position plus offset.
 */
using UnityEngine;

public class ChaseObject : MonoBehaviour
{
    public Transform target;
    public Vector3 offset = Vector3.zero;

    void LateUpdate()
    {
        if (target != null)
        {
            transform.SetLocalPosition(target.localPosition + offset);
        }
    }
}
