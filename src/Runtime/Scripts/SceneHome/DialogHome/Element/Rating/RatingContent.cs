using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// レビューのお願いダイアログの中身 (文言とお礼のアイテム)
/// </summary>
public class RatingContent : MonoBehaviour
{
    [SerializeField]
    Text _title;

    [SerializeField]
    Text _message;

    [SerializeField]
    Text _positive;

    [SerializeField]
    Text _later;

    [SerializeField]
    Text _negative;

    [SerializeField]
    ObtainItemIcon _rewardIcon;

    public void SetInfo(MstRatingDto mstRatingDto)
    {
        if (mstRatingDto == null) { return; }

        if (_title != null) { _title.text = mstRatingDto.title; }
        if (_message != null) { _message.text = mstRatingDto.message; }
        if (_positive != null) { _positive.text = mstRatingDto.positive; }
        if (_later != null) { _later.text = mstRatingDto.later; }
        if (_negative != null) { _negative.text = mstRatingDto.negative; }

        if (_rewardIcon != null)
        {
            bool reward = mstRatingDto.mstType > 0 && mstRatingDto.mstId > 0 && mstRatingDto.volume > 0;
            _rewardIcon.gameObject.SetActive(reward);
            if (reward)
            {
                _rewardIcon.SetInfo(mstRatingDto.mstType, mstRatingDto.mstId, mstRatingDto.volume);
            }
        }
    }
}
