/*
 * Routes Unity EventSystem pointer, selection and drag callbacks on one GameObject to public
 * delegate fields that other code assigns after calling Get. When scaling is on, a pointer or
 * selection event first plays a short DOTween yoyo scale to size and back, and the delegate runs
 * only when that tween completes. isCanClick stays false during the tween, so every handler, drags
 * included, ignores events until the animation ends. Update watches a held pointer and, once it
 * has been down long enough, calls onPress again and again. Setup is Get(go), then optionally
 * SetSize and SetScaleChange chained, then the delegate assignments.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class EventTriggerListener : EventTrigger
{
    /// <summary>
    /// Every delegate is passed the GameObject this component is attached to.
    /// </summary>
    public delegate void VoidDelegate(GameObject go);//定义委托，用来声明事件函数
    public VoidDelegate onClick;//声明委托变量
    public VoidDelegate onDown;//声明委托变量
    public VoidDelegate onEnter;//声明委托变量
    public VoidDelegate onExit;//声明委托变量
    public VoidDelegate onUp;//声明委托变量
    public VoidDelegate onSelect;//声明委托变量
    public VoidDelegate onUpdateSelect;//声明委托变量

    /// <summary>
    /// The drag delegates never play the scale animation or a sound, but they are still skipped
    /// while isCanClick is false.
    /// </summary>
    public VoidDelegate my_DragEnd;
    public VoidDelegate my_DragBegin;
    public VoidDelegate my_Drag;

	/// <summary>
	/// Unlike the other delegates, onPress is driven from Update and repeats for as long as the
	/// pointer stays down.
	/// </summary>
	public VoidDelegate onPress;//长按触发

    /// <summary>
    /// One static field is shared by every instance: Get writes it, and SetSize and SetScaleChange
    /// return it, so a chain returns whichever component Get fetched most recently.
    /// </summary>
    static EventTriggerListener lister;//静态变量
    private bool isPointerDown;//是否按下
    private float timePointerDown;//按下的时间
    /// <summary>
    /// Countdown between repeated onPress calls. It starts at 0, so the first call happens on the
    /// first frame past the threshold. It is not reset on release, so the next hold starts from
    /// whatever remains, at most 0.08.
    /// </summary>
    private float runTime;//运行的时间

    private bool isChange=true;//标记是否会触发缩放
    private float size=0.85f;//标记缩放的倍数
    /// <summary>
    /// Cleared when a scale tween starts and set again in its OnComplete, so events that arrive
    /// during the roughly 0.2 second animation are dropped, not queued.
    /// </summary>
    private bool isCanClick=true;//做判断，动画播放时候不会再触发

    private float timeLongPress=0.5f;//按下超过该时长后触发长按事件

    /// <summary>
    ///给按钮注册事件的静态函数
    /// </summary>
    public static EventTriggerListener Get(GameObject go)
    {
        // Reuses an existing component, so repeated Get calls on the same object keep and share
        // its delegates.
        lister = go.GetComponent<EventTriggerListener>();
        if (lister == null) lister = go.AddComponent<EventTriggerListener>(); 
        //如果go没有绑定EventTriggerListener组件就添加一个，有绑定的话就返回绑定的该脚本
        return lister;
    }
	//设置缩放的倍数
    public EventTriggerListener SetSize(float x)
    {
        // DOScale(float) sets a uniform absolute localScale, so 0.85 means 0.85 on every axis and
        // is not relative to the current scale.
        size = x;
        return lister;
    }
	//设置是否缩放
    public EventTriggerListener SetScaleChange(bool change = false)
    {
        // The parameter defaults to false, so calling SetScaleChange() with no argument turns the
        // animation off.
        isChange = change;
        return lister;
    }

	//点击
    public override void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null && isCanClick)
        {
            if (isChange)//如果是只改变大小
            {
                AudioManager.GetInstance().PlaySoundEffect("ClickSound");
                isCanClick = false;
                // Two Yoyo loops of 0.1s each shrink the object to size and bring it back, 0.2s in
                // total. SetUpdate(true) runs the tween on unscaled time, so it also completes
                // while Time.timeScale is 0, and onClick fires only after it finishes.
                transform.DOScale(size, 0.1f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo).SetUpdate(true).OnComplete(() =>
                {
                    onClick(gameObject);
                    isCanClick = true;
                });
            }
            else
            {
                AudioManager.GetInstance().PlaySoundEffect("ClickSound");
                // Without scaling, the sound and the callback happen in the same call.
                onClick(gameObject);
            }
        }      
    }


    //按下
    public override void OnPointerDown(PointerEventData eventData)
    {
        isPointerDown = true;
        // Overwritten on every press, so Update compares against 1.0 second, not the field's
        // initial 0.5.
        timeLongPress = 1.0f;
        // Time.time is scaled time, so the hold timer does not advance while Time.timeScale is 0.
        timePointerDown = Time.time;

        // With scaling on, onDown is delayed by the 0.2s tween, and isCanClick blocks an onUp or
        // onClick that arrives during it.
        if (onDown != null && isCanClick)//若果变量里存储的有方法
        {
            if (isChange)
            {
                isCanClick = false;
                transform.DOScale(size, 0.1f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo).SetUpdate(true).OnComplete(() =>
                {
                    onDown(gameObject);//执行方法注入的委托onDown
                    isCanClick = true;
                });
            }
            else
            {
                onDown(gameObject);//执行方法注入的委托onDown
            }
        }
    }

    //当鼠标挪入挪出的时候
    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (onEnter != null && isCanClick)
        {
            if (isChange)
            {
                isCanClick = false;
                transform.DOScale(size, 0.1f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo).SetUpdate(true).OnComplete(() =>
                {
                    onEnter(gameObject);//执行方法注入的委托onEnter
                    isCanClick = true;
                });
            }
            else
            {
                onEnter(gameObject);
            }
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        // Leaving the object counts as a release, which stops long-press repeats when the pointer
        // slides off.
        isPointerDown = false;
        if (onExit != null && isCanClick)
        {
            if (isChange)
            {
                isCanClick = false;
                transform.DOScale(size, 0.1f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo).SetUpdate(true).OnComplete(() =>
                {
                    onExit(gameObject);//执行方法注入的委托onExit
                    isCanClick = true;
                });
            }
            else
            {
                onExit(gameObject);
            }
        }
    }

    //鼠标抬起
    public override void OnPointerUp(PointerEventData eventData)
    {
        // Clearing the flag here stops Update's onPress loop even when onUp itself is null.
        isPointerDown = false;
        if (onUp != null && isCanClick)
        {
            if (isChange)
            {
                isCanClick = false;
                transform.DOScale(size, 0.1f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo).SetUpdate(true).OnComplete(() =>
                {
                    onUp(gameObject);//执行方法注入的委托onUp
                    isCanClick = true;
                });
            }
            else
            {
                onUp(gameObject);
            }
        }
    }

    //选中对象
    public override void OnSelect(BaseEventData eventBaseData)
    {
        if (onSelect != null && isCanClick)
        {
            if (isChange)
            {
                isCanClick = false;
                transform.DOScale(size, 0.1f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo).SetUpdate(true).OnComplete(() =>
                {
                    onSelect(gameObject);//执行方法注入的委托onSelect
                    isCanClick = true;
                });
            }
            else
            {
                onSelect(gameObject);
            }
        }
    }

    //更新选中的对象
    public override void OnUpdateSelected(BaseEventData eventBaseData)
    {
        // The EventSystem sends UpdateSelected every frame to the selected object, so with scaling
        // on the tween replays back to back and onUpdateSelect fires about every 0.2s.
        if (onUpdateSelect != null && isCanClick)
        {
            if (isChange)
            {
                isCanClick = false;
                transform.DOScale(size, 0.1f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo).SetUpdate(true).OnComplete(() =>
                {
                    onUpdateSelect(gameObject);//执行方法注入的委托onUpdateSelect
                    isCanClick = true;
                });
            }
            else
            {
                onUpdateSelect(gameObject);
            }
        }
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        if (my_DragEnd != null && isCanClick)
        {
            my_DragEnd(gameObject);
        }
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        if (my_DragBegin != null && isCanClick)
        {
            my_DragBegin(gameObject);
        }
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (my_Drag != null && isCanClick)
        {
            my_Drag(gameObject);
        }
    }

    private void Update()
    {
        if (isPointerDown)
        {
            float time = Time.time - timePointerDown;//获取长按时长
            // Example: a press at Time.time 2.0 with a threshold of 1.0 starts the repeats on the
            // first frame after 3.0.
            if (time> timeLongPress)//长按时长大于设定时长
            {
                if (onPress!=null)
                {
                    // After each call runTime is reset to 0.08 and counts down by frame time, so
                    // onPress repeats roughly every 0.08s, at most once per frame.
                    runTime -= Time.deltaTime;
                    if (runTime < 0)
                    {
                        onPress(this.gameObject);
                        runTime = 0.08f;
                    }
                }
            }
        }
    }
}
