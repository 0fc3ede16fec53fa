/*
 * Forwards 2D trigger contacts with objects named BodyCollider to the nearest ancestor
 * MonsterBase, passing the MonsterBase found on that collider's parent. Enter is forwarded only
 * for guests that are alive and in battle, while exit is forwarded for every matching collider.
 */
using UnityEngine;

public class SkillColliderBase : MonoBehaviour
{
    /// <summary>
    /// Owner found on the first matching trigger by walking up the hierarchy, then reused.
    /// </summary>
    private MonsterBase mb;

    private void OnTriggerEnter2D(Collider2D _coll)
    {
        if (_coll.gameObject.name == "BodyCollider")
        {
            MonsterBase mbGuest = _coll.transform.parent.GetComponent<MonsterBase>();

            if (mb == null)
            {
                Transform t = transform;
                // Stops at the closest ancestor with MonsterBase, starting from this object's
                // parent.
                while (mb == null)
                {
                    t = t.parent;
                    mb = t.GetComponent<MonsterBase>();
                }
            }

            // Exit has no such check, so SkillTriggerExit can arrive for a guest whose enter was
            // skipped.
            if (mbGuest.isDead == false && mbGuest.isBattle == true)
            {
                mb.SkillTriggerEnter(mbGuest);
            }
        }
    }
    private void OnTriggerExit2D(Collider2D _coll)
    {
        if (_coll.gameObject.name == "BodyCollider")
        {
            MonsterBase mbGuest = _coll.transform.parent.GetComponent<MonsterBase>();

            if (mb == null)
            {
                Transform t = transform;
                while (mb == null)
                {
                    t = t.parent;
                    mb = t.GetComponent<MonsterBase>();
                }
            }

            mb.SkillTriggerExit(mbGuest);
        }
    }
}
