using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// バトルのダメージ・回復の数字 (DimManager はこれを暗くしない)
/// 表示されると少し浮き上がって消え、ObjectPool で使い回される
/// </summary>
public class MonsterDamage : MonoBehaviour
{
    [SerializeField]
    private Text text;

    private float count;

    private float showTime { get { return 0.8f; } }
    private float riseSpeed { get { return 60f; } }

    public void SetDamage(string _text, Color _color)
    {
        text.text = _text;
        text.color = _color;
        count = 0f;
    }

    void Update()
    {
        count += Time.deltaTime;
        transform.AddLocalPositionY(riseSpeed * Time.deltaTime);
        if (count >= showTime)
            gameObject.SetActive(false);
    }
}
