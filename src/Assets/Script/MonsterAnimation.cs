using UnityEngine;

/// <summary>
/// モンスターのアニメーション (モンスターのプレハブに付く。街では実行時に付ける)
/// Animator の状態を切り替え、そのクリップのアニメーションイベント (AttackAction, FinishAttack, SkillAction, FinishSkill) を mb に渡す
/// </summary>
public class MonsterAnimation : MonoBehaviour
{
    public MonsterBase mb;

    private Animator animator;
    private string state = "Idle";
    private bool isEvent = true;
    private string nextState;
    private float nextStateTime;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    // 止められている間 (暗転中) はクリップも止まる
    void OnEnable()
    {
        if (animator != null)
            animator.speed = 1f;
    }

    void OnDisable()
    {
        if (animator != null)
            animator.speed = 0f;
    }

    /// <summary>
    /// 状態を最初から再生する
    /// </summary>
    public void Play(string _state)
    {
        isEvent = true;
        nextState = null;
        state = _state;
        if (animator != null)
            animator.Play(_state);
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
        state = _trigger;
        if (animator != null)
            animator.SetTrigger(_trigger);
    }

    void Update()
    {
        if (nextState == null)
            return;
        nextStateTime -= Time.deltaTime;
        if (nextStateTime <= 0f)
        {
            string trigger = nextState;
            nextState = null;
            Trigger(trigger);
        }
    }

    // アニメーションイベント: 攻撃とスキルは終わると Idle に戻る。mb がいなければ (街、ダイアログ) 何もしない

    public void AttackAction()
    {
        if (mb != null && isEvent)
            mb.AttackAction();
    }

    public void FinishAttack()
    {
        state = "Idle";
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
        state = "Idle";
        if (mb != null && isEvent)
            mb.FinishSkill();
    }
}
