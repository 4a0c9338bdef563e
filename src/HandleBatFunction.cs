/*
 * Lays out one bar of a drum score for display. HandleBatInfo resets the shared fields and runs
 * HandleFileData on part one, and on part two when HandleDrumSpectrum.bool_part is set.
 * HandleFileData divides the bar into slots of its shortest note and gives each note an x offset,
 * a y height and a prefab folder, inserting rests where slots are empty. ReFreshCurrentInfo then
 * moves notes and rests of both parts that share a slot onto one column. HandleLineCount finally
 * adds stem suffixes, stretches stems and adds beam lines through HandleLine. Each step reads
 * fields set by the one before, so the call order in HandleBatInfo matters.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using LitJson;

public class HandleBatFunction : Singleton<HandleBatFunction> {

	

	/// <summary>
	/// The bar being laid out; set by HandleBatInfo and changed in place by every other method.
	/// </summary>
	private BatMIDIClass BatMIDIClass;
	/// <summary>
	/// Type of the note whose duration is in minTimeValue; it changes only when a shorter duration
	/// is found, so after part two it can still hold part one's type.
	/// </summary>
	private DrumNoteType minNoteValue;
	/// <summary>
	/// Compared with BatMIDIClass.index; when they match, items that reach the bar end get a width
	/// of 0.
	/// </summary>
	private int  batNumber;
	/// <summary>
	/// Used as the rest type for an empty part (8 becomes a dotted quarter rest), gives six slots
	/// instead of four for eighths, and sets the beam count of types 5 to 7.
	/// </summary>
	private int  batDown;
	// 和弦判定范围
	private double tempValue;
	/// <summary>
	/// Shortest note duration seen in the bar so far; 0 means none yet, so a zero duration is
	/// treated as unset.
	/// </summary>
	private double minTimeValue;

	private int int_test = 1;
	/// <summary>
	/// Vertical gap between stacked beams: the second beam sits 10 and the third 20 inside the main
	/// beam at 58.
	/// </summary>
	private float lineValue = 10f;
	/// <summary>
	/// Width of the item that ComputeMaxPos picked as the rightmost in a column; added to the bar
	/// width in ReFreshCurrentInfo.
	/// </summary>
	private float relativeValue;
	/// <summary>
	/// Right end x of the last second-level beam (line3Value does the same for the third); 0 means
	/// none yet. Reset for each part in HandleLineCount.
	/// </summary>
	private float line2Value;
	private float line3Value;


	public HandleBatFunction ()
	{
	}

	/// <summary>
	/// Extra beams below the main beam for a note type: 16 gives 1, 32 gives 2, 5 to 7 give 1 when
	/// batDown is 4 and 2 otherwise, and any other type gives 0.
	/// </summary>
	private int GetLineCount(DrumNoteType noteType){
		int lineCount = 0;
		switch ((int)noteType) {
		case 16:
			lineCount = 1;
			break;
		case 5:
		case 6:
		case 7:
			if (batDown == 4) {
				lineCount = 1;
			} else {
				lineCount = 2;
			}
			break;
		case 32:
			lineCount = 2;
			break;
		}
		return lineCount;
	}

		/// <summary>
		/// Horizontal width that follows a note or rest of the given number, e.g. 4 gives 7, 8
		/// gives 4 and 16 gives 2; values not listed give 0. DrumNoteType and RestType values are
		/// both cast to int and passed in, so they share this table.
		/// </summary>
		private float GetrelativeValue(int value){
			float relValue = 0;
			switch (value) {
			case 1:
			case 2:
				relValue = 7;
				break;
			case 3:
				relValue = 3;
				break;
			case 4:
			case 41: // 连音
				relValue = 7;
				break;
			case 5:
			case 6:
			case 7:
				relValue = 2;
				break;
			case 8:
				relValue = 4;
				break;
			case 81:
			case 13:
				relValue = 5;
				break;
			case 16:
				relValue = 2;
				break;
			case 161:
				relValue = 3;
				break;
			case 32:
			case 321:
				relValue = 2;
				break;
			}
			return relValue;
		}

	/// <summary>
	/// The index parameter is not read here. this.tempValue is set first because every position
	/// test below compares against it.
	/// </summary>
	public BatMIDIClass HandleBatInfo(BatMIDIClass info , int paramBatNumber , int paramBatDown , int index){
		tempValue = Singleton<HandleDrumSpectrum>.Instance.setValue;
		BatMIDIClass = info;
		// Reset so the minimum covers this bar only.
		minTimeValue = 0;
		minNoteValue = DrumNoteType.None;
		batNumber = paramBatNumber;
		batDown = paramBatDown;
		HandleFileData (info.oneInfoList ,info.oneRestInfoList, 1);
		BatMIDIClass.minOneValue = minNoteValue;
		if (Singleton<HandleDrumSpectrum>.Instance.bool_part) {
			HandleFileData (info.twoInfoList, info.twoRestInfoList, 2);
			BatMIDIClass.minTwoValue = minNoteValue;
		}
		// Stored before ReFreshCurrentInfo divides minTimeValue for big triplets and dotted
		// eighths, so minValue keeps the undivided duration.
		BatMIDIClass.minValue = minTimeValue;
		// Must run before HandleLineCount: beams read the aligned x positions and the oneMaxValueY
		// and twoMaxValueY values set here.
		ReFreshCurrentInfo ();
		HandleLineCount (BatMIDIClass.oneInfoList , BatMIDIClass.minOneValue ,1 , BatMIDIClass.oneMaxValueY);
		if (Singleton<HandleDrumSpectrum>.Instance. bool_part) {
			HandleLineCount (BatMIDIClass.twoInfoList , BatMIDIClass.minTwoValue ,2 , BatMIDIClass.twoMaxValueY);
		}
		int_test ++;
		return  BatMIDIClass;
	}



	/// <summary>
	/// Adds the second beam and, when lastValue is 2, also the third. Part one's beams sit above
	/// maxYValue (maxYValue 20 gives 68 and 58), part two's below (maxYValue -20 gives -68 and
	/// -58).
	/// </summary>
	private void HandleLine(float xPos , float paramWidth , int type , float maxYValue ,int lastValue, bool isClearTwo, bool isClearThree){
		// A new segment is added only when xPos is more than 0.1 past the end of the last one,
		// when the clear flag forces it, or when there is none yet; this keeps short stubs from
		// stacking on a beam already drawn.
		if (line2Value + 0.1f  < xPos || isClearTwo || line2Value == 0) {
			ConnectLine lineInfo = new ConnectLine (xPos);
			lineInfo.length = paramWidth;
			line2Value = xPos + paramWidth;

			if (type == 1) {
				lineInfo.relativePos.y = maxYValue + 58 - lineValue;
				BatMIDIClass.oneLineList.Add (lineInfo);
			} else if (type == 2) {
				lineInfo.relativePos.y = maxYValue - 58 + lineValue;
				BatMIDIClass.twoLineInfo.Add (lineInfo);
			}
		}
		// line3Value moves only when a third beam is actually drawn, so a one-beam call leaves it
		// alone.
		if (line3Value + 0.1f  < xPos || isClearThree || line3Value == 0) {
			// 线间隔  style
			if (lastValue == 2) {
				ConnectLine lineInfo = new ConnectLine (xPos);
				lineInfo.length = paramWidth;
				line3Value = xPos + paramWidth;
				if (type == 1) {
					lineInfo.relativePos.y = maxYValue + 58 - lineValue * 2;
					BatMIDIClass.oneLineList.Add (lineInfo);
				} else if (type == 2) {
					lineInfo.relativePos.y = maxYValue - 58 + lineValue * 2;
					BatMIDIClass.twoLineInfo.Add (lineInfo);
				}
			}
		}
	}

	// 第二层 数据逻辑处理
	private void HandleFileData( List<MidiNoteInfo> tempFileList , List<NoteRestInfo> restInfoList , int type){
		// An empty part gets one rest at x 0 and the bar's start time. It sets minTimeValue to the
		// whole bar only if nothing shorter is known, and it leaves minNoteValue unchanged.
		if ( tempFileList.Count == 0) {
			RestType restType = (RestType)batDown;
			// 附点音符
			if (batDown == 8) {
				restType = RestType.QuarterRestDot;
			}
			NoteRestInfo restClass = new NoteRestInfo (restType , 0 , BatMIDIClass.startTime);
			restClass.relativePos.y = RestValueY (type , restType);
			restClass.relativeValue = GetrelativeValue (batDown);
			restClass.picturePath += (int)restType;
			restClass.startTime = BatMIDIClass.startTime;
			if (BatMIDIClass.index == batNumber) {
				restClass.relativeValue = 0;
			}
			restInfoList.Add (restClass);
			if (minTimeValue == 0) {
				minTimeValue = BatMIDIClass.timeValue;
			}
		} else {
			// Finds the shortest duration and its type; the strict < keeps the first one found on
			// ties.
			double noteTimeValue = tempFileList [0].timeValue;
			DrumNoteType  noteType = tempFileList [0].midiNoteType;
			int listBeginCount =  0;

			for (int i = 0; i < tempFileList.Count; i++) {
				if (tempFileList [i].timeValue < noteTimeValue) {
					noteTimeValue = tempFileList [i].timeValue;
					noteType = tempFileList [i].midiNoteType;
				}
			}

			// Merges this part's shortest note into the bar-wide minimum, where 0 means unset.
			if (minTimeValue == 0) {
				minTimeValue = noteTimeValue;
				minNoteValue = noteType;
			} else {
				if (minTimeValue > noteTimeValue) {
					minTimeValue = noteTimeValue;
					minNoteValue = noteType;
				}
			}
				

			// Slot count is bar length over the shortest note, plus 0.3 and truncated, so 1980 /
			// 500 = 3.96 gives 4. The 0.3 absorbs small timing errors.
			int noteCount = (int)(BatMIDIClass.timeValue / noteTimeValue + 0.3f);
			// 处理 敲 1  三连音的 位置
			if (noteType == DrumNoteType.WholeNote || noteType == DrumNoteType.HalfNote) {
				noteCount = 1;
			} else if (noteType == DrumNoteType.BigTriplet || noteType == DrumNoteType.EighthNote) {
				// Eighths and big triplets are stepped in half-length slots: a 500 eighth is
				// checked at 0, 250, 500 and 750, or at six slots when batDown is 8.
				noteTimeValue = noteTimeValue / 2;
				noteCount = 4;
				if (batDown == 8) {
					noteCount = 6;
				}
			} else if (noteType == DrumNoteType.EighthNoteDot) {
				noteCount = 4;
				noteTimeValue = noteTimeValue / 3;
			}

			// currentTime is how much of the bar has been filled, and restTimeValue is silence
			// waiting to be written as a rest.
			double currentTime = 0;
			double restTimeValue = 0;

			// Indexes of notes matched at slot 0; used below to turn those notes into dotted
			// eighths when a rest follows them.
			List<int> tempRemoveList = new List<int> ();
			// Running x offset; each committed note or rest adds its width from GetrelativeValue.
			float tempRelativeValue = 0;
			// 音符 循环之处理 总共时间长度
			for (int m = 0; m < noteCount; m++) {
				// Duration and type of the last note matched at this slot; they advance
				// currentTime and x once the slot ends.
				double noteGeneralValue = 0;
				int listTempValue = 0;
				// 处理 同行音符的 位置
				for (int j = listBeginCount; j < tempFileList.Count; j++) {
					// Distance between the note's onset (relative to the bar start) and slot m's
					// time. Scanning resumes at listBeginCount, so notes already placed are not
					// checked again.
					double tempValue = Math.Abs (tempFileList [j].startTime - BatMIDIClass.startTime - noteTimeValue * m);
					if (tempValue < this.tempValue) {
						if (m == 0) {
							tempRemoveList.Add (j);
						}
						noteGeneralValue = tempFileList [j].timeValue;
						listTempValue = (int)tempFileList [j].midiNoteType;
						if (restTimeValue != 0) {
							// 休止符
							RestType resttype = NoteBasicHandle.Instance.GetRestByValue( restTimeValue ,BatMIDIClass.speed);
							// A rest waiting before this note is written first. A sixteenth at
							// slot 0 followed by an eighth rest becomes a dotted eighth instead: x
							// loses the width for 16 (2) and gains the width for 81 (5), and the
							// rest is dropped. An eighth followed by a sixteenth rest becomes a
							// dotted eighth with no width change. Otherwise the rest is added at
							// the current x and x advances by its width.
							if (tempRemoveList.Count != 0) {
								int tempIndex = tempRemoveList [0];
								if ((tempFileList [tempIndex].midiNoteType == DrumNoteType.SixteenthNote && resttype == RestType.EighthRest)) {
									tempRelativeValue -= GetrelativeValue (16);
									tempRelativeValue += GetrelativeValue (81);
									for (int o = 0; o < tempRemoveList.Count; o++) {
										tempIndex = tempRemoveList [o];
										tempFileList [tempIndex].midiNoteType = DrumNoteType.EighthNoteDot;
										tempFileList [tempIndex].relativeValue = GetrelativeValue (81);
									}
									restTimeValue = 0;
								} else if ((tempFileList [tempIndex].midiNoteType == DrumNoteType.EighthNote && resttype == RestType.SixteenthRest)) {
									for (int o = 0; o < tempRemoveList.Count; o++) {
										tempIndex = tempRemoveList [o];
										tempFileList [tempIndex].midiNoteType = DrumNoteType.EighthNoteDot;
									}
									restTimeValue = 0;
								} else {
									HandleRestInfo (currentTime, restTimeValue, resttype, tempRelativeValue, type, restInfoList, false , (int)resttype);
									tempRelativeValue += GetrelativeValue ((int)resttype);
									restTimeValue = 0;
								}
							} else {
								HandleRestInfo (currentTime, restTimeValue, resttype, tempRelativeValue, type, restInfoList, false, (int)resttype);
								tempRelativeValue += GetrelativeValue ((int)resttype);
								restTimeValue = 0;
							}
						}

						// 当前 y轴高度
						float y;
						string string_path = string.Empty;

						// Sets the note's y height and prefab folder from its drum signal.
						HandleCurrentValue (tempFileList[j] , out y , out string_path );


						tempFileList [j].relativePos = new Vector3 (tempRelativeValue, y, 0);
						tempFileList [j].relativeValue = GetrelativeValue ((int)tempFileList [j].midiNoteType);
						tempFileList [j].prefabPath = string_path;
						// Local tempValue now holds how far the note's end passes the bar end; a
						// note ending within tolerance of the bar end in the batNumber bar gets no
						// trailing width.
						tempValue = tempFileList [j].startTime + tempFileList [j].timeValue - BatMIDIClass.startTime - BatMIDIClass.timeValue;
						if (tempValue > -this.tempValue && BatMIDIClass.index == batNumber) {
							tempFileList [j].relativeValue = 0;
						}

						// On the last note, its duration and width are committed right away. If
						// less than 8 remains in the bar, scanning ends. Otherwise listBeginCount
						// stays on this note, so later slots fall into the rest branch and fill
						// the tail with rests.
						if (listBeginCount == tempFileList.Count - 1) {
							currentTime += noteGeneralValue;
							tempRelativeValue += GetrelativeValue (listTempValue);
							noteGeneralValue = 0;
							if (BatMIDIClass.timeValue - currentTime < 8) {
								listBeginCount = j + 1;
								break;
							}
						}
						// Moves the scan start past the matched note, so the next slot begins
						// after it.
						if (listBeginCount < tempFileList.Count - 1) {
							listBeginCount = j + 1;
						}
					} else {
						// 在范围内  单音符渲染就  结束
						// 休止符
						currentTime += noteGeneralValue;
						// The first note that is not on this slot ends the slot. If a note
						// matched, its width is committed. If none matched, the slot is silent.
						if (noteGeneralValue != 0) {
							// 计算 休止 间隔
							tempRelativeValue += GetrelativeValue (listTempValue);
						} else {
							// One slot of silence is added unless currentTime is already past this
							// slot's start by more than the tolerance, which happens after a
							// longer note covered it.
							if (currentTime - noteTimeValue * m < this.tempValue) {
								restTimeValue += noteTimeValue;
								currentTime += noteTimeValue;
							}
							// Once the bar end is reached, pending silence is written as an end
							// rest. Tuplets use fixed rest types but their own type's width, so
							// the rest takes the same space as a note.
							double tempTime = Math.Abs (currentTime - BatMIDIClass.timeValue);

							if (tempTime < this.tempValue) {
								if (restTimeValue != 0) {
									RestType resttype;
									if (noteType == DrumNoteType.Triplet) {
										resttype = RestType.EighthRest;
										HandleRestInfo (currentTime, restTimeValue, resttype, tempRelativeValue, type, restInfoList, true , (int)noteType);
									}
									// 五连音 六连音  7 连音
									else if (noteType == DrumNoteType.Quintuplet || noteType == DrumNoteType.Sextuplet || noteType == DrumNoteType.Septulet) {
										resttype = RestType.SixteenthRest;
										HandleRestInfo (currentTime, restTimeValue, resttype, tempRelativeValue, type, restInfoList, true , (int)noteType);
									} else {
										resttype = NoteBasicHandle.Instance.GetRestByValue( restTimeValue , BatMIDIClass .speed);
										HandleRestInfo (currentTime, restTimeValue, resttype, tempRelativeValue, type, restInfoList, true , (int)resttype);
									}
									restTimeValue = 0;
								}
							} else if (restTimeValue > 0) {
								// 大三连音的符杆
								if (noteType == DrumNoteType.BigTriplet) {
									// Mid-bar, pending silence in a big triplet is dropped, and
									// for triplets and 5-, 6- and 7-tuplets it is written straight
									// away. For other types it keeps growing until the next note
									// or the bar end.
									restTimeValue = 0;
								}
								// 三连音
								else if (noteType == DrumNoteType.Triplet) {
									RestType resttype = RestType.EighthRest;
									HandleRestInfo (currentTime, restTimeValue, resttype, tempRelativeValue, type, restInfoList, false , (int)noteType);
									tempRelativeValue += GetrelativeValue ((int)noteType);
									restTimeValue = 0;
								}
								// 五连音 六连音  7 连音
								else if (noteType == DrumNoteType.Quintuplet || noteType == DrumNoteType.Sextuplet || noteType == DrumNoteType.Septulet) {
									RestType resttype = RestType.SixteenthRest;
									HandleRestInfo (currentTime, restTimeValue, resttype, tempRelativeValue, type, restInfoList, false , (int)noteType);
									tempRelativeValue += GetrelativeValue ((int)noteType);
									restTimeValue = 0;
								}

							}
						}
						// Scanning stops at the first note that is not on this slot. When
						// listBeginCount equals the list count, the inner loop does not run and
						// the slot adds nothing.
						break;
					}
				}

			}
		}
	}

	// 是否是同一个节点上的音符
	private bool BoolTheSame(double startTime , double currentTime){
		bool istheSame = false;
		// True when startTime, relative to the bar start, is within tolerance of currentTime: with
		// bar start 1000, tolerance 20 and slot 250, a start of 1260 is off by 10 and matches.
		double tempValue = Math.Abs (startTime - BatMIDIClass.startTime - currentTime); 
		if (tempValue < this.tempValue) {
			istheSame = true;
		}
		return istheSame;
	}


	// 获取节点音符 高度
	private void HandleCurrentValue(MidiNoteInfo tempMidiInfo , out float y , out string string_path){
		// Signals not listed leave y at 0 and an empty path. y comes from the noteYPos row drumSet
		// - 1 (drumSet counts from 1), with one column per drum. The path is a folder that
		// HandleLineCount later extends with a number.
		y = 0;
		string_path = string.Empty;
		switch (tempMidiInfo.MidiNoteSignal) {
		case DrumNoteSignal.SNARE:
			y = MidiNoteConfig.noteYPos [Singleton<GameManager>.Instance.voiceSetInfo.drumSet - 1, 2];
			// A snare with sideStick 1 uses the tom123 folder; any other value uses side.
			if (tempMidiInfo.sideStick == 1) {
				string_path = ResoursePath.Prefab_Drum + "tom123/";
			} else {
				string_path = ResoursePath.Prefab_Drum + "side/";
			}
			break;
		case DrumNoteSignal.TOM1:
			y = MidiNoteConfig.noteYPos [Singleton<GameManager>.Instance.voiceSetInfo.drumSet - 1, 4];
			string_path = ResoursePath.Prefab_Drum + "tom123/";
			break;
		case DrumNoteSignal.TOM2:
			y = MidiNoteConfig.noteYPos [Singleton<GameManager>.Instance.voiceSetInfo.drumSet - 1, 5];
			string_path = ResoursePath.Prefab_Drum + "tom123/";
			break;
		case DrumNoteSignal.TOM3:
			y = MidiNoteConfig.noteYPos [Singleton<GameManager>.Instance.voiceSetInfo.drumSet - 1, 6];
			string_path = ResoursePath.Prefab_Drum + "tom123/";
			break;
		case DrumNoteSignal.KICK:
			
			// 区分 踩镲

			if (Singleton<HandleDrumSpectrum>.Instance.bool_part) {
				// With two parts the kick has its own height and folder; with one part it uses
				// column 11 and the tom graphics.
				y = MidiNoteConfig.noteYPos [Singleton<GameManager>.Instance.voiceSetInfo.drumSet - 1, 3];
				string_path = ResoursePath.Prefab_Drum + "kick/";
			} else {
				y = MidiNoteConfig.noteYPos [Singleton<GameManager>.Instance.voiceSetInfo.drumSet - 1, 11];
				string_path = ResoursePath.Prefab_Drum + "tom123/";
			}
			break;
		case DrumNoteSignal.CLOSEHIHAT:
			y = MidiNoteConfig.noteYPos [Singleton<GameManager>.Instance.voiceSetInfo.drumSet - 1, 10];
			string_path = ResoursePath.Prefab_Drum + "closeHihat/";
			break;
		case DrumNoteSignal.OPENHIHAT:
			y = MidiNoteConfig.noteYPos [Singleton<GameManager>.Instance.voiceSetInfo.drumSet - 1, 9];
			string_path = ResoursePath.Prefab_Drum + "openHihat/";
			break;
		case DrumNoteSignal.HIHAT:
			// 区分 开闭镲
			if (Singleton<HandleDrumSpectrum>.Instance.bool_part) {
				// In two-part mode this uses column 1 and the hihat folder; in one-part mode it
				// uses column 12 and the closed hihat graphics.
				y = MidiNoteConfig.noteYPos [Singleton<GameManager>.Instance.voiceSetInfo.drumSet - 1, 1];
				string_path = ResoursePath.Prefab_Drum + "hihat/";
			} else {
				y = MidiNoteConfig.noteYPos [Singleton<GameManager>.Instance.voiceSetInfo.drumSet - 1, 12];
				string_path = ResoursePath.Prefab_Drum + "closeHihat/";
			}
			break;
		case DrumNoteSignal.CRASH:
			y = MidiNoteConfig.noteYPos [Singleton<GameManager>.Instance.voiceSetInfo.drumSet - 1, 0];
			string_path = ResoursePath.Prefab_Drum + "crash/";
			break;
		case DrumNoteSignal.RIDE:
			
			y = MidiNoteConfig.noteYPos [Singleton<GameManager>.Instance.voiceSetInfo.drumSet - 1, 7];
			string_path = ResoursePath.Prefab_Drum + "ride/";
			break;
		case DrumNoteSignal.CRASH2:
			
			y = MidiNoteConfig.noteYPos [Singleton<GameManager>.Instance.voiceSetInfo.drumSet - 1, 8];
			string_path = ResoursePath.Prefab_Drum + "crash2/";
			break;
		}
	}

	/// <summary>
	/// Rest height by type and part: a whole rest sits at 8 in either part, a half rest at 0 or
	/// -33.5, and any other rest at 5 or -50. Part two sits below; a type other than 1 or 2 gets 0
	/// for non-whole rests.
	/// </summary>
	private float RestValueY(int type , RestType restType){
		float y = 0;
		if (restType == RestType.WholeRest) {
			y = 8;
		} else if (restType == RestType.HalfRest) {
			if (type == 1) {
				y = 0;
			} else if (type == 2) {
				y = -33.5f;
			}
		} else {
			if (type == 1) {
				y = 5;
			} else if (type == 2) {
				y = -50;
			}
		}
		return  y;
	}

	// 刷新当前 谱子信息
	private void ReFreshCurrentInfo(){
		// Walks the bar in slots of the shortest duration. At each slot it gathers the matching
		// notes and rests of both parts and moves them all to one x, so the two parts line up in
		// columns.
		int oneStartPos = 0;
		int twoStartPos = 0;
		int oneRestStartPos = 0;
		int twoRestStartPos = 0;
		float minPos = -1;

		List<int> xList = new List<int> ();
		List<int> yList = new List<int> ();
		List<int> zList = new List<int> ();
		List<int> zyList = new List<int> ();


		// Alignment runs only when one part's shortest type number divides the other's: 8 and 16
		// align, 8 and 3 do not. If either is 0, alignment stays on.
		bool bool_relative = true;
		int oneValue = (int)BatMIDIClass.minOneValue;
		int twoValue = (int)BatMIDIClass.minTwoValue;
		if (oneValue != 0 && twoValue != 0) {
			if (oneValue > twoValue) {
				if (oneValue % twoValue != 0) {
					bool_relative = false;
				}
			} else {
				if (twoValue % oneValue != 0) {
					bool_relative = false;
				}
			}
		}

		// Width of the shortest type, used as the minimum gap between columns.
		float minValue = GetrelativeValue ((int)minNoteValue);

		// Same slot formula as HandleFileData, but plain eighths keep full-length slots here; only
		// big triplets (halved) and dotted eighths (thirded) change minTimeValue.
		int foreCount = (int)(BatMIDIClass . timeValue / minTimeValue + 0.3f);
		if (minNoteValue == DrumNoteType.WholeNote || minNoteValue == DrumNoteType.HalfNote) {
			foreCount = 1;
		} else if (minNoteValue == DrumNoteType.BigTriplet) {
			foreCount = 4;
			minTimeValue = minTimeValue / 2;
		} else if (minNoteValue == DrumNoteType.EighthNoteDot) {
			foreCount = 4;
			minTimeValue = minTimeValue / 3;
		}
		for (int i = 0; i < foreCount; i++) {
			float tempMaxValue = -100;
			float tempMinValueDown = 0;
			// Each scan starts at the last index matched in the slot before, inclusive.
			// tempMaxValue tracks the highest part-one note (-100 means none) and tempMinValueDown
			// the lowest part-two note, where 0 means none and only negative heights count.
			for (int j = oneStartPos; j < BatMIDIClass.oneInfoList.Count; j++) {
				if (BoolTheSame (BatMIDIClass.oneInfoList [j].startTime, minTimeValue * i)) {
					xList.Add (j);
					// 对一条线的 最大y值
					oneStartPos = j;
					if (tempMaxValue < BatMIDIClass.oneInfoList [j].relativePos.y) {
						tempMaxValue = BatMIDIClass.oneInfoList [j].relativePos.y; 
					}
				}
			}
			for (int j = twoStartPos; j < BatMIDIClass.twoInfoList.Count; j++) {
				if (BoolTheSame (BatMIDIClass.twoInfoList [j].startTime, minTimeValue * i)) {
					yList.Add (j);
					twoStartPos = j;
					if (tempMinValueDown > BatMIDIClass.twoInfoList [j].relativePos.y) {
						tempMinValueDown = BatMIDIClass.twoInfoList [j].relativePos.y; 
					}
				}
			}
			// 存储当前 每行 休止符
			for (int j = oneRestStartPos; j < BatMIDIClass.oneRestInfoList.Count; j++) {
				if (BoolTheSame (BatMIDIClass.oneRestInfoList [j].startTime, minTimeValue * i)) {
					zList.Add (j);
					oneRestStartPos = j;
				}
			}
			// 存储当前 每行 休止符
			for (int j = twoRestStartPos; j < BatMIDIClass.twoRestInfoList.Count; j++) {
				if (BoolTheSame (BatMIDIClass.twoRestInfoList [j].startTime, minTimeValue * i)) {
					zyList.Add (j);
					twoRestStartPos = j;
				}
			}
			// 最大值 赋值
			if (tempMaxValue != -100 && BatMIDIClass . oneMaxValueY < tempMaxValue) {
				BatMIDIClass . oneMaxValueY = tempMaxValue;
			}
			if (tempMinValueDown != 0 && BatMIDIClass.twoMaxValueY > tempMinValueDown) {
				BatMIDIClass . twoMaxValueY = tempMinValueDown;
			}
			float markResultValue = 0;
			// Cleared so that after the four calls it holds the width of whichever first entry had
			// the largest x.
			relativeValue = 0;
			// Ties go to later lists because of >=, so a rest at the same x as a note supplies the
			// width.
			markResultValue = ComputeMaxPos (xList , 1, markResultValue);
			markResultValue = ComputeMaxPos (yList , 2, markResultValue);
			markResultValue = ComputeMaxPos (zList , 3, markResultValue);
			markResultValue = ComputeMaxPos (zyList , 4, markResultValue);
			if (bool_relative) {
				// Keeps a column at least minValue past the one before: a previous column at 10
				// with width 2 turns 11 into 12. && binds tighter than ||, so an empty column (0)
				// is moved only when minPos is above 0.
				if (minPos > markResultValue || minPos + minValue > markResultValue && markResultValue != 0) {
					markResultValue = minPos + minValue;
				}
				// 对该行 音符 设置x轴数值
				SetMaxValue (xList, 1, markResultValue, tempMaxValue);
				SetMaxValue (yList, 2, markResultValue, tempMinValueDown);
				SetMaxValue (zList, 3, markResultValue, 0);
				SetMaxValue (zyList, 4, markResultValue, 0);
			}
			// A non-empty column becomes the previous column, and the bar's width becomes its x
			// plus its width, so the last such column sets the final value.
			if (markResultValue > 0 || relativeValue > 0) {
				minPos = markResultValue;
				BatMIDIClass.relativeValue = markResultValue + relativeValue;
				relativeValue = 0;
				markResultValue = 0;
			}

			xList.Clear ();
			yList.Clear ();
			zList.Clear ();
			zyList.Clear ();
		}
	}

	// 计算一列音符的最大x 位置
	private float ComputeMaxPos(List<int> param1 , int param2, float param3){
		// param2 picks the list: 1 is part-one notes, 2 part-two notes, 3 part-one rests, 4
		// part-two rests. Only the first index is read. If its x is at least param3 it becomes the
		// result and its width goes to relativeValue; otherwise param3 is returned unchanged.
		float tempResultValue = param3;
		if (param1.Count != 0) {
			int index1 = param1 [0];
			if (param2 == 1) {
				float tempValue = BatMIDIClass.oneInfoList [index1].relativePos.x;
				if (tempValue >= param3) {
					tempResultValue = tempValue;
					relativeValue = BatMIDIClass.oneInfoList [index1].relativeValue;
				}
			} else if (param2 == 2) {
				float tempValue = BatMIDIClass.twoInfoList [index1].relativePos.x;
				if (tempValue >= param3) {
					tempResultValue = tempValue;
					relativeValue = BatMIDIClass.twoInfoList [index1].relativeValue;
				}
			} else if (param2 == 3) {
				float tempValue = BatMIDIClass.oneRestInfoList [index1].relativePos.x;
				if (tempValue >= param3) {
					tempResultValue = tempValue;
					relativeValue = BatMIDIClass.oneRestInfoList [index1].relativeValue;
				}
			} else if (param2 == 4) {
				float tempValue = BatMIDIClass.twoRestInfoList [index1].relativePos.x;
				if (tempValue >= param3) {
					tempResultValue = tempValue;
					relativeValue = BatMIDIClass.twoRestInfoList [index1].relativeValue;
				}
			}
		}
		return tempResultValue;
	}

	// 处理 线 条
	private void HandleLineCount( List<MidiNoteInfo> paramInfo , DrumNoteType minNoteValue , int type  , float maxYValue){
		// The minNoteValue parameter hides the field of the same name. line2Value and line3Value
		// are reset so HandleLine starts each part without earlier segments.
		int value = (int)minNoteValue;
		float tempValue = 1;
		bool bool_line = false;

		line2Value = 0;
		line3Value = 0;

		// Beamed layout for parts with more than one note whose shortest type is not 1, 2, 4 or
		// 13; all other parts take the single-stem branch below.
		if (value != 1 && value != 2 && value != 4 && paramInfo.Count > 1 && value != 13 ) {
			MidiNoteInfo tempNoteInfo = paramInfo [0];
			for (int i = 1; i < paramInfo.Count; i++) {
				// A gap of more than 1 x unit from the current column head marks a new column; a
				// smaller gap marks another note of the same chord.
				bool bool_check = paramInfo [i].relativePos.x - tempNoteInfo.relativePos.x > tempValue;
				// Once the main beam exists, each later note gets stem suffix 4 (82 for dotted
				// eighths) and its height stretched to reach the beam. With maxY 30, y 10,
				// multiple 2 and height 40, the new height is 80.
				if (bool_line) {
					if (paramInfo [i].midiNoteType == DrumNoteType.EighthNoteDot) {
						paramInfo [i].prefabPath = paramInfo [i].prefabPath + 82;
						float yValue ;
						if (type == 1) {
							yValue = (maxYValue - paramInfo[i].relativePos.y) * MidiNoteConfig.multiple + paramInfo[i].sizeDelta.y;
						} else {
							yValue = (paramInfo[i].relativePos.y - maxYValue) * MidiNoteConfig.multiple + paramInfo [i].sizeDelta.y;
						}
						paramInfo [i].sizeDelta = new Vector2 (paramInfo [i].sizeDelta.x, yValue);
					} else {
						paramInfo [i].prefabPath = paramInfo [i].prefabPath + 4;
						float yValue ;
						if (type == 1) {
							yValue = (maxYValue - paramInfo[i].relativePos.y) * MidiNoteConfig.multiple + paramInfo[i].sizeDelta.y;
						} else {
							yValue = (paramInfo[i].relativePos.y - maxYValue) * MidiNoteConfig.multiple + paramInfo [i].sizeDelta.y;
						}
						paramInfo [i].sizeDelta = new Vector2 (paramInfo [i].sizeDelta.x, yValue);
					}
				}

				if (bool_check) {
					// At the first new column, notes 0 through i get stems, and one main beam
					// spans from the first note's x to the last note's x at maxY plus 58 (or minus
					// 58 for part two).
					if (!bool_line) {
						for (int j = 0; j <= i; j++) {
							if (paramInfo [j].midiNoteType == DrumNoteType.EighthNoteDot) {
								paramInfo [j].prefabPath = paramInfo [j].prefabPath + 82;
								float yValue ;
								if (type == 1) {
									yValue = (maxYValue - paramInfo[j].relativePos.y) * MidiNoteConfig.multiple + paramInfo[j].sizeDelta.y;
								} else {
									yValue = (paramInfo[j].relativePos.y - maxYValue) * MidiNoteConfig.multiple + paramInfo [j].sizeDelta.y;
								}
								paramInfo [j].sizeDelta = new Vector2 (paramInfo [j].sizeDelta.x, yValue);
							} else {
								paramInfo [j].prefabPath = paramInfo [j].prefabPath + 4;
								float yValue;
								if (type == 1) {
									yValue = (maxYValue - paramInfo[j].relativePos.y) * MidiNoteConfig.multiple + paramInfo[j].sizeDelta.y;
								} else {
									yValue = (paramInfo[j].relativePos.y - maxYValue) * MidiNoteConfig.multiple + paramInfo [j].sizeDelta.y;
								}
								paramInfo [j].sizeDelta = new Vector2 (paramInfo [j].sizeDelta.x, yValue);
							}
						}
						// 主 连接线条
						ConnectLine lineInfo = new ConnectLine (paramInfo[0].relativePos.x);
						lineInfo.length = Mathf.Abs(paramInfo [0].relativePos.x - paramInfo [paramInfo.Count - 1].relativePos.x);
						if (type == 1) {
							lineInfo.relativePos.y = maxYValue + 58;
							BatMIDIClass.oneLineList.Add (lineInfo);
						}  if (type == 2) {
							lineInfo.relativePos.y = maxYValue - 58;
							BatMIDIClass.twoLineInfo.Add (lineInfo);
						} 
						bool_line = true;
					}

					// 次 连接线条
					// 和弦的 第一个音符
					if (tempNoteInfo.midiNoteType != DrumNoteType.Triplet && tempNoteInfo.midiNoteType != DrumNoteType.EighthNote && tempNoteInfo.midiNoteType != DrumNoteType.EighthNoteDot) {
						// Compares the beam counts of the column head and the current note. From a
						// sixteenth (1) to a thirty-second (2), a second-level beam spans the two
						// notes; if that note is last, a 1.5 wide stub ends at it and adds only
						// the third level, because the second level already reaches there.
						int lastMoretes = GetLineCount (tempNoteInfo.midiNoteType);
						int currentMoretes = GetLineCount (paramInfo [i].midiNoteType);
						if (lastMoretes <= currentMoretes) {
							float tempWidth = Math.Abs (tempNoteInfo.relativePos.x - paramInfo [i].relativePos.x);
							HandleLine (tempNoteInfo.relativePos.x, tempWidth, type , maxYValue , lastMoretes  , true , true);
							if ((i == paramInfo.Count - 1) && (lastMoretes < currentMoretes)) {
								// 和弦的 最后一个音符
								float xPos = paramInfo [i].relativePos.x - 1.5f;
								HandleLine (xPos, 1.5f, type , maxYValue , currentMoretes , false ,false);
							}
						} else {
							// 和弦的 第一音符 连接线 处理
							if (currentMoretes == 1) {
								float tempWidth = Math.Abs (tempNoteInfo.relativePos.x - paramInfo [i].relativePos.x);
								HandleLine (tempNoteInfo.relativePos.x, tempWidth, type , maxYValue , currentMoretes , true , true);
							}
							// 判断 和弦 是否是 占领行人
							float xPos = tempNoteInfo.relativePos.x;
							HandleLine (xPos, 1.5f, type , maxYValue , lastMoretes , false , false);
						}
					}	
					// 和弦的 最后一个音符 结尾
					else if ((i == paramInfo.Count - 1) && paramInfo [i].midiNoteType != DrumNoteType.Triplet && paramInfo [i].midiNoteType != DrumNoteType.EighthNote) {
						// The head is an eighth type, but the last note needs beams of its own, so
						// it gets a stub ending at it.
						int currentMoretes = GetLineCount (paramInfo [i].midiNoteType);
						float xPos = paramInfo [i].relativePos.x - 1.5f;
						// 8分 等 用 1.5
						HandleLine (xPos, 1.5f, type , maxYValue , currentMoretes , false, false);
					} 

					// 解决8分 延音问题  两下连续 八分音符
						else if (tempNoteInfo.midiNoteType == DrumNoteType.EighthNote || tempNoteInfo.midiNoteType == DrumNoteType.EighthNoteDot) {
						// After an eighth head, a stub is added only when every note from i to the
						// end shares type and x, meaning the last column is one chord.
						bool bool_Noting = true;
						if (i != paramInfo.Count - 1) {
							for (int m = i; m <= paramInfo.Count - 2; m++) {
								if (paramInfo [m].midiNoteType != paramInfo [m + 1].midiNoteType || paramInfo [m].relativePos.x != paramInfo [m + 1].relativePos.x) {
									bool_Noting = false;
									break;
								}
							}
							int currentMoretes = GetLineCount (paramInfo [i].midiNoteType);
							if (bool_Noting && currentMoretes > 0) {
								float xPos = paramInfo [i].relativePos.x - 1.5f;
								// 8分 等 用 1.5
								HandleLine (xPos, 1.5f, type , maxYValue , currentMoretes , false, false);
							}
						}


					}
						// Moves only on a new column, so chord members are always compared against
						// their column head.
						tempNoteInfo = paramInfo [i];
				}
					
			}
			
			// 下 面 含 偶数 个线条的 音符
			if (!bool_line) {
				for (int i = 0; i < paramInfo.Count; i++) {
					if (paramInfo [i].maxYValue > paramInfo [i].relativePos.y) {
						paramInfo [i].prefabPath = paramInfo [i].prefabPath + 4;
						float tempMaxValue = paramInfo [i].maxYValue - paramInfo [i].relativePos.y;
						paramInfo [i].sizeDelta = paramInfo [i].sizeDelta + new Vector2 (0, tempMaxValue * MidiNoteConfig.multiple);
					} 
					// 比特殊的处理 移走增加的 线条
					else if ((paramInfo [i].midiNoteType == DrumNoteType.BigTriplet) || (paramInfo [i].midiNoteType == DrumNoteType.Triplet) || (paramInfo [i].midiNoteType == DrumNoteType.Quintuplet) || (paramInfo [i].midiNoteType == DrumNoteType.Sextuplet) || (paramInfo [i].midiNoteType == DrumNoteType.Septulet)) {
						paramInfo [i].prefabPath = paramInfo [i].prefabPath + 4;
					} else {
						paramInfo [i].prefabPath = paramInfo [i].prefabPath + (int)paramInfo [i].midiNoteType;
					}
				}
			}
		} 
		// 处理只有一个线条 音符
		else {
			// Single-stem layout: tuplets get suffix 4 and other notes their type number.
			if (paramInfo.Count > 0) {
				MidiNoteInfo lastMidiNote = paramInfo [0];
				for (int i = 0; i < paramInfo.Count; i++) {
					// 比特殊的处理 移走增加的 线条
					if (paramInfo [i].midiNoteType == DrumNoteType.BigTriplet || paramInfo [i].midiNoteType == DrumNoteType.Triplet || paramInfo [i].midiNoteType == DrumNoteType.Quintuplet || paramInfo [i].midiNoteType == DrumNoteType.Sextuplet || paramInfo [i].midiNoteType == DrumNoteType.Septulet) {
						paramInfo [i].prefabPath = paramInfo [i].prefabPath + 4;
					} else {
						paramInfo [i].prefabPath = paramInfo [i].prefabPath + (int)paramInfo [i].midiNoteType;
					}
					// 再次处理 后面 红点 同样位置  贴图重叠问题
					if (lastMidiNote.relativePos.x == paramInfo [i].relativePos.x && i != 0 && minNoteValue != DrumNoteType.WholeNote && type == 1) {
						if (lastMidiNote.relativePos.y > paramInfo [i].relativePos.y) {
							float valueRect = lastMidiNote.relativePos.y - paramInfo [i].relativePos.y + 2;
							paramInfo [i].sizeDelta = paramInfo [i].sizeDelta + new Vector2 (0, valueRect * MidiNoteConfig.multiple);
						} else {
							float valueRect = paramInfo [i].relativePos.y - lastMidiNote.relativePos.y + 2;
							paramInfo [i - 1].sizeDelta = paramInfo [i - 1].sizeDelta + new Vector2 (0, valueRect * MidiNoteConfig.multiple);
						}
					}
					lastMidiNote = paramInfo [i];
				}
				// 为 踩镲 添加 线条
				if (value == 13) {
					// Type 13 gets a 2-wide marker at maxY plus 58, always added to part one's
					// list. It uses the left picture when the first and last notes start at
					// different times, and the right picture otherwise.
					ConnectLine lineInfo = new ConnectLine (paramInfo[0].relativePos.x);
					lineInfo.length = 2;
					lineInfo.relativePos.y = maxYValue + 58;
					if (paramInfo.Count > 1) {
						if (paramInfo [0].startTime != paramInfo [paramInfo.Count - 1].startTime) {
							lineInfo.picturePath = ResoursePath.Prefab_Drum + "other/left";
						} else {
							lineInfo.picturePath = ResoursePath.Prefab_Drum + "other/right";
						}
						BatMIDIClass.oneLineList.Add (lineInfo);
					} else {
						lineInfo.picturePath = ResoursePath.Prefab_Drum + "other/right";
						BatMIDIClass.oneLineList.Add (lineInfo);
					}
				}
			 }
		}
	}

	// 给 list赋值
	private void SetMaxValue(List<int> param1 , int param2, float param3 , float maxYValue){
		// Writes x = param3 to every indexed item, keeping y and z. Notes also get maxYValue
		// unless it is -1; rests only move.
		if (param1.Count != 0) {
			for (int i = 0; i < param1.Count; i++) {
				int index1 = param1 [i];
				if (param2 == 1) {
					Vector3 savePos = this.BatMIDIClass.oneInfoList [index1].relativePos;
					this.BatMIDIClass.oneInfoList [index1].relativePos = new Vector3 (param3, savePos.y, savePos.z);
					if (maxYValue != -1) {
						this.BatMIDIClass.oneInfoList [index1].maxYValue = maxYValue;
					}
				} else if (param2 == 2) {
					Vector3 savePos = this.BatMIDIClass.twoInfoList [index1].relativePos;
					this.BatMIDIClass.twoInfoList [index1].relativePos = new Vector3 (param3, savePos.y, savePos.z);
					if (maxYValue != -1) {
						this.BatMIDIClass.twoInfoList [index1].maxYValue = maxYValue;
					}
				} else if (param2 == 3) {
					Vector3 savePos = this.BatMIDIClass.oneRestInfoList [index1].relativePos;
					this.BatMIDIClass.oneRestInfoList [index1].relativePos = new Vector3 (param3, savePos.y, savePos.z);
				} else if (param2 == 4) {
					Vector3 savePos = this.BatMIDIClass.twoRestInfoList [index1].relativePos;
					this.BatMIDIClass.twoRestInfoList [index1].relativePos = new Vector3 (param3, savePos.y, savePos.z);
				}
			}
		}
	}

	// 休止符 处理之类
	private void HandleRestInfo(double currentTime , double restTime , RestType restType , float markrelativeValue , int type , List<NoteRestInfo> restInfoList , bool isEnd , int basicLen){
		// The rest starts where the silence began: bar start 4000, currentTime 1000 and restTime
		// 500 give 4500. Its width comes from basicLen, which is the tuplet type for tuplet rests,
		// and an end rest in the batNumber bar gets width 0.
		double tempResult = BatMIDIClass .startTime + currentTime - restTime;
		NoteRestInfo restClass = new NoteRestInfo (restType , markrelativeValue, tempResult);
		restClass.relativePos.y = RestValueY (type , restType);
		restClass.picturePath += (int)restType;
		restClass.relativeValue = GetrelativeValue (basicLen);
		if (isEnd && BatMIDIClass.index == batNumber) {
			restClass.relativeValue = 0;
		}
		restInfoList.Add (restClass);
	}


}
