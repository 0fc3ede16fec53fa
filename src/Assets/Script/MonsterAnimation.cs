using UnityEngine;

/// <summary>
/// モンスターのアニメーション (モンスターのプレハブに付く。街では実行時に付ける)
/// Animator の状態を切り替え、アニメーションイベント (AttackAction, FinishAttack, SkillAction, FinishSkill) を mb に渡す
/// 状態機械 (RuntimeAnimatorController) が無い時は、下の時間割でイベントを自分で送る
/// </summary>
public class MonsterAnimation : MonoBehaviour
{
    public MonsterBase mb;

    // 状態機械が無い時のイベントの時間割 (状態に入ってからの秒)
    public float[] attackActionTimes = new float[] { 0.3f };
    public float attackFinishTime = 0.6f;
    public float[] skillActionTimes = new float[] { 0.4f, 0.8f };
    public float skillFinishTime = 1.2f;
    public float damageFinishTime = 0.5f;

    private Animator animator;
    private string state = "Idle";
    private float stateTime;
    private int eventIdx;
    private bool isEvent = true;
    private string nextState;
    private float nextStateTime;

    private bool isTimeline
    {
        get { return animator == null || animator.runtimeAnimatorController == null; }
    }

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    /// <summary>
    /// 状態を最初から再生する
    /// </summary>
    public void Play(string _state)
    {
        isEvent = true;
        nextState = null;
        if (animator != null)
            animator.Play(_state);
        StartState(_state);
    }

    public void SetTrigger(string _trigger)
    {
        isEvent = true;
        nextState = null;
        Trigger(_trigger);
    }

    /// <summary>
    /// _seconds 秒後にトリガーを引く
    /// </summary>
    public void SetTrigger(string _trigger, int _seconds)
    {
        nextState = _trigger;
        nextStateTime = _seconds;
    }

    /// <summary>
    /// ダイアログでの見せるだけの動き: バトルのイベントは送らない
    /// </summary>
    public void SetTriggerInDialog(string _trigger)
    {
        isEvent = false;
        nextState = null;
        Trigger(_trigger);
    }

    public bool IsState(string _state)
    {
        return state == _state;
    }

    private void Trigger(string _trigger)
    {
        if (animator != null)
            animator.SetTrigger(_trigger);
        // 同じ繰り返しの状態へのトリガーはそのまま続ける
        if (state == _trigger && !IsOneShot(_trigger))
            return;
        StartState(_trigger);
    }

    private void StartState(string _state)
    {
        state = _state;
        stateTime = 0f;
        eventIdx = 0;
    }

    private static bool IsSkillState(string _state)
    {
        return _state == "Skill" || _state == "Attack2" || _state == "Attack3";
    }

    /// <summary>
    /// 一度流れて Idle に戻る状態か
    /// </summary>
    private static bool IsOneShot(string _state)
    {
        return _state == "Attack" || _state == "Damage" || IsSkillState(_state);
    }

    void Update()
    {
        if (nextState != null)
        {
            nextStateTime -= Time.deltaTime;
            if (nextStateTime <= 0f)
            {
                string trigger = nextState;
                nextState = null;
                Trigger(trigger);
            }
        }

        stateTime += Time.deltaTime;
        string current = state;
        if (current == "Attack")
        {
            while (state == current && eventIdx < attackActionTimes.Length && stateTime >= attackActionTimes[eventIdx])
            {
                eventIdx++;
                if (isTimeline)
                    AttackAction();
            }
            if (state == current && eventIdx >= attackActionTimes.Length && stateTime >= attackFinishTime)
            {
                StartState("Idle");
                if (isTimeline)
                    FinishAttack();
            }
        }
        else if (IsSkillState(current))
        {
            while (state == current && eventIdx < skillActionTimes.Length && stateTime >= skillActionTimes[eventIdx])
            {
                eventIdx++;
                if (isTimeline)
                    SkillAction();
            }
            if (state == current && eventIdx >= skillActionTimes.Length && stateTime >= skillFinishTime)
            {
                StartState("Idle");
                if (isTimeline)
                    FinishSkill();
            }
        }
        else if (current == "Damage" && stateTime >= damageFinishTime)
        {
            StartState("Idle");
        }
    }

    // アニメーションイベント: mb がいなければ (街、ダイアログ) 何もしない

    public void AttackAction()
    {
        if (mb != null && isEvent)
            mb.AttackAction();
    }

    public void FinishAttack()
    {
        if (mb != null && isEvent)
            mb.FinishAttack();
    }

    public void SkillAction()
    {
        if (mb != null && isEvent)
            mb.SkillAction();
    }

    public void FinishSkill()
    {
        if (mb != null && isEvent)
            mb.FinishSkill();
    }
}
