/*
 * Each LateUpdate, sets local Y to minus the parent's local Y.
 */
using UnityEngine;

public class SkillCollider2 : SkillColliderBase
{
    void LateUpdate()
    {
        transform.SetLocalPositionY(-transform.parent.localPosition.y);
    }
}
