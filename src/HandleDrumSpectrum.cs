/*
 * Turns lists of drum MIDI start and end events into bars, then lays the bars out in score lines
 * with screen positions and a list of playback cursor points. Callers fill startNoteData,
 * endNoteData, noteBatInfo, noteClassify and specialInfo, then call ElicitAllLineNote, which
 * builds barAllList through HandleMidiNoteFile and positions it through ElicitLineNote and
 * HandleRealNotePos. HandleMidiNoteFile empties all five input lists when done, while barAllList,
 * cursorList and barSimpleList stay until the next build. ElicitBarNote and ElicitLineNote can
 * later re-lay a slice of barAllList, working on copies when previewing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityMidi;
/// <summary>
/// 处理midi类工具方法
/// </summary>
public class HandleDrumSpectrum: Singleton<HandleDrumSpectrum>
{
#region 私有变量
    //上下两个打击乐器是否为了部分划分
    public bool bool_part;
    //字体矫正
    public bool bool_correction;
	
	
    /// <summary>
    /// 一小节的节拍
    /// </summary>
    private int oneBat = 4;
    /// <summary>
    /// 几分音符
    /// </summary>
    private int twoBat = 4;
#endregion
    /// <summary>
    /// Tolerance subtracted from each bar's end in HandleMidiNoteFile: a note starting less than
    /// setValue before the bar boundary is pushed into the next bar.
    /// </summary>
    public double setValue = 8;
	/// <summary>
	/// Note-on events, read in list order; a bar closes at the first note past its end, so the list
	/// is expected to be sorted by time.
	/// </summary>
	public List<MidiFileData> startNoteData = new List<MidiFileData>();
	/// <summary>
	/// Note-off events; HanfleBaseMidiInfo pairs them with startNoteData by index, while
	/// HandleEndTime matches them by noteId and later time.
	/// </summary>
	public List<MidiFileData> endNoteData = new List<MidiFileData>();
	/// <summary>
	/// Meter marks; HandleBatPart reads each entry's time and uses its noteId as a code from 0 to
	/// 7.
	/// </summary>
	public List<MidiFileData> noteBatInfo = new List<MidiFileData>();
	/// <summary>
	/// Only its count is read here: any entry sets bool_part on the next build.
	/// </summary>
	public List<MidiFileData> noteClassify = new List<MidiFileData>();

	/// <summary>
	/// Marks matched against notes by time in NoteBasicHandle.HandleMidiNote.
	/// </summary>
	public List<MidiFileData> specialInfo = new List<MidiFileData>();
	/// <summary>
	/// Rebuilt by HandleRealNotePos on each layout: one cursor per beat plus a closing one at the
	/// end of the last line.
	/// </summary>
	public List<CursorInfo> cursorList = new List<CursorInfo>();
	/// <summary>
	/// Every laid-out bar except bar 1, filled alongside cursorList.
	/// </summary>
	public List<BarSimpleClass> barSimpleList = new List<BarSimpleClass>();
	/// <summary>
	/// Bars built by HandleMidiNoteFile; layout writes positions straight into these objects unless
	/// previewing.
	/// </summary>
	public List<BarMidiClass> barAllList = new List<BarMidiClass>();
    /// <summary>
    /// 清空数据
    /// </summary>
    public void ClearData()
    {
        // The result lists barAllList, cursorList and barSimpleList are kept; only the inputs are
        // emptied.
        noteClassify.Clear();
        noteBatInfo.Clear();
        startNoteData.Clear();
        endNoteData.Clear();

        specialInfo.Clear();
    }  
	/// <summary>
	/// Repeats the first midiCount start/end pairs 299 more times, each copy shifted by j times
	/// 96/Tempo*10000. At Tempo 120 the shift is 8000 per copy, giving 300 copies in all.
	/// endNoteData must hold at least as many entries as startNoteData.
	/// </summary>
	public void HanfleBaseMidiInfo()
	{
		//此方法把只有一小节的数据重复拷贝多次
		int midiCount = startNoteData.Count;
		double temp = 96.0/MidiPlayer.GetInstance().Tempo * 10000.0;

		for (int j = 1; j < 300; j++) {
			for (int i = 0; i < midiCount; i++) {

				double startTemp = startNoteData[i].time + j * temp;
				double endTemp = endNoteData[i].time + j * temp;

				MidiFileData one = new MidiFileData (startTemp, startNoteData [i].noteId, startNoteData [i].command,
					startNoteData [i].speed, startNoteData [i].dynamics);
				MidiFileData two = new MidiFileData (endTemp, endNoteData [i].noteId, endNoteData [i].command,
					endNoteData [i].speed, endNoteData [i].dynamics);

				startNoteData.Add (one);
				endNoteData.Add (two);
			}
		}
	}
	/// <summary>
	/// 对象类型的克隆
	/// </summary>
	/// <returns>The copy by reflection.</returns>
	/// <param name="obj">Object.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public T DeepCopyByReflection<T>(T obj) {
		//如果是字符串或值类型则直接返回
		if (obj is string || obj.GetType().IsValueType) return obj;
		// Arrays are cloned shallowly first; only one-dimensional arrays then get each non-null
		// element deep-copied, so arrays of other ranks share their elements.
		if (obj is Array) {
			Array array = (Array)((Array)(object)obj).Clone();
			if (array.Rank == 1) {
				for (int i = array.GetLowerBound(0); i <= array.GetUpperBound(0); i++) {
					object item = array.GetValue(i);
					if (item != null) array.SetValue(DeepCopyByReflection(item), i);
				}
			}
			return (T)(object)array;
		}
		// Needs a public parameterless constructor on the runtime type, since
		// Activator.CreateInstance throws otherwise.
		object retval = Activator.CreateInstance(obj.GetType());
		FieldInfo[] fields = obj.GetType().GetFields( BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
		foreach (FieldInfo field in fields) {
			try {
				// A null field value throws inside the recursive call and is swallowed, as is any
				// other failure, leaving that field as the constructor set it.
				field.SetValue(retval, DeepCopyByReflection(field.GetValue(obj)));
			}
			catch { }
		}
		return (T)retval;
	}
	/// <summary>
	/// 根据最开始的坐标提取划分小节数据总集
	/// </summary>
	/// <returns>The bar note.</returns>
	/// <param name="startIndex">Start index.</param>
	/// <param name="endIndex">End index.</param>
	public List<BarMidiClass> ElicitBarNote(int startIndex,int endIndex)
	{
		List<BarMidiClass> temp = new List<BarMidiClass> ();
		// Inclusive range on bar index; the same bar objects are returned, not copies, in
		// barAllList order.
		for (int i = 0; i < barAllList.Count; i++) {
			if (barAllList[i].index >= startIndex &&
				barAllList[i].index <= endIndex) {
				temp.Add (barAllList [i]);
			}
		}
		return temp;
	}
	/// <summary>
	/// 根据位置提取所有游戏的数据
	/// </summary>
	/// <returns>The line note.</returns>
	/// <param name="posY">Position y.</param>
	/// <param name="posXS">Position X.</param>
	/// <param name="posXE">Position XE.</param>
	public List<EveryLineInfo> ElicitLineNote(List<BarMidiClass> param,float[] posY,float[] posXS,float[] posXE,bool isPreview = false)
	{
        // Both lists are rebuilt below by HandleRealNotePos, so each layout replaces the cursors
        // of the previous one.
        cursorList.Clear();
        barSimpleList.Clear();

		List<EveryLineInfo> everyLineList = new List<EveryLineInfo> ();
		//一小节内的所有打击乐曲谱
		List<BarMidiClass> allBarInfo = new List<BarMidiClass> ();
		List<BarMidiClass> params1 = new List<BarMidiClass> ();
		// Preview lays out copies, so the positions written below leave the bars in barAllList
		// untouched.
		if (isPreview) {
			for (int i = 0; i < param.Count; i++) {
				BarMidiClass temp = param [i].CopySelf ();
				params1.Add (temp);
			}
		} else {
			params1 = param;
		}

		// Running horizontal offset within a line, in relative units; it restarts at 2 for each
		// line.
		float relativeValue = 2f;//相对坐标
		int index = 1;//初始初值
		for (int i = 0; i < params1.Count; i++) {

			// The first bar of a line gets lineValue -1; later bars get their offset minus the
			// leading 2. Trace: bars with relativeValue 20 and 30 get relativePos 2 and 27 and
			// lineValue -1 and 25, and they leave the running value at 62.
			if (relativeValue - 2f > 0) {
				params1 [i].lineValue = relativeValue - 2f;
			} else {
				params1 [i].lineValue = -1;
			}
			params1 [i].relativePos = relativeValue ;
			// Each bar adds its own width plus a fixed gap of 5.
			relativeValue = relativeValue + params1 [i].relativeValue + 
				3f + 2f;

			allBarInfo.Add (params1 [i]);

			//处理坐标
			float barPosX = HandlePosXY (index, posXS);
			float endPosX = HandlePosXY (index, posXE);
			float currentValue = System.Math.Abs (endPosX - barPosX);

			float posYInValue = HandlePosXY (index, posY);
			bool bool_end = false;

			// Drum mode or font correction closes a line every 4 bars and other modes every 2; the
			// last bar always closes the final line, which may be shorter.
			if (Singleton<GameLogicManager>.Instance.currentMode == LGameMode.DrumMode || bool_correction) {
				if ((i + 1) % 4 == 0) {
					bool_end = true;
				}
			} else {
				if ((i + 1) % 2 == 0) {
					bool_end = true;
				}
			}

			//一行末尾，添加一个新的对象//倒数第二个对象进去
			if (bool_end || i == params1.Count - 1) {

				EveryLineInfo everyLineInfo = new EveryLineInfo ();
				everyLineInfo.currentNumber = allBarInfo [0].index;
				everyLineInfo.startTime = allBarInfo [0].startTime;
				everyLineInfo.barPosX = barPosX;
				everyLineInfo.endPosX = endPosX;
				everyLineInfo.posY = posYInValue;
				everyLineInfo.index = index;
				// Scale from relative units to screen units: the line's x span divided by the
				// total relative width. With x running from -845 to 910 and a total of 62, each
				// unit is about 28.3.
				everyLineInfo.currentValue = currentValue / relativeValue;
				// The elements are copied before allBarInfo is cleared, so the line keeps its
				// bars.
				for (int m = 0; m < allBarInfo.Count; m++) {
					everyLineInfo.infoList.Add (allBarInfo [m]); 
				}
				everyLineList.Add (everyLineInfo);

				allBarInfo.Clear ();
				relativeValue = 2f;
				index++;
			}
		}
		everyLineList = HandleRealNotePos (everyLineList);

		return everyLineList;
	}
	/// <summary>
	/// 获取所有新增的数据信息
	/// </summary>
	/// <returns>The all line note.</returns>
	/// <param name="posY">Position y.</param>
	/// <param name="posXS">Position XS.</param>
	/// <param name="posXE">Position XE.</param>
	public List<EveryLineInfo> ElicitAllLineNote(float[] posY,float[] posXS,float[] posXE)
	{
		barAllList.Clear ();
		// Must run before layout: it fills barAllList and then empties the input lists.
		HandleMidiNoteFile ();
        // Not a preview, so positions are written into barAllList's own bars.
        List<EveryLineInfo> everyLineList = ElicitLineNote(barAllList, posY, posXS, posXE);

        return everyLineList;
    }
    #region 私有方法

		/// <summary>
		/// 处理midifile文件
		/// </summary>
		private void HandleMidiNoteFile()
	{
		// The part flag and meter are reset on every build, so a file with no meter mark in effect
		// keeps oneBat 4 and twoBat 4.
		bool_part = false;
		oneBat = 4;
		twoBat = 4;

		if (noteClassify.Count > 0) {
			bool_part = true;
		}
		// With no start notes barAllList stays empty, and so do the lines made from it.
		if (startNoteData.Count != 0) {

			//正常的逻辑处理，且在2且为1/x时候
			int startIndex = 0;
			// Starting at -1 makes sure the first bar is flagged with barValue = 1.
			int oneBatTemp = -1;
			int twoBatTemp = -1;//八分、四分音符等
			float speedTemp = (float)startNoteData [0].speed;



			// Start time of the current bar; it advances only when a note past the bar's end
			// closes the bar.
			double shortCLineTotalValue = 0;
			int indexBar = 1;

			while (true){
				if (startIndex >= startNoteData.Count)
					break;
				
				// Picks the meter in effect at this bar's start.
				HandleBatPart ( shortCLineTotalValue);

				double perLineBatValue;

				//计算每一小节的节拍数
				if (oneBat == 8) {
					// With oneBat 8 each beat counts half: at speed 120, six beats give 500*6/2 =
					// 1500.
					perLineBatValue = (60.0 / startNoteData [startIndex].speed) * 1000.0 * twoBat/2.0;
				} else {
					// Bar length is twoBat beats of 60000/speed, with speed taken from the first
					// unplaced note: speed 120 with twoBat 4 gives 2000.
					perLineBatValue = (60.0 / startNoteData [startIndex].speed) * 1000.0 * twoBat;
				}

				BarMidiClass barItme = new BarMidiClass ();
				barItme.speed = (float)startNoteData [startIndex].speed;
				barItme.twoBatValue = twoBat;
				barItme.oneBatValue = oneBat;
				barItme.startTime = shortCLineTotalValue;
				barItme.index = indexBar;

				// speedValue marks the first bar and any bar whose speed differs from the last
				// flagged one; barValue likewise marks meter changes, including the first bar.
				if (barItme.speed != speedTemp || indexBar == 1) {
					barItme.speedValue = 1;
					speedTemp = barItme.speed;
				}
				if (oneBat != oneBatTemp || twoBat != twoBatTemp) {
					barItme.barValue = 1;
					oneBatTemp = oneBat;
					twoBatTemp = twoBat;
				}

				//每一小节遍历midifile，并添加进行该小节内的集合中去
				List<MidiFileData> barMidiNoteFile = new List<MidiFileData> ();
				// A note belongs to this bar if it starts before barStart + length - setValue:
				// with a 2000 bar starting at 0 the limit is 1992, so a note at 1995 goes to the
				// next bar.
				for (int i = startIndex; i < startNoteData.Count; i++) {
					if (startNoteData [i].time < (shortCLineTotalValue + perLineBatValue - setValue)) {

						// Duration is the gap to the matching note-off found by HandleEndTime.
						int j = HandleEndTime (i);
						startNoteData [i].timeValue = endNoteData [j].time - startNoteData [i].time;

						barMidiNoteFile.Add (startNoteData [i]);
						startIndex = i + 1;

						//最后一个直接存储进去
						if (startIndex >= startNoteData.Count) {
							// The last note ends the build: the bar is stored without advancing
							// the bar start, and the outer loop stops because startIndex has
							// reached Count.
							barItme = Singleton<HandleBarFunction>.Instance.HandleBarMidi(barMidiNoteFile,barItme);
							barAllList.Add (barItme);
							break;
						}

					} else {
						// The first note past the bar's end closes the bar; if that is already the
						// note at startIndex, the bar is stored empty, so gaps between notes still
						// produce bars.
						barItme = Singleton<HandleBarFunction>.Instance.HandleBarMidi(barMidiNoteFile,barItme);
						barAllList.Add (barItme);

						shortCLineTotalValue += perLineBatValue;
						break;
					}
				}
				indexBar++;
			}
		}
        // Empties the input lists only after all bars are stored.
        ClearData();
    }
    /// <summary>
    /// 处理相对位置，每节每拍的坐标
    /// </summary>
    /// <param name="param"></param>
    private List<EveryLineInfo> HandleRealNotePos(List<EveryLineInfo> param)
    {
        // Time from this line's start to the next line's, given to each cursor; the last line
        // reuses the previous line's gap, or 0 when there is only one line.
        double shortCValue = 0;//最后一个提示帧相对时间
        for (int i = 0; i < param.Count; i++)
        {
            EveryLineInfo everyLine = param[i];

            for (int j = 0; j < everyLine.infoList.Count; j++)
            {
                BarMidiClass barLine = everyLine.infoList[j];

                BarSimpleClass barTemp = new BarSimpleClass();
                barTemp.startTime = barLine.startTime;
                barTemp.index = barLine.index;
                barTemp.speed = barLine.speed;
                // Bar 1 is left out of barSimpleList; every other bar is added in line order.
                if (barLine.index != 1)
                {
                    barSimpleList.Add(barTemp);
                }
                //一个小节的基准坐标
                barLine.realPos.x = everyLine.barPosX + barLine.relativePos * everyLine.currentValue;
                barLine.realPos.y = everyLine.posY;
                barLine.realPos.z = 0;

                for (int k = 0; k < barLine.barInfoList.Count; k++)
                {
                    BatMIDIClass per = barLine.barInfoList[k];

                    // A beat's offset is relative to its bar, so the two are summed before
                    // scaling: a bar at 27 with a beat at 4 and scale 28.3 gives barPosX +
                    // 31*28.3.
                    float relativePos = per.relativePos + barLine.relativePos;

                    per.realPos.x = everyLine.barPosX + relativePos * everyLine.currentValue;
                    per.realPos.y = everyLine.posY;
                    per.realPos.z = 0;
                    //计算进度条
                    if (i < param.Count - 1)
                    {
                        shortCValue = param[i + 1].startTime - everyLine.startTime;
                    }

                    // The cursor sits 2 units right of the beat.
                    CursorInfo cursor = new CursorInfo(per.startTime, per.realPos + new Vector3(2f,0,0), everyLine.index, everyLine.endPosX, shortCValue);
                    cursorList.Add(cursor);
                    // Notes, rests and ties are placed from the beat's position with the same line
                    // scale.
                    HandleNotePos(per.oneInfoList, per.realPos, everyLine.currentValue);
                    HandleNotePos(per.twoInfoList, per.realPos, everyLine.currentValue);
                    HandleRestPos(per.oneRestInfoList, per.realPos, everyLine.currentValue);
                    HandleRestPos(per.twoRestInfoList, per.realPos, everyLine.currentValue);
                    HandleLinePos(per.oneLineList, per.realPos, everyLine.currentValue, 1);
                    HandleLinePos(per.twoLineInfo, per.realPos, everyLine.currentValue, 2);
                }
            }
        }
        // No lines means no closing cursor.
        if (param.Count == 0) return param;
        EveryLineInfo everyInfo;
        // Either branch takes the last line.
        if (param.Count > 1)
        {
            everyInfo = param[param.Count - 1];
        }
        else
        {
            everyInfo = param[0];
        }
        Vector3 barTest = new Vector3(everyInfo.endPosX -20, everyInfo.posY, 0);

        // Needs the last bar of the last line to hold at least one beat; that beat's end time is
        // used for the closing cursor, placed 20 units left of the line's end.
        BarMidiClass barFinal = everyInfo.infoList[everyInfo.infoList.Count - 1];
        double startTime2 = barFinal.barInfoList[barFinal.barInfoList.Count - 1].startTime + barFinal.barInfoList[barFinal.barInfoList.Count - 1].timeValue;

        CursorInfo cursor2 = new CursorInfo(startTime2, barTest, everyInfo.index,everyInfo.endPosX, shortCValue);
        cursorList.Add(cursor2);

        return param;
    }

    /// <summary>
    /// 根据下标计算出相应的坐标
    /// </summary>
    /// <returns>The position x y.</returns>
    /// <param name="param">Parameter.</param>
    /// <param name="posXY">数组.</param>
    private float HandlePosXY(int param, float[] param1)
    {
        int detail = param1.Length;
        float pos = 0;

        // 1-based index wrapping over the array: with three entries, 3 maps to the last and 4 back
        // to the first. An empty array throws on the modulo.
        int temp = param % detail;
        if (temp == 0)
        {
            temp = detail;
        }
        pos = param1[temp - 1];
        return pos;
    }
    /// <summary>
    /// 获取该midinote终止的位置
    /// </summary>
    /// <returns>The end time.</returns>
    /// <param name="i">The index.</param>
    private int HandleEndTime(int param)
    {
        int tempValue = 0;
        int j = 0;
        // The search starts four entries before the start's own index, or at 0, so a note-off
        // listed more than four places earlier is not found.
        if (param - 4 > 0)
        {
            j = param - 4;
        }
        for (; j < endNoteData.Count; j++)
        {
            // The first note-off with the same noteId and a later time wins; with none, 0 is
            // returned and the caller measures to endNoteData[0].
            if (startNoteData[param].noteId == endNoteData[j].noteId &&
                startNoteData[param].time < endNoteData[j].time)
            {
                tempValue = j;
                break;
            }
        }
        return tempValue;
    }
    /// <summary>
    /// 处理不同的时间段，划分也的拍子
    /// </summary>
    /// <param name="param">Parameter.</param>
    /// <param name="height">Height.</param>
    private void HandleBatPart(double time)
    {
        int index1 = -1;

        // The last entry in list order whose time is at most 10 after the bar start applies, so a
        // mark slightly late still sets this bar's meter.
        for (int i = 0; i < noteBatInfo.Count; i++)
        {
            if (noteBatInfo[i].time - 10.0 <= time)
            {
                index1 = i;
            }
        }

        // With no mark in effect, oneBat and twoBat stay as they were; codes outside 0 to 7 do the
        // same.
        if (index1 > -1)
        {
            int valueI = noteBatInfo[index1].noteId;
            // Codes 0 to 3 give oneBat 4 with twoBat 2 to 5; codes 4 to 7 give oneBat 8 with
            // twoBat 3, 6, 9 or 12.
            switch (valueI)
            {
                case 0:
                    oneBat = 4;
                    twoBat = 2;
                    break;
                case 1:
                    oneBat = 4;
                    twoBat = 3;
                    break;
                case 2:
                    oneBat = 4;
                    twoBat = 4;
                    break;
                case 3:
                    oneBat = 4;
                    twoBat = 5;
                    break;
                case 4:
                    oneBat = 8;
                    twoBat = 3;
                    break;
                case 5:
                    oneBat = 8;
                    twoBat = 6;
                    break;
                case 6:
                    oneBat = 8;
                    twoBat = 9;
                    break;
                case 7:
                    oneBat = 8;
                    twoBat = 12;
                    break;
            }

        }
    }
    /// <summary>
    /// 处理连线
    /// </summary>
    /// <param name="param">Parameter.</param>
    /// <param name="param1">Param1.</param>
    /// <param name="param2">Param2.</param>
    private void HandleLinePos(List<ConnectLine> param, Vector3 param1, float param2,int param3)
    {
        if (param.Count > 0)
        {
            for (int i = 0; i < param.Count; i++)
            {
                float tempX = param[i].relativePos.x;
				// Line set 1 is shifted 29 right and set 2 is shifted 13.25 right of the scaled
				// offset; any other param3 leaves pos.x as it was.
				if (param3 == 1) {
					param [i].pos.x = tempX * param2 + param1.x + 29f;
				}
				if (param3 == 2) {
					param [i].pos.x = tempX * param2 + param1.x + 13.25f;
				}
                // y is recomputed from relativePos on each call, so the +5 below does not pile up
                // across layouts.
                param[i].pos.y = param[i].relativePos.y + param1.y;
                param[i].pos.z = param1.z;

                // Both branches give the same length; the left and right pictures are additionally
                // raised by 5.
                if (param[i].picturePath != ResoursePath.Prefab_Drum + "other/left" &&
                    param[i].picturePath != ResoursePath.Prefab_Drum + "other/right")
                { 
                    param[i].realLength = param[i].length * 2 * param2 + 3f;
                }
                else
                {
                    param[i].realLength = param[i].length * 2 * param2 + 3f;
                    param[i].pos.y = param[i].pos.y + 5;
                }
            }
        }
    }
    /// <summary>
    /// 处理音符
    /// </summary>
    /// <param name="param">Parameter.</param>
    /// <param name="param1">Param1.</param>
    /// <param name="param2">Param2.</param>
    private void HandleNotePos(List<MidiNoteInfo> param, Vector3 param1, float param2)
    {
        if (param.Count > 0)
        {
            for (int i = 0; i < param.Count; i++)
            {
                float tempX = param[i].relativePos.x;

                // Positions are rebuilt from relativePos, so repeated layouts give the same
                // result.
                param[i].realPos.x = tempX * param2 + param1.x;
                param[i].realPos.y = param[i].relativePos.y + param1.y;
                param[i].realPos.z = param1.z;
            }
        }
    }
    /// <summary>
    /// 处理休止符
    /// </summary>
    /// <param name="param">Parameter.</param>
    /// <param name="param1">Param1.</param>
    /// <param name="param2">Param2.</param>
    private void HandleRestPos(List<NoteRestInfo> param, Vector3 param1, float param2)
    {
        if (param.Count > 0)
        {
            for (int i = 0; i < param.Count; i++)
            {
                float tempX = param[i].relativePos.x;

                // Same mapping as HandleNotePos, applied to rests.
                param[i].realPos.x = tempX * param2 + param1.x;
                param[i].realPos.y = param[i].relativePos.y + param1.y;
                param[i].realPos.z = param1.z;
            }
        }
    }

    #endregion
}
