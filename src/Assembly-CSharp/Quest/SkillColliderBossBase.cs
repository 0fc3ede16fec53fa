/*
 * Forwards 2D trigger enter and exit with objects named BodyCollider to the nearest ancestor
 * BossBase, passing the MonsterBase on the collider's parent along with this component. Unlike the
 * monster version, no dead or battle check is made here.
 */
using UnityEngine;

public class SkillColliderBossBase : MonoBehaviour
{

    /// <summary>
    /// Found on the first matching trigger by walking up parents, then reused.
    /// </summary>
    private BossBase bb;
    /// <summary>
    /// Public, so Unity serializes it and each attack collider can be set apart per object.
    /// </summary>
    public BossSkillType bossSkillType;

    private void OnTriggerEnter2D(Collider2D _coll)
    {
        if (_coll.gameObject.name == "BodyCollider")
        {
            MonsterBase mbGuest = _coll.transform.parent.GetComponent<MonsterBase>();

            if (bb == null)
            {
                Transform t = transform;
                while (bb == null)
                {
                    t = t.parent;
                    bb = t.GetComponent<BossBase>();
                }
            }

            // Passing this lets the boss tell which attack collider was touched.
            bb.BossAttackTriggerEnter(mbGuest, this);
        }
    }
    private void OnTriggerExit2D(Collider2D _coll)
    {
        if (_coll.gameObject.name == "BodyCollider")
        {
            MonsterBase mbGuest = _coll.transform.parent.GetComponent<MonsterBase>();

            if (bb == null)
            {
                Transform t = transform;
                while (bb == null)
                {
                    t = t.parent;
                    bb = t.GetComponent<BossBase>();
                }
            }

            bb.BossAttackTriggerExit(mbGuest, this);
        }
    }
}
