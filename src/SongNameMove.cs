/*
 * Scrolls a song title Text leftward when its preferred width exceeds its parent's width. A click,
 * or the grandparent Toggle turning on, starts a linear DOTween move. Each finished move restarts
 * half the parent width right of the start and runs twice as long, repeating until ResetSongItem
 * kills the tween and restores the position.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SongNameMove : MonoBehaviour
{
    Text text_songName;
    RectTransform rec_parent;
    Vector3 posS;
    Vector3 posSelf;
    float float_time = 10;
    float float_speed = 10;
    float float_posXE;
    /// <summary>
    /// Prevents a second tween from starting while one runs.
    /// </summary>
    bool bool_dotween = false;
    // Use this for initialization
    private void Awake()
    {
        text_songName = transform.GetComponent<Text>();
        posS = transform.localPosition;
        rec_parent = transform.parent.GetComponent<RectTransform>();
        if (transform.parent.parent.GetComponent<Toggle>() != null)
        {
            transform.parent.parent.GetComponent<Toggle>().onValueChanged.AddListener((bool isOn) => {
                if (isOn)
                {
                    SongItemClick();
                }
            });
        }
    }

    public void SongItemClick()
    {
        if (text_songName.preferredWidth > rec_parent.sizeDelta.x && bool_dotween == false)
        {
            // The target lies one text width left of the current x; at x 0 with width 300 it is
            // -300.
            float_posXE = text_songName.transform.localPosition.x - text_songName.preferredWidth;
            text_songName.transform.DOLocalMoveX(float_posXE, float_time).SetEase(Ease.Linear).OnComplete(ResetSongText);
            bool_dotween = true;
        }
    }

    public void ResetSongItem()
    {
        bool_dotween = false;
        text_songName.transform.localPosition = posS;
        text_songName.transform.DOKill();
    }

    void ResetSongText()
    {
        text_songName.transform.localPosition = new Vector3(posS.x + (rec_parent.sizeDelta.x/2), text_songName.transform.localPosition.y);
        text_songName.transform.DOLocalMoveX(float_posXE, float_time*2).SetEase(Ease.Linear).OnComplete(ResetSongText);
    }
    void ResetTextPos()
    {
        text_songName.transform.localPosition = posSelf;
        text_songName.transform.DOLocalMoveX(float_posXE, float_time).SetEase(Ease.Linear).OnComplete(ResetTextPos);
    }
}
