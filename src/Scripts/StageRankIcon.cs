/*
 * Shows a stage rank as stars. Reset collects the first child's children, and SetInfo lights the
 * first rank of them, hiding the whole icon when rank is 0 or less.
 */
using UnityEngine;

public class StageRankIcon : MonoBehaviour {

    [SerializeField]
    private GameObject[] starIcon;

    void Reset()
    {
        starIcon = new GameObject[transform.GetChild(0).childCount];
        for (int i = 0, max = transform.GetChild(0).childCount; i < max; i++)
        {
            starIcon[i] = transform.GetChild(0).GetChild(i).gameObject;
        }
    }

    public void SetInfo(int _rank)
    {
        for (int i =0, max = starIcon.Length; i < max; i++)
        {
            starIcon[i].SetActive(_rank > i);
        }

        this.gameObject.SetActive(_rank > 0);
    }
}
