/*
 * Each LateUpdate, sets local Y to minus the parent's local Y.
 */
using UnityEngine;

public class SkillColliderBoss2 : SkillColliderBossBase
{
    void LateUpdate()
    {
        transform.SetLocalPositionY(-transform.parent.localPosition.y);
    }
}
