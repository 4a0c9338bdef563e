/*
 * Drives one panel used in three modes, chosen by the integer passed to OpenPage: registering an
 * account, resetting a forgotten password, and changing the logged-in account's password. Awake
 * wires end-edit listeners that validate each input and cache it in the temp fields. It also wires
 * buttons that request a verification code or submit through the network singleton, each passing a
 * callback. OnEnable blanks every field and hides every mode-specific element, so nothing
 * mode-specific appears until OpenPage runs. Server callbacks check the JSON reply's code and
 * message, and coroutines run the resend countdown and a 2.5-second tip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using UnityEngine.EventSystems;

public class RegisterWindow : BaseUIWindow
{
	InputField input_name;
	InputField input_phone;

	InputField input_password;
	InputField input_check;
	InputField input_code;
	GameObject object_againGet;
	GameObject object_tip;

	GameObject object_successTip;
	GameObject btn_closeTip;

	GameObject btn_certain;
	GameObject btn_back;
	GameObject btn_sure;
	GameObject btn_getCode;

	GameObject object_registContent;
	GameObject object_resetContent;

	GameObject object_registBg;
	GameObject object_resetBg;

	Text text_content;
	Text text_time;
	Text text_phone;

	string tempName;
	string tempPhone;
	string tempCode;
	string tempPassword;
	string tempCheck;
	/// <summary>
	/// Seconds left before another code can be requested; set back to 60 on each successful code
	/// request and counted down by ShowAgainBtn.
	/// </summary>
	int int_time = 60;
	int int_handleType = 1; //1为注册 2为忘记密码 3为修改

	void Awake()
	{
		CurrentUIType.uiWindowType = UIWindowType.Fixed;
		MsgDispatcher.RegisterEvent(this, WindowName.RegisterWindow, "OpenPage", OpenPage);
		input_phone = transform.Find("content/phone").GetComponent<InputField>();
		input_name = transform.Find("content/name").GetComponent<InputField>();
		input_password = transform.Find("content/password").GetComponent<InputField>();
		input_check = transform.Find("content/surePassword").GetComponent<InputField>();
		input_code = transform.Find("content/code").GetComponent<InputField>();
		object_againGet = transform.Find("againGet").gameObject;
		text_time = object_againGet.transform.Find("time").GetComponent<Text>();
		object_tip = transform.Find("tip").gameObject;
		object_registBg = transform.Find("bg/registBg").gameObject;
		object_resetBg = transform.Find("bg/resetBg").gameObject;
		text_content = object_tip.transform.Find("content").GetComponent<Text>();
		object_successTip = transform.Find("Tip").gameObject;
		btn_closeTip = object_successTip.transform.Find("sure").gameObject;
		object_registContent = object_successTip.transform.Find("registContent").gameObject;
		object_resetContent = object_successTip.transform.Find("resetContent").gameObject;
		btn_back = transform.Find("backBtn").gameObject;
		btn_sure = transform.Find("btn_sure").gameObject;
		btn_getCode = transform.Find("btn_getCode").gameObject;
		btn_certain = transform.Find("btn_certain").gameObject;
		text_phone = transform.Find("content/Text_phone").GetComponent<Text>();

		input_name.onEndEdit.AddListener(AddListenerName);
		input_phone.onEndEdit.AddListener(AddListenerPhone);
		input_code.onEndEdit.AddListener(AddListenerCode);
		input_password.onEndEdit.AddListener(AddListenerPassword);
		input_check.onEndEdit.AddListener(AddListenerCheck);

		// In modes 1 and 2 the typed phone is sent only if it has exactly 11 characters and starts
		// with 1; a 10-character entry shows the tip instead. Mode 3 skips this check and always
		// requests with the logged-in account and type 2.
		EventTriggerListener.Get(btn_getCode).onClick = (GameObject go) =>
		{
			if(int_handleType != 3)
			{
				if(input_phone.text.Length == 11 )
				{
					string str_phone = input_phone.text.Substring(0,1);
					if(str_phone == "1")
					{
						int int_type = int_handleType;
						MidaFenGameNet.GetInstance().GetCode(input_phone.text,int_type,CodeServer);
					}
					else
					{
						StartCoroutine(ShowTimeTip("请输入正确的手机号"));
					}
				}
				else
				{
					StartCoroutine(ShowTimeTip("请输入正确的手机号"));
				}
			}
			else
			{
				MidaFenGameNet.GetInstance().GetCode(Singleton<GameManager>.Instance.userInfo.userAccount,2,CodeServer);
			}
		};

		EventTriggerListener.Get(btn_back).SetScaleChange(false).onClick = (GameObject go) =>
		{
			CloseUIWindow();
		};

		EventTriggerListener.Get(btn_sure).onClick = (GameObject go) =>
		{
			SendRegisterInfo();
		};

		EventTriggerListener.Get(btn_closeTip).onClick = (GameObject go) =>
		{
			CloseUIWindow();
		};

		EventTriggerListener.Get(btn_certain).onClick = (GameObject go) =>
		{
			ResetPassword();
		};
	}

	void OnEnable()
	{
		InitRegisterData();
	}

	/// <summary>
	/// param[0] must be a boxed int. Any value other than 1 or 2 falls into the mode 3 branch,
	/// which shows the account as text instead of the phone input. Both reset branches leave the
	/// name input hidden.
	/// </summary>
	public void OpenPage(object[] param)
	{
		int_handleType = (int)param[0];
		if(int_handleType == 1)
		{
			object_registBg.Show();
			btn_sure.Show();
			object_registContent.Show();
			input_name.gameObject.Show();
			input_phone.gameObject.Show();
		}
		else if( int_handleType == 2)
		{
			object_resetBg.Show();
			object_resetContent.Show();
			input_phone.gameObject.Show();
			btn_certain.Show();
		}
		else
		{
			object_resetBg.Show();
			text_phone.text = Singleton<GameManager>.Instance.userInfo.userAccount;
			object_resetContent.Show();
			btn_certain.Show();
		}
	}

	/// <summary>
	/// Runs on every enable, so a reopened window starts blank with every mode element hidden and
	/// only the get-code button shown.
	/// </summary>
	void InitRegisterData()
	{
		tempName = string.Empty;
		tempPhone = string.Empty;
		tempPassword = string.Empty;
		tempCheck = string.Empty;
		tempCode = string.Empty;
		input_name.text = string.Empty;
		input_phone.text = string.Empty;
		input_code.text = string.Empty;
		input_password.text = string.Empty;
		input_check.text = string.Empty;
		text_phone.text = string.Empty;
		object_againGet.Hide();
		text_time.text = string.Empty;
		object_resetContent.Hide();
		object_registContent.Hide();
		object_successTip.Hide();
		object_resetBg.Hide();
		object_registBg.Hide();
		btn_certain.Hide();
		btn_sure.Hide();
		input_name.gameObject.Hide();
		input_phone.gameObject.Hide();
		btn_getCode.gameObject.Show();
	}


	/// <summary>
	/// A 200 with message success hides the get-code button and restarts the countdown at 60. A 400
	/// shows the server's own message, and any other code is ignored silently.
	/// </summary>
	void CodeServer(JsonData data)
	{
		string str_code = data["code"].ToString();
		string str_message = data["message"].ToString();
		if (str_code == "200" && str_message == "success")
		{
			int_time = 60;
			btn_getCode.gameObject.Hide();
			StartCoroutine(ShowAgainBtn());
		}
		else if (str_code == "400" )
		{
			StartCoroutine(ShowTimeTip(str_message));
		}
	}

	/// <summary>
	/// Only length is checked. For example, an empty entry or a 7-character entry is rejected with
	/// a tip and cleared from both the cache and the field.
	/// </summary>
	void AddListenerName(string param)
	{
		tempName = param;
		if(tempName.Length < 2 || tempName.Length > 6)
		{
			ToastShowTip("请输入2-6位中文");
			tempName = string.Empty;
			input_name.text = string.Empty;
		}
	}

	/// <summary>
	/// An empty entry is kept without a tip. Anything else that is not 11 characters starting with
	/// 1 is cleared from the cache and the field.
	/// </summary>
	void AddListenerPhone(string param)
	{
		tempPhone = param;
		if(param.Length > 0)
		{
			string str_phone = tempPhone.Substring(0,1);
			if(tempPhone.Length != 11 ||str_phone != "1")
			{
				ToastShowTip("请输入正确的手机号格式");
				tempPhone = string.Empty;
				input_phone.text = string.Empty;
			}
		}
	}

	void AddListenerCode(string param)
	{
		tempCode = param;
	}

	/// <summary>
	/// Acts only while some InputField is selected; otherwise the cached value stays unchanged.
	/// Empty input passes, but 1 to 5 or more than 12 characters are cleared. For example, 5
	/// characters are rejected, while 6 or 12 are kept.
	/// </summary>
	void AddListenerPassword(string param)
	{
		if(IsFocusOnInputText())
		{
			tempPassword = param;
			if(tempPassword.Length > 12 || (tempPassword.Length < 6 && tempPassword.Length > 0))
			{
				ToastShowTip("请输入6-12位密码");
				tempPassword = string.Empty;
				input_password.text = string.Empty;
			}
		}
	}

	/// <summary>
	/// Applies the same focus guard and 6-12 length rule to the confirmation field.
	/// </summary>
	void AddListenerCheck(string param)
	{
		if(IsFocusOnInputText())
		{
			tempCheck = param;
			if(tempCheck.Length > 12 || (tempCheck.Length < 6 &&tempCheck.Length > 0) )
			{
				ToastShowTip("请输入6-12位密码");
				tempCheck = string.Empty;
				input_check.text = string.Empty;
			}
		}
	}


	/// <summary>
	/// All five fields must be non-empty. The match check compares the cached temp values, while
	/// the request itself sends the fields' current text.
	/// </summary>
	void SendRegisterInfo()
	{
		if (input_name.text.Length > 0 && input_phone.text.Length > 0  && input_code.text.Length > 0 && input_password.text.Length > 0 && input_check.text.Length > 0)
		{
			if(tempCheck != tempPassword)
			{
				ToastShowTip("两次输入的密码不一致");
			}
			else
			{
				MidaFenGameNet.GetInstance().GetRegisterUser(input_name.text,input_phone.text,input_password.text,input_code.text,RegisterServer);
			}
		}
		else
		{
			StartCoroutine(ShowTimeTip("请填写完整的信息"));
		}
	}

	/// <summary>
	/// Used by modes 2 and 3: the code and both passwords must be filled and match. The phone comes
	/// from the input in mode 2 and from the logged-in account in mode 3, and an empty phone stops
	/// with the incomplete-info tip.
	/// </summary>
	void ResetPassword()
	{
		if( input_code.text.Length > 0 && input_password.text.Length > 0 && input_check.text.Length > 0)
		{
			if(tempCheck != tempPassword)
			{
				ToastShowTip("两次输入的密码不一致");
			}
			else
			{
				string str_phone = input_phone.text;
				if(int_handleType == 3)
				{
					str_phone = Singleton<GameManager>.Instance.userInfo.userAccount;
				}
				if (str_phone.Length > 0)
				{
					MidaFenGameNet.GetInstance().ResettUserPassword(int_handleType,str_phone,input_password.text,input_code.text,ResetServer);
				}
				else
				{
					StartCoroutine(ShowTimeTip("请填写完整的信息"));
				}
			}
		}
		else
		{
			StartCoroutine(ShowTimeTip("请填写完整的信息"));
		}

	}

	/// <summary>
	/// On success the overlay shows its register text, and its sure button closes the window; 402
	/// and 400 map to fixed tips.
	/// </summary>
	void RegisterServer(JsonData data)
	{
		string str_code = data["code"].ToString();
		string str_message = data["message"].ToString();
		if (str_code == "200" && str_message == "success")
		{
			object_registContent.Show();
			object_successTip.Show();
		}
		else if (str_code == "402")
		{
			StartCoroutine(ShowTimeTip("该手机号已经注册"));
		}
		else if (str_code == "400")
		{
			StartCoroutine(ShowTimeTip("请输入正确的验证码"));
		}
	}

	/// <summary>
	/// Follows the same pattern as RegisterServer for the reset flow, but has no 402 branch.
	/// </summary>
	void ResetServer(JsonData data)
	{
		string str_code = data["code"].ToString();
		string str_message = data["message"].ToString();
		if (str_code == "200" && str_message == "success")
		{
			object_resetContent.Show();
			object_successTip.Show();
		}
		else if (str_code == "400")
		{
			StartCoroutine(ShowTimeTip("请输入正确的验证码"));
		}
	}

	void ToastShowTip(string tip)
	{
		StartCoroutine(ShowTimeTip(tip));
	}

	/// <summary>
	/// Displays int_time once per second. When it reaches 0 the countdown hides and the get-code
	/// button returns; one more decrement to -1 ends the loop. For example, starting from 60 the
	/// button reappears after 60 waits.
	/// </summary>
	IEnumerator ShowAgainBtn()
	{
		while(int_time >= 0)
		{
			object_againGet.Show();
			text_time.text = int_time.ToString();
			if(int_time == 0)
			{
				object_againGet.Hide();
				btn_getCode.gameObject.Show();
				text_time.text = string.Empty;
			}
			yield return new WaitForSeconds(1f);
			int_time --;
		}
	}

	/// <summary>
	/// Each call runs its own coroutine, so when tips overlap, the earlier one hides and clears the
	/// later tip once its own 2.5 seconds end.
	/// </summary>
	IEnumerator ShowTimeTip(string param)
	{
		object_tip.Show();
		text_content.text = param;
		yield return new WaitForSeconds(2.5f);
		object_tip.Hide();
		text_content.text = string.Empty;
	}

	/// <summary>
	/// Returns true only when the event system's selected object has an InputField component.
	/// </summary>
	bool IsFocusOnInputText()
	{
		if(EventSystem.current.currentSelectedGameObject == null)
		{
			return false;
		}
		if(EventSystem.current.currentSelectedGameObject.GetComponent<InputField>() != null)
		{
			return true;
		}
		return false;
	}

}
