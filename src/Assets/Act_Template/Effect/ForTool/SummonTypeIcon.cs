/*
 * Flips a two-sided icon in two halves: StartRotation turns it edge-on to 90 degrees, Midlle swaps
 * the front and back objects and turns on to 0 or 180 degrees, and isMove blocks new flips until
 * that second half ends.
 */
using UnityEngine;
using uTools;

public class SummonTypeIcon : MonoBehaviour
{
    [SerializeField] uTweenRotation tween;

    [SerializeField] GameObject front;
    [SerializeField] GameObject back;

    bool isMove = false;

    public bool isFront { get; private set; }

    public void Initialize()
    {
        isFront = true;
        isMove = false;
        front.SetActive(true);
        back.SetActive(false);
        tween.transform.SetLocalEulerAnglesY(0f);

        tween.onFinished.RemoveAllListeners();
        tween.onFinished.AddListener(Midlle);
    }

    public void StartRotation()
    {
        if (isMove)
        {
            return;
        }

        isMove = true;
        // isFront flips before the turn, so it already names the side Midlle will show; starting
        // from the front the icon ends at 180 degrees, and from the back at 0.
        isFront = !isFront;

        tween.onFinished.RemoveAllListeners();
        tween.onFinished.AddListener(Midlle);

        tween.from = tween.transform.localEulerAngles;
        tween.to = new Vector3(0f, 90f, 0f);
        tween.RePlay(uTools.PlayDirection.Forward);
    }

    public void Midlle()
    {
        front.SetActive(isFront);
        back.SetActive(!isFront);

        tween.onFinished.RemoveAllListeners();
        tween.onFinished.AddListener(() => {isMove = false;});

        tween.from = tween.transform.localEulerAngles;
        tween.to = new Vector3(0f, isFront ? 0f : 180f, 0f);
        tween.RePlay(uTools.PlayDirection.Forward);
    }
}
