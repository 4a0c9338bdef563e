/*
 * Lets the player pick a drum set and preview it. Toggles under grid store the chosen number in
 * the shared voice settings, point the drum prefab root at that set's folder, and save the
 * settings to an encrypted local file. Buttons under grid1 show that set's picture in the tip
 * panel. OnEnable replays the stored choice, so the prefab root matches it each time the window
 * opens.
 */
using LitJson;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
///<summary>
///鼓组
///</summary>
public class DrumSetWindow: BaseUIWindow
{
	private Transform grid;
	private Transform grid1;
	private GameObject btn_back;
	private GameObject object_tip;
	private GameObject btn_certain;
	private Image image_pic;


	public DrumSetWindow ()
	{
	}

	void Awake(){
		CurrentUIType.uiWindowType = UIWindowType.Normal;
		CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;
		grid = transform.Find ("Window/grid");
		grid1 = transform.Find ("Window/grid1");
		btn_back = transform.Find ("btn_back").gameObject;
		object_tip = transform.Find ("Tip").gameObject;
		btn_certain = transform.Find ("Tip/certain").gameObject;
		image_pic = transform.Find ("Tip/picture").GetComponent<Image> ();
		EventTriggerListener.Get (btn_back).onClick = delegate(GameObject go) {
			CloseUIWindow();
		};
		EventTriggerListener.Get (btn_certain).onClick = delegate(GameObject go) {
			object_tip.Hide();
		};
		for (int i = 0; i < grid.childCount; i++) {
			GameObject child = grid.GetChild (i).gameObject;
			// Child names must parse as integers. Each closure captures the copy made in its own
			// pass, not the loop counter.
			int int_temp = int.Parse (child.name);
			child.GetComponent<Toggle> ().onValueChanged.AddListener (delegate(bool isOn) {
				Singleton<GameManager>.Instance.voiceSetInfo.drumSet = int_temp;
				ResoursePath.Prefab_Drum = "Drum/" + Singleton<GameManager>.Instance.voiceSetInfo.drumSet + "/";
				WriteSetVoiceLocal();
			});
		}
		for (int i = 0; i < grid1.childCount; i++) {
			GameObject child = grid1.GetChild (i).gameObject;
			int int_temp = int.Parse (child.name);
			EventTriggerListener.Get (child).onClick = delegate(GameObject go) {
				image_pic.sprite = Resources.Load<Sprite>("Image/DrumSet/" + int_temp);
				object_tip.Show();
			};
		}
	}

	void OnEnable(){
		object_tip.Hide ();
		if (Singleton<GameManager>.Instance.voiceSetInfo.drumSet != 0) {
			GameObject obj = grid.Find (Singleton<GameManager>.Instance.voiceSetInfo.drumSet.ToString ()).gameObject;
			// Setting false first makes the later true a real change, so the toggle listener fires
			// and reapplies the prefab path and save. A stored value of 0 skips this.
			obj.GetComponent<Toggle> ().isOn = false;
			obj.GetComponent<Toggle> ().isOn = true;
		}
	}
	void WriteSetVoiceLocal(){
		string json = JsonMapper.ToJson (Singleton<GameManager>.Instance.voiceSetInfo);
		FileTool.EncryptCreateFile (Singleton<AliYunManager>.Instance.voiceSetPath, json);
	}
	void OnDisable(){

	}
}
