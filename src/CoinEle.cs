/*
 * Animates one gold coin: it cycles through GameLogicManager's GoldCoinList frames and moves
 * linearly for 2 seconds to a fixed top-left target. It then fades out over 0.3 seconds, sends its
 * score as GiveMeSomeGold to the Taste or Promotion game window, and destroys itself. Init must
 * run before Start, because Start reads the position and mode that Init sets, and the frame loop
 * uses the Image that Init adds.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class CoinEle : MonoBehaviour,IMsgReceiver,IMsgSender
{
    private RectTransform rect_root;
    private float float_allTime;
    private int int_index;
    private Vector2 posS;
    private Vector2 posE;
    private LGameMode currentMode;
    private Image image_coin;
    private float float_endTime = 0.1f;
    private int int_score;
    public void Init(Transform root, Vector2 tempPosS, LGameMode mode, int tempScore)
    {
        root.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        root.localPosition = Vector3.zero;
        this.posS = tempPosS;
        currentMode = mode;
        int_score = tempScore;
        image_coin = this.gameObject.AddComponent<Image>();
        image_coin.sprite = Singleton<GameLogicManager>.Instance.GoldCoinList[0];
    }
	private void Start () {
        rect_root = this.GetComponent<RectTransform>();
        rect_root.anchoredPosition3D = posS;
        // The target's y grows on screens taller than 16:9. With a height-to-width ratio of 0.75,
        // the extra is (0.75 - 0.5625) * 960 = 180, so y becomes 674.
        float allw = (float)Screen.height / (float)Screen.width;
        float more = 0f;
        if (allw > 0.5625f)
        {
            more = (allw - 0.5625f) * 960f;
        }
        // Modes other than these two leave posE at zero.
        switch (currentMode)
        {
            case LGameMode.TasteMode:
                posE = new Vector2(-783f, 494f + more);
                break;
            case LGameMode.PromotionMode:
                posE = new Vector2(-783f, 494f + more);
                break;
        }
        rect_root.DOAnchorPos(posE, 2f).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed).OnComplete(MoveComplete);
    }
    private void MoveComplete()
    {
        image_coin.DOFade(0f, 0.3f).OnComplete(CoinDestroy);
    }
    private void CoinDestroy()
    {
        switch (currentMode)
        {
            case LGameMode.TasteMode:
                MsgDispatcher.SendEvent(this, WindowName.TasteGameWindow, "GiveMeSomeGold", int_score);
                break;
            case LGameMode.PromotionMode:
                MsgDispatcher.SendEvent(this, WindowName.PromotionGameWindow, "GiveMeSomeGold", int_score);
                break;
        }
        Destroy(this.gameObject);
    }
    /// <summary>
    /// Inside FixedUpdate, Time.deltaTime gives the fixed step. Each time the clock passes 0.1 s
    /// times the index, the next frame is shown, and reaching the list length resets both the clock
    /// and the index to 0.
    /// </summary>
    void FixedUpdate()
    {
        float_allTime += Time.deltaTime;
        if (float_allTime >= float_endTime * int_index)
        {
            int_index++;
            if (int_index == Singleton<GameLogicManager>.Instance.GoldCoinList.Length)
            {
                float_allTime = 0f;
                int_index = 0;
            }
            image_coin.sprite = Singleton<GameLogicManager>.Instance.GoldCoinList[int_index];
        }
    }
}
