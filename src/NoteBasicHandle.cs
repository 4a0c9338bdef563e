/*
 * Classifies a drum note's duration against the beat length to pick a note type, attaches
 * dynamics, side-stick and special marks, and maps rest lengths to rest types. HandleMidiNote is
 * the entry point for notes and GetRestByValue for rests; both derive the beat as 60000/speed.
 * Special marks come from HandleDrumSpectrum.specialInfo, so they only apply while that list is
 * filled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityMidi;
/// <summary>
/// desc:基础音符的逻辑解释
/// </summary>

public class NoteBasicHandle : Singleton<NoteBasicHandle>
{
	/// <summary>
	/// Divisors that count as plain note values; other divisors such as 3 are kept as they are.
	/// </summary>
	private List<int> intList;
	public NoteBasicHandle()
	{
		List<int> temp = new List<int> ();

		temp.Add (1);
		temp.Add(2);
		temp.Add (4);
		temp.Add (8);

		intList = temp;
	}
	/// <summary>
	/// 获取MIDI的类型，音符或者休止符
	/// </summary>
	/// <param name="paramData">The mi di file data.</param>
	private MidiNoteInfo GetMIDINoteType(double tempValue,float speedValue,int batValue)
	{
		DrumNoteType type ;

		double levelTempValue = 60000d / speedValue;
		double tValue;//根据毫秒数延伸出来的值
		int temp = 0;
		// The batValue argument is replaced by 4, so the value passed in has no effect.
		batValue = 4;
		float errorValue = 0.2f;

		MidiNoteInfo infoTemp = new MidiNoteInfo ();
		//大等于
		if (tempValue >= levelTempValue) {
			//判断是小节的几倍值
			int t_value = 0;
			// Looks for a whole multiple of the beat within 20%: at speed 120 (beat 500), a
			// duration of 1000 matches i = 2, giving type value 2 and length 1000.
			for (int i = 1; i < 10; i++) {
				if (Mathf.Abs((float)(1 - levelTempValue * i / tempValue)) < errorValue) {
					t_value = i;
					break;
				}
			}
			if (t_value == 0) {
				// No multiple within tolerance: use the nearest whole number of beats.
				t_value = (int)Math.Round(tempValue / levelTempValue, MidpointRounding.AwayFromZero);
			}
			tValue = t_value * levelTempValue;
			if (t_value != 0) {
				// Three beats or more are drawn as a whole note (there is no dotted half or longer
				// type), as an unmatched rest is a whole rest; tValue keeps the length.
				temp = Math.Max(batValue / t_value, 1);//x分音符
			}
		}
		//延长类型1.5 1.33
		else if (tempValue / levelTempValue < 0.85f && 0.66f < tempValue / levelTempValue) {
			//三连音*4分音符
			temp = 81;//相当于8分音符的长度1.5，三连音的值
			// Ratios strictly between 0.66 and 0.85 of a beat, such as 375 of 500, become type
			// value 81 with a length of 3/4 beat.
			tValue = levelTempValue * 3/4;
		} else if (tempValue/ levelTempValue < 0.66f && 0.53f  < tempValue/ levelTempValue) {
			
			temp = 13;//三分音符
			// Ratios strictly between 0.53 and 0.66 become type value 13 with a length of 2/3
			// beat; a ratio of exactly 0.66 or 0.85 falls through to the next branch.
			tValue = levelTempValue * 2/3;
		}
		else {
			int t_value = 0;
			// Finds the divisor i of the beat that the duration matches, within 20% up to i = 4
			// and 10% after that; from i = 8 on, an unmatched search stops at 8.
			for (int i = 1; i < 12; i++) {
				//判断二倍的情况
				if (i > 4) {
					errorValue = 0.1f;
				}
				if (Mathf.Abs((float)(1 - levelTempValue / i / tempValue)) < errorValue) {
					t_value = i;
					break;
				} else if (i >= 8) {
					t_value = 8;
					break;
				}
			}

			// Divisors 1, 2, 4 and 8 are scaled by 4 to 4, 8, 16 and 32, and others stay as they
			// are: 250 of a 500 beat gives 8, while 167 gives 3 with length 166.7.
			if (intList.Contains(t_value)) {
				temp = t_value * batValue; 
			} else {
				temp = t_value;
			}
			tValue = levelTempValue / t_value;
		}

		infoTemp.timeValue = tValue;

		// temp becomes the enum's underlying value.
		type = (DrumNoteType)temp;
		infoTemp.midiNoteType = type;

		return infoTemp;
	}
	/// <summary>
	/// 处理midi中一个音符的游戏表现逻辑
	/// </summary>
	/// <param name="paramData">Parameter data.</param>
	/// <param name="paramTime">Parameter time.</param>
	/// <param name="batValue">Bat value.</param>
	public MidiNoteInfo HandleMidiNote(MidiFileData paramData,double paramTime,int batValue)
	{
		//计算该乐谱持续的时间
		double tempValue = paramTime;
		MidiNoteInfo info = new MidiNoteInfo();

		//计算音符的游戏类型
		info = GetMIDINoteType(tempValue, (float)paramData.speed, batValue);

		info.MidiNoteSignal = ValrerelDrumNoteSignal.MIDIFileNoteSignal (paramData.noteId);
		info.noteId = paramData.noteId;
		info.startTime = paramData.time;

		//小声模式,非44,35,36
		if (paramData.dynamics < 50 && paramData.dynamics > 10) {
			// Dynamics strictly between 10 and 50 set soundStick 2; noteId 37 sets sideStick 2
			// independently.
			info.soundStick = 2;
		}if(paramData.noteId == 37){//击边棒
			info.sideStick = 2;
		}

		// Special marks are skipped for noteIds 44, 35 and 36.
		if (paramData.noteId != 44 && paramData.noteId != 35 &&
			paramData.noteId != 36) {//特殊符号判断
			List<MidiFileData> temp = Singleton<HandleDrumSpectrum>.Instance.specialInfo;

			if (temp.Count > 0) {
                for(int i = 0; i < temp.Count; i++)
                {
                    // Every mark within 5 time units applies, in list order, so a later mark of
                    // the same kind overwrites an earlier one.
                    if (Mathf.Abs((float)paramData.time - (float)temp[i].time) < 5f)
                    {
                        switch (temp[i].noteId)
                        {
                            case 12:
                                info.handStick = 3;
                                break;
                            case 13:
                                info.handStick = 2;
                                break;
                            case 14:
                                info.handStick = 5;
                                break;
                            case 15:
                                info.handStick = 4;
                                break;
                            case 16:
                                info.appoggiatura = 2;
                                break;
                            case 17:
                                info.appoggiatura = 4;
                                break;
                            case 18:
                                info.appoggiatura = 3;
                                break;
                            case 19:
                                info.appoggiatura = 5;
                                break;
                            case 20:
                                info.specialSign = 2;
                                break;
                            case 21:
                                info.specialSign = 3;
                                break;
                            case 22:
                                info.specialSign = 4;
                                break;
                            case 23:
                                info.specialSign = 5;
                                break;
                            case 97:
                                info.specialSign = 6;
                                break;
                            case 98:
                                info.specialSign = 7;
                                break;
                            case 99:
                                info.specialSign = 8;
                                break;
                            case 100:
                                info.specialSign = 9;
                                break;
                            case 101:
                                info.handSweight = 2;
                                break;
                            default:
                                break;
                        }
                    }
                }
			}
		}
			
		return info;
	}
	/// <summary>
	/// 根据当前值获取对应的休止符
	/// </summary>
	/// <returns>The rest by value.</returns>
	/// <param name="restValue">Rest value.</param>
	/// <param name="speedValue">Speed value.</param>
	public RestType GetRestByValue(double restValue, float speedValue) {
		// Candidate lengths in beats: 4, 2, 1, 1/2, 1/4, 1/8, then 3/4, 3/8 and 3/16.
		double temp = 60000d / speedValue;

		float errorValue = 0.1f;
		List<double> relativeValue = new List<double>();
		//计算休止符总长
		relativeValue.Add(temp * 4);
		relativeValue.Add(temp * 2);
		relativeValue.Add(temp);
		relativeValue.Add(temp / 2);
		relativeValue.Add(temp / 4);
		relativeValue.Add(temp / 8);
		relativeValue.Add(temp / 4 * 3);
		relativeValue.Add(temp / 8 * 3);
		relativeValue.Add(temp / 16 * 3);

		int level = 0;
		// The first candidate within 10% wins: at speed 120 a 375 rest matches 3/4 beat, index 6.
		// No match leaves level 0, so RestType.None is never returned.
		for (int index = 0; index < relativeValue.Count; index++) {
			if (Math.Abs(restValue / relativeValue[index] - 1) < errorValue) {
				level = index;
				break;
			}
		}

		RestType type = RestType.None;

		switch (level) {
		case 0:
			type = RestType.WholeRest;
			break;
		case 1:
			type = RestType.HalfRest;
			break;
		case 2:
			type = RestType.QuarterRest;
			break;
		case 3:
			type = RestType.EighthRest;
			break;
		case 4:
			type = RestType.SixteenthRest;
			break;
		case 5:
			type = RestType.ThirtySecondRest;
			break;
		case 6:
			type = RestType.EighthRestDot;
			break;
		case 7:
			type = RestType.SixteenthRestDot;
			break;
		case 8:
			type = RestType.ThirtySecondRestDot;
			break;
		}
		return type;
	}

}
