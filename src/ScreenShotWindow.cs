/*
 * Draws the current song's drum score from its local MIDI file into a grid of preview rows, then
 * captures the UI camera page by page into PNG files. The shot button shows the page and the QR
 * overlay and calls InitData, which loads the MIDI through LoadMidiInfo. Its callback builds a
 * header row plus one row per score line with CreatePreviewNote, then arms the timer in Update.
 * Every 0.15 seconds of unscaled time Doit saves the view as a numbered PNG, and 0.08 seconds
 * later removes up to twelve rows from the front of the grid; once the grid is empty the page
 * hides. A separate button opens the screenshot folder through cmd.exe on a background thread.
 */
using UnityEngine;using UnityEngine.UI;using UnityMidi;
using System.Collections.Generic;using System;using System.Threading;
public class ScreenShotWindow : BaseUIWindow {
    /// <summary>
    /// width and height size the capture rectangle, XPos and YPos offset it, and tempTime is the
    /// countdown to the next capture.
    /// </summary>
    public int width=1487;public int height=2105;private float tempTime=0.15f;
    /// <summary>
    /// index is both the page label and the PNG file name; isBegin gates the capture loop in
    /// Update.
    /// </summary>
    private int index=1;public int XPos;public int YPos;private bool isBegin;
    private Text text_tips,text_page;private GameObject btn_close,gameObject_page,par_drum,gameobject_QR;
    private Button btn_shotScreen,btn_openFile;private string recordId=string.Empty;
    #region 字段对象
    void Awake(){
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;CurrentUIType.uiWindowType = UIWindowType.Fixed;
        par_drum=transform.Find("page/window/grid").gameObject;
        btn_close = transform.Find("page/close").gameObject;btn_openFile = transform.Find("Open").GetComponent<Button>();
        text_tips = transform.Find("page/tips").GetComponent<Text>();text_page = transform.Find("page/page").GetComponent<Text>();
        gameObject_page = transform.Find("page").gameObject;btn_shotScreen = transform.Find("Button").GetComponent<Button>();
        // The MidiPlayer instance is fetched here and the result is discarded.
        gameobject_QR = transform.Find("page/QR").gameObject;MidiPlayer.GetInstance();
        // The QR object is shown before the rows are built so that it appears in the first
        // captured page; Doit hides it after that page.
        btn_shotScreen.onClick.AddListener(delegate () { gameObject_page.Show();gameobject_QR.Show();InitData();  });
        // The folder name is appended directly to rootPath with no separator added.
        btn_openFile.onClick.AddListener(delegate () {string path=Singleton<AliYunManager>.Instance.rootPath+"ScreenShot";OpenDirectory(path); });
        EventTriggerListener.Get(btn_close).onClick = delegate (GameObject go) { gameObject_page.Hide(); };
    }
    void InitData() {
        // If the song's MIDI file does not exist, only the music stop and the tips reset happen,
        // and no rows are built or captured.
        AudioManager.GetInstance().StopBGM();text_tips.text = string.Empty;
        string path=Singleton<AliYunManager>.Instance.midiFilePathLocal+Singleton<GameManager>.Instance.currentSongInfo.songId+".ldmid";
        if(FileTool.BoolExistFile(path)) { LoadMidiInfo(path, -1, delegate() {
                // The header row reuses the shotItem row prefab: its notation container "par" is
                // hidden and its "1" block shows the song name and tempo.
                GameObject prefab=Resources.Load("PrefabData/shotItem")as GameObject;
                GameObject head=Instantiate(prefab,par_drum.transform);head.name="head";
                GameObject par=head.transform.Find("par").gameObject;par.Hide();
                GameObject one=head.transform.Find("1").gameObject;one.Show();
                head.transform.Find("1/name").GetComponent<Text>().text=Singleton<GameManager>.Instance.currentSongInfo.songName;
                // The cast truncates the tempo, e.g. 120.7 is shown as "120".
                head.transform.Find("1/speed").GetComponent<Text>().text=((int)MidiPlayer.GetInstance().Tempo).ToString();CreatePreviewNote(par_drum.transform);
                // The state is reset so the first capture happens 0.15 seconds after the rows
                // exist, starting at page 1.
                btn_close.Hide();tempTime=0.15f;isBegin=true;index=1;
            });}
    }
    #endregion
    void Update() {
        if(isBegin) {
            // Unscaled time keeps the capture running even when Time.timeScale is 0.
            tempTime-=Time.unscaledDeltaTime;
            if(tempTime<0) {
                // The timer is reset instead of reduced by the overshoot, so the gap between
                // captures is at least 0.15 seconds.
                tempTime = 0.15f;                Doit();}
        }
    }
    /// <summary> 截图算法 </summary>
    void Doit() {
        // Destroy is deferred, so removed rows stop counting only after the 0.08 second delayed
        // removal has finished, which is before the next 0.15 second tick.
        if(par_drum.transform.childCount>0) {
            text_page.text = "- "+ index + " -";
            // For example, page 3 of song "A" is written to rootPath + "ScreenShot/A/3.png".
            var path=Singleton<AliYunManager>.Instance.rootPath+"ScreenShot/"+Singleton<GameManager>.Instance.currentSongInfo.songName+"/"+index+".png";
            CaptureScreenshot(path, width, height, XPos,YPos);
            CommonInterface.GetInstance().DelayDoRealTime(delegate() {
                int num=12;
                // Because index only grows from 1, the QR overlay is present only in the first
                // page's capture.
                index++;if(index>1) {gameobject_QR.Hide();}
                // num is min(12, childCount): for 30 rows the passes remove 12, 12 and 6, so three
                // pages are saved before the grid is empty.
                if(par_drum.transform.childCount<12) { num=par_drum.transform.childCount; }
                // GetChild(i) stays valid in this loop because Destroy does not detach children
                // until the end of the frame.
                for(int i=0;i<num;i++) { Destroy(par_drum.transform.GetChild(i).gameObject); }
            },0.08f);
        }else {
            isBegin = false;gameObject_page.Hide();
        }
    }
    #region 截图算法
    /// <summary>
    /// The UI camera is rendered into a width by height RenderTexture, and the readable area
    /// shrinks by the absolute offsets. For example, with width 1487 and x = -100 the texture is
    /// 1387 wide and is read from 0; with x = 100 it is read from 100 and is again 1387 wide.
    /// </summary>
    private void CaptureScreenshot(string shareImagePath, int width, int height, int x = 0, int y = 0) {
        Rect myRect = new Rect(x, y, width, height);RenderTexture render = new RenderTexture((int)myRect.width, (int)myRect.height, 80);
        int num1=Mathf.Abs(x);int num2=Mathf.Abs(y);Texture2D texture = new Texture2D(width-num1, height-num2, TextureFormat.RGB24, false);
        // The target is cleared right after the render, so the camera goes back to drawing to the
        // screen.
        UIMaskManager.GetInstance().sUICamera.targetTexture = render;UIMaskManager.GetInstance().sUICamera.Render();UIMaskManager.GetInstance().sUICamera.targetTexture = null;
        // ReadPixels reads from RenderTexture.active, so the previous active texture is saved and
        // restored around the read.
        RenderTexture prev = RenderTexture.active;RenderTexture.active = render;
        texture.ReadPixels(new Rect(Mathf.Max(x,0), Mathf.Max(y,0), width-num1, height-num2), 0, 0);texture.Apply();RenderTexture.active = prev;byte[] bytes = texture.EncodeToPNG(); //将图片编码为PNG
        // A new texture and render target are allocated on every call, so both are destroyed after
        // writing the file.
        FileTool.CreateFile(shareImagePath, bytes);Destroy(texture);Destroy(render);
    }
    /// <summary>
    /// Running on a thread keeps WaitForExit from blocking the Unity main thread.
    /// </summary>
    public void OpenDirectory(string path) { Thread thread = new Thread(new ParameterizedThreadStart(CmdOpenDirectory));thread.Start(path);}
    private void CmdOpenDirectory(object obj){
        System.Diagnostics.Process p= new System.Diagnostics.Process();p.StartInfo.FileName = "cmd.exe";
        // The empty quoted argument fills the window-title slot of start, so the quoted path is
        // treated as the target.
        p.StartInfo.Arguments = "/c start \"\" \"" + obj.ToString() + "\"";Debug.Log(p.StartInfo.Arguments);
        p.StartInfo.UseShellExecute = false;p.StartInfo.RedirectStandardInput = true;p.StartInfo.RedirectStandardOutput = true;
        p.StartInfo.RedirectStandardError=true;p.StartInfo.CreateNoWindow=true;p.Start();p.WaitForExit();p.Close();
    }
    #endregion
    #region 生成元素
    /// <summary>
    /// Each note head is placed at half scale and tinted black, with its marks positioned from the
    /// note's x and the line's y.
    /// </summary>
    private void CreateNote(List<MidiNoteInfo> midiInfo,Transform par,float lineY)
    {
        for(var i=0;i<midiInfo.Count;i++) {
            Vector3 vv=Vector3.one/2;
            var obj=CreateGameObject(midiInfo[i].prefabPath,midiInfo[i].realPos,vv,par);obj.GetComponent<Image>().color=Color.black;
            // Heads whose height is not 18 take their height from the note data but keep the
            // prefab's width.
            if(obj.GetComponent<RectTransform>().sizeDelta.y!=18) {
                var tt=new Vector2(obj.GetComponent<RectTransform>().sizeDelta.x,midiInfo[i].sizeDelta.y);
                obj.GetComponent<RectTransform>().sizeDelta=tt;
            }
            // Codes 3 and 5 also set handSweight to 2 on the shared note data, which makes the
            // accent block below add ">" to that note. This step must run before that check.
            if(midiInfo[i].handStick != 1) {
                string text = string.Empty;
                switch(midiInfo[i].handStick) {
                case 2: text="L";break;
                case 3: text="L";midiInfo[i].handSweight=2;break;
                case 4: text="R";break;
                case 5: text="R";midiInfo[i].handSweight=2;break;
                }
                string path = ResoursePath.Prefab_Drum+"other/mark";
                // Hand marks sit at lineY+90 and accents at lineY+70, both 28 units right of the
                // note, so marks line up across the row.
                Vector3 pos = new Vector3(midiInfo[i].realPos.x+28,lineY+90f,0);
                GameObject obj_mark = CommonInterface.GetInstance().CloneGameObject(path,pos, Vector3.one, par);
                obj_mark.GetComponent<Text>().text = text;
            }
            if(midiInfo[i].handSweight != 1) {
                string text = string.Empty;
                int xh=midiInfo[i].handSweight;
                // Only code 2 has a symbol; any other code other than 1 creates a mark with empty
                // text.
                switch(xh) {
                case 2: text=">";break;
                }
                string path = ResoursePath.Prefab_Drum+"other/mark";
                Vector3 pos = new Vector3(midiInfo[i].realPos.x+28,lineY+70f,0);
                GameObject obj_mark = CommonInterface.GetInstance().CloneGameObject(path,pos, Vector3.one, par);
                obj_mark.GetComponent<Text>().text = text;
            }
            if(midiInfo[i].appoggiatura!=1) {
                Vector3 pos = Vector3.zero;string path=string.Empty;
                // Codes 2 and 3 put the grace-note prefab left of the head, and codes 4 and 5 put
                // it to the right; 2 and 4 use appt1, 3 and 5 use appt2.
                switch(midiInfo[i].appoggiatura)
                {
                case 2:
                    pos = new Vector3(midiInfo[i].realPos.x-6f,midiInfo[i].realPos.y+8f,0);
                    path=ResoursePath.Prefab_Drum+"other/appt1";break;
                case 3:
                    pos = new Vector3(midiInfo[i].realPos.x-4f,midiInfo[i].realPos.y+8f,0);
                    path=ResoursePath.Prefab_Drum+"other/appt2";break;
                case 4:
                    pos = new Vector3(midiInfo[i].realPos.x+30f,midiInfo[i].realPos.y+8f,0);
                    path=ResoursePath.Prefab_Drum+"other/appt1";break;
                case 5:
                    pos = new Vector3(midiInfo[i].realPos.x+38f,midiInfo[i].realPos.y+8f,0);
                    path=ResoursePath.Prefab_Drum+"other/appt2";break;
                }
                CreateGameObject(path,pos, Vector3.one/4,par);
            }
            // The sound-stick symbol is drawn 20 units below the head only for notes with no
            // special sign.
            if(midiInfo[i].soundStick!=1&&midiInfo[i].specialSign==1) {
                string path=ResoursePath.Prefab_Drum+"other/soundStick";
                Vector3 pos = new Vector3(midiInfo[i].realPos.x,midiInfo[i].realPos.y-20,0);
                GameObject obj_SS=CreateGameObject(path,pos,Vector3.one,par);
            }
            // Dynamics and hairpin text are placed at lineY-75, below the staff line rather than
            // relative to the note.
            if(midiInfo[i].specialSign!= 1) {
                string text = string.Empty;
                switch(midiInfo[i].specialSign)
                {
                case 2: text="(渐强";break;
                case 3: text="-";break;
                case 4: text="(渐弱";break;
                case 5: text=")";break;
                case 6: text="p";break;
                case 7: text="mp";break;
                case 8: text="mf";break;
                case 9: text="f";break;
                }
                string path = ResoursePath.Prefab_Drum+"other/special";
                Vector3 pos = new Vector3(midiInfo[i].realPos.x+20,lineY-75,0);
                GameObject obj_mark = CommonInterface.GetInstance().CloneGameObject(path,pos, Vector3.one, par);
                obj_mark.GetComponent<Text>().text = text;
            }
        }
    }
    private void CreateRest(List<NoteRestInfo> infoList,Transform par) {
        for(var i=0;i<infoList.Count;i++) { Vector3 vv=Vector3.one/2;   CreateGameObject(infoList[i].picturePath,infoList[i].realPos,vv,par); }
    }
    private void CreateBarLine(BarMidiClass info,EveryLineInfo lineInfo,Transform par) {
        // A lineValue of -1 means the bar has no bar line. Otherwise, for example, barPosX 100,
        // lineValue 4 and currentValue 30 give x = 100 + 120 + 20 = 240.
        if(info.lineValue!=-1) {
            Vector3 posBL=new Vector3();
            posBL.x= lineInfo.barPosX+info.lineValue*lineInfo.currentValue+20;posBL.y=lineInfo.posY;posBL.z=0;
            string path=ResoursePath.Prefab_Drum+"other/barLine";Vector3 vv=Vector3.one/2;CreateGameObject(path,posBL,vv,par);
        }
    }
    /// <summary>
    /// The "left" and "right" prefabs keep full scale and the others are halved. Each line is
    /// stretched to realLength+2 wide and 3 units taller than its prefab.
    /// </summary>
    private void CreateLine(List<ConnectLine> info,Transform par) {
        if(info.Count > 0) {
            for(int i=0;i<info.Count;i++) {
                var obj = Resources.Load(info[i].picturePath, typeof(GameObject));GameObject lineObj = GameObject.Instantiate((GameObject)obj);lineObj.transform.SetParent(par);
                lineObj.transform.localPosition = info[i].pos;
                if(info[i].picturePath!=ResoursePath.Prefab_Drum+"other/left"&&info[i].picturePath!=ResoursePath.Prefab_Drum+"other/right") { lineObj.transform.localScale=Vector3.one/2; }
                else { lineObj.transform.localScale=Vector3.one; }
                float height = lineObj.GetComponent<RectTransform>().sizeDelta.y+3;
                lineObj.GetComponent<RectTransform>().sizeDelta = new Vector2(info[i].realLength+2, height);
            }
        }
    }
    /// <summary>
    /// Only the first legato entry of a beat is drawn. Its x offset is 20.238096 when relativePos.y
    /// is negative and 28.333334 otherwise.
    /// </summary>
    private void CreateLedatoLine(BatMIDIClass BatMIDIClass,EveryLineInfo lineInfo,Transform par) {
        if(BatMIDIClass.legatoList.Count > 0) {
            LegatoNumber lnumber=BatMIDIClass.legatoList[0];
            Vector3 lpos=new Vector3();
            if(lnumber.relativePos.y < 0) { lpos.x=BatMIDIClass.realPos.x+lnumber.relativePos.x*lineInfo.currentValue+20.238096f; }
            else { lpos.x=BatMIDIClass.realPos.x+lnumber.relativePos.x*lineInfo.currentValue+28.333334f; }
            lpos.y= lineInfo.posY+lnumber.relativePos.y+5;lpos.z=0;string path=ResoursePath.Prefab_Drum+"number/"+lnumber.legatoNumber;
            CreateGameObject(path,lpos,new Vector3(0.5f,0.5f,1),par);
        }
    }

    /// <summary>
    /// Draws the bar number of a line as text.
    /// </summary>
    private void CreateNumber(string number, Vector3 pos, Vector3 scale, Transform par) {
        string path = ResoursePath.Prefab_Drum+"other/number";
        GameObject obj = CreateGameObject(path,pos, scale, par);
        obj.GetComponent<Text>().text = number;
    }
    private void CreateEndNote(EveryLineInfo lineInfo,Transform par) {
        string path = ResoursePath.Prefab_Drum+"other/end";
        // The end mark is placed 23 units left of the line's endPosX.
        CreateGameObject(path,new Vector3(lineInfo.endPosX-23,lineInfo.posY,0),Vector3.one/2,par);
    }
    /// <summary>
    /// Each time-signature digit is a prefab under "number/" named by its value; unitPat is placed
    /// 16 units below pos and unitNumber 16 units above.
    /// </summary>
    private void CreatePatInfo(int unitPat,int unitNumber,Vector3 pos,Transform par) {
        var par_num=ResoursePath.Prefab_Drum+"number/";var str_pat=par_num+unitPat;var str_number=par_num+unitNumber;
        Vector3 pos_pat=new Vector3(pos.x,(pos.y-16),0);Vector3 pos_number=new Vector3(pos.x,(pos.y+16),0);
        CreateGameObject(str_pat,pos_pat,Vector3.one/2,par);CreateGameObject(str_number,pos_number,Vector3.one/2,par);
    }
    private GameObject CreateGameObject(string path,Vector3 pos,Vector3 scale,Transform par)
    {
        // The parent is set before scale and position, so both values are local to the row's
        // container.
        var obj = Resources.Load(path, typeof(GameObject));GameObject gameobject = GameObject.Instantiate((GameObject)obj);gameobject.transform.SetParent(par);
        gameobject.transform.localScale = scale;gameobject.transform.localPosition = pos;
        return gameobject;
    }
    #endregion

    #region 截图加载midi回调
    /// <summary>
    /// bool_correction is true only while the loaded data is processed, and the action runs before
    /// it is reset, so the preview is built with the flag still on.
    /// </summary>
    public void LoadMidiInfo(string fileName,int tempo,Action action=null) {
        MidiPlayer.GetInstance().LoadMidiData(fileName,tempo,delegate () {
            Singleton<HandleDrumSpectrum>.Instance.bool_correction = true;
            MidiPlayer.GetInstance().ValrerelMidiFile();   //创建所有元素
            // midiInfoList is filled only here, so CreatePreviewNote works only after this
            // callback has run.
            midiInfoList = Singleton<HandleDrumSpectrum>.Instance.ElicitAllLineNote(new float[3],MidiNoteConfig.drumPosXS,MidiNoteConfig.drumPosXE);
            if(action!=null) { action(); }
            Singleton<HandleDrumSpectrum>.Instance.bool_correction=false;
        });
    }
    /// <summary>
    /// Each score line becomes a shotItem row named by the line's index, and its contents go into
    /// the row's "par" container.
    /// </summary>
    List<EveryLineInfo> midiInfoList;public void CreatePreviewNote(Transform objPar) {
        for(int i=0;i<midiInfoList.Count;i++) {
            EveryLineInfo eachLineInfo=midiInfoList[i];
            GameObject prefab=Resources.Load("PrefabData/shotItem")as GameObject;
            GameObject gameObject=Instantiate(prefab, objPar);
            gameObject.name=eachLineInfo.index.ToString();
            Transform par=gameObject.transform.Find("par");
            CreateNumber(eachLineInfo.currentNumber.ToString(),new Vector3(eachLineInfo.barPosX - 50,eachLineInfo.posY + 50,0),
                Vector3.one/1.5f,par);   //创建小节数
            // The end mark is drawn only on the last line.
            if(i==midiInfoList.Count - 1) { CreateEndNote(eachLineInfo,par); }
            for(int j=0;j<eachLineInfo.infoList.Count;j++) { 
                BarMidiClass barMidiInfo=eachLineInfo.infoList[j];
                CreateBarLine(barMidiInfo,eachLineInfo,par);
                // A barValue of -1 means no time signature. For example, with realPos.x 300 and
                // currentValue 30, the first bar of a line gets posx 252 and later bars get 251.
                if(barMidiInfo.barValue!=-1) { 
                    float posx;
                    if(j == 0) { posx=barMidiInfo.realPos.x-2*eachLineInfo.currentValue+12; } else { posx=barMidiInfo.realPos.x-2*eachLineInfo.currentValue+11; }                    
                    CreatePatInfo(barMidiInfo.oneBatValue,barMidiInfo.twoBatValue,new Vector3(posx,eachLineInfo.posY,0),par);
                }
                for(int k=0;k<barMidiInfo.barInfoList.Count;k++) { 
                    BatMIDIClass batMidiInfo=barMidiInfo.barInfoList[k];
                    // Both voices of a beat are drawn onto the same row, followed by their rests,
                    // connecting lines and the legato number.
                    CreateNote(batMidiInfo.oneInfoList,par,eachLineInfo.posY);
                    CreateNote(batMidiInfo.twoInfoList,par,eachLineInfo.posY);
                    CreateRest(batMidiInfo.oneRestInfoList,par);CreateRest(batMidiInfo.twoRestInfoList,par);
                    CreateLine(batMidiInfo.oneLineList,par);CreateLine(batMidiInfo.twoLineInfo,par);
                    CreateLedatoLine(batMidiInfo,eachLineInfo,par);
                }
            }
        }
    }
    #endregion
}
