/*
 * Lets the user pick one class from GameManager.Instance.classRankList and writes its token to
 * GameManager.Instance.selectToken. The list lives under the close object, which works as a
 * dropdown: the select button shows it, and clicking it or choosing an item hides it. OnEnable
 * rebuilds one item per class and labels the select button with the class whose token matches the
 * current selection.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;

/* 选择班级面板 */
public class ClassSelectWindow: BaseUIWindow
{
    private Transform window;
    private Transform grid;
    private Transform bar;

    private GameObject btn_close;
    private GameObject btn_select;

    private Text text_selectName;

    // Use this for initialization
    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;
        CurrentUIType.uiWindowType = UIWindowType.Fixed;

        btn_close = transform.Find("close").gameObject;
        btn_select = transform.Find("select").gameObject;

        grid = transform.Find("close/window/grid");
        bar = transform.Find("close/window/bar");

        text_selectName = transform.Find("select/name").GetComponent<Text>();

        EventTriggerListener.Get(btn_close).SetScaleChange(false).onClick = delegate
        {
            btn_close.Hide();
        };

        EventTriggerListener.Get(btn_select).SetScaleChange(false).onClick = delegate
        {
            btn_close.Show();
        };
    }

    void OnEnable()
    {
        grid.gameObject.DestroyChild();
        bar.GetComponent<Scrollbar>().value = 1;

        // The list starts closed each time the panel is enabled.
        btn_close.Hide();
        for (int i = 0; i < GameManager.Instance.classRankList.Count; i++)
        {
            // If no token matches, the label keeps its previous text; if several match, the last
            // one wins.
            if (GameManager.Instance.classRankList[i].token == GameManager.Instance.selectToken)
            {
                text_selectName.text = GameManager.Instance.classRankList[i].name;
            }
            CreatPrefab(GameManager.Instance.classRankList[i]);
        }
    }

    private void CreatPrefab(ClassRankInfo tempInfo)
    {
        GameObject prefab = Resources.Load("PrefabData/classSelectItem") as GameObject;

        GameObject go = Instantiate(prefab, grid) as GameObject;
        go.name =tempInfo.token;

        go.transform.Find("name").GetComponent<Text>().text = tempInfo.name;

        // selectToken is shared state: LocalClassRoomWindow's BeginClass resets it to the user's
        // own token.
        RegisterButtonClick(go, () => {
            text_selectName.text = tempInfo.name;
                GameManager.Instance.selectToken = tempInfo.token;
                btn_close.Hide();
            },true);
    }
}
