/*
 * Drives a date-and-hour picker whose results are the public strings completedDate and
 * completedHour, which stay empty until chosen. GetDayData.Days returns the 42 dates of a six-week
 * calendar page. SetDay writes them into the day toggles, greying cells outside the shown month or
 * before today. GenerateData then selects the first enabled day, whose listener sets currentDate,
 * and OK commits it. SetHour enables hour toggles only after a date is committed and, for today,
 * only later hours.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GetDayData {
    /// <summary>
    /// The page always starts on a Sunday. dayNum is the weekday of the 1st, with Sunday turned
    /// into 7; that many days before the 1st are added, then 42 - dayNum days from the 1st. A month
    /// starting on Wednesday gives 3 leading days, Sunday to Tuesday, plus 39 from the 1st, while a
    /// month starting on Sunday gets a full leading week.
    /// </summary>
    public List<DateTime> Days(DateTime param) {
        List<DateTime> dateTime = new List<DateTime>();
        DateTime startTime = new DateTime(param.Year, param.Month, 1);
        DayOfWeek num = startTime.DayOfWeek;
        int dayNum = (int)num;
        if (dayNum.Equals(0)) {
            dayNum = 7;
        }
        for (int i = dayNum; i > 0; i--) {
            dateTime.Add(startTime.AddDays(-i));
        }
        for (int i = 0; i < 42 - dayNum; i++) {
            dateTime.Add(startTime.AddDays(i));
        }
        return dateTime;
    }
}

public class SetTimeData : MonoBehaviour {

    #region Text 

    private Text text_data, text_hour, text_dataTime;

    #endregion

    #region Image

    private GameObject object_Data, object_noData, object_Calendar, object_Hour, object_noHour, object_HourContain, object_last, object_next, object_ok, object_no;

    #endregion

    #region Transform

    private Transform tra_Days, tra_Hours;

    #endregion

    #region 变量

    /// <summary>
    /// completedDate is set only by OK, in "yyyy.MM.dd" form, and completedHour holds the chosen
    /// hour label's text. An empty completedDate makes SetHour lock every hour.
    /// </summary>
    public string completedDate, completedHour;
    private readonly GetDayData tempDayData = new GetDayData();
    private DateTime currentDate = new DateTime();
    /// <summary>
    /// Entry i is the date behind child i of tra_Days, which the day listeners use to map a click
    /// back to a date.
    /// </summary>
    private List<DateTime> list = new List<DateTime>();
    private string dataStr, hourStr;
    private Scrollbar bar;
    #endregion

    void Awake() {
        text_data = transform.Find("Data/data").GetComponent<Text>();
        text_hour = transform.Find("Hour/hour").GetComponent<Text>();
        text_dataTime = transform.Find("Calendar/Title/Time").GetComponent<Text>();

        object_Data = transform.Find("Data").gameObject;
        object_noData = transform.Find("Data/nodata").gameObject;
        object_Calendar = transform.Find("Calendar").gameObject;
        object_Hour = transform.Find("Hour").gameObject;
        object_noHour = transform.Find("Hour/noHour").gameObject;
        object_HourContain = transform.Find("HourContain").gameObject;
        object_last = transform.Find("Calendar/Title/Last").gameObject;
        object_next = transform.Find("Calendar/Title/Next").gameObject;
        object_ok = transform.Find("Calendar/OK").gameObject;
        object_no = transform.Find("Calendar/NO").gameObject;

        tra_Days = transform.Find("Calendar/Container/Days");
        tra_Hours = transform.Find("HourContain/Contain/grid");
        bar = transform.Find("HourContain/Contain/Bar").GetComponent<Scrollbar>();
        completedDate = completedHour = string.Empty;

        // Going back from the month after the current one lands on the current month at today's
        // day. Any other move lands on day 1 of the previous month, and both inner branches give
        // that, so January of year Y goes to December 1 of year Y-1.
        EventTriggerListener.Get(object_last).SetScaleChange(false).onClick = (go) => {
            if (currentDate.Year == DateTime.Now.Year && currentDate.Month == DateTime.Now.Month + 1) {
                currentDate = new DateTime(currentDate.AddMonths(-1).Year, currentDate.AddMonths(-1).Month, DateTime.Now.Day);
            }
            else {
                if (currentDate.AddMonths(-1).Month == 12) {
                    currentDate = new DateTime(currentDate.AddYears(-1).Year, 12, 1);
                }
                else {
                    currentDate = new DateTime(currentDate.AddMonths(-1).Year, currentDate.AddMonths(-1).Month, 1);
                }
            }
            GenerateData();
        };

        // Mirror of Last: moving from the month before the current one into the current month
        // keeps today's day. Other moves go to day 1 of the next month, and December rolls to
        // January 1 of the following year.
        EventTriggerListener.Get(object_next).SetScaleChange(false).onClick = (go) => {
            if (currentDate.Year == DateTime.Now.Year && currentDate.Month == DateTime.Now.Month - 1) {
                currentDate = new DateTime(currentDate.AddMonths(1).Year, currentDate.AddMonths(1).Month, DateTime.Now.Day);
            }
            else {
                if (currentDate.AddMonths(1).Month == 1) {
                    currentDate = new DateTime(currentDate.AddYears(1).Year, 1, 1);
                }
                else {
                    currentDate = new DateTime(currentDate.AddMonths(1).Year, currentDate.AddMonths(1).Month, 1);
                }
            }
            GenerateData();
        };

        EventTriggerListener.Get(object_ok).onClick = (go) => {
            completedDate = currentDate.ToString("yyyy.MM.dd");
            text_data.text = currentDate.ToString("yyyy年MM月dd日");
            dataStr = currentDate.ToString("yyyy年MM月dd日");
            object_Calendar.SetActive(false);
        };

        // Cancelling clears both results through InitTime, not only the date.
        EventTriggerListener.Get(object_no).onClick = (go) => {
            InitTime();
            object_Calendar.SetActive(false);
        };

        // SetHour runs on every opening, so the enabled hours match the date committed at that
        // moment.
        EventTriggerListener.Get(object_Hour).SetScaleChange(false).onClick = (go) => {
            SetHour();
            object_HourContain.SetActive(true);
        };

        EventTriggerListener.Get(object_HourContain).SetScaleChange(false).onClick = (go) => {
            object_HourContain.SetActive(false);
        };

        // Opening the calendar restarts at the current month and clears any chosen hour, so an
        // hour picked for an earlier date does not carry over.
        EventTriggerListener.Get(object_Data).SetScaleChange(false).onClick = (go) => {
            object_Calendar.SetActive(true);
            currentDate = DateTime.Now;
            GenerateData();
            object_noHour.SetActive(true);
            text_hour.text = string.Empty;
            hourStr = string.Empty;
            completedHour = string.Empty;
        };

        for (int i = 0; i < tra_Hours.childCount; i++) {
            // num copies i so that each listener keeps its own index rather than sharing the loop
            // variable.
            int num = i;
            tra_Hours.GetChild(num).GetComponent<Toggle>().onValueChanged.AddListener(value => {
                // Events with value false, such as those raised when SetHour switches every toggle
                // off, are ignored, as are clicks on disabled hours.
                if (value && tra_Hours.GetChild(num).GetComponent<Toggle>().interactable) {
                    text_hour.text = tra_Hours.GetChild(num).GetChild(1).GetComponent<Text>().text;
                    completedHour = text_hour.text;
                    hourStr = text_hour.text;
                    object_noHour.SetActive(false);
                    object_HourContain.SetActive(false);
                }
            });
        }

        for (int i = 0; i < tra_Days.childCount; i++) {
            int num = i;
            tra_Days.GetChild(num).GetComponent<Toggle>().onValueChanged.AddListener(value => {
                // Setting isOn from GenerateData also reaches this listener, so selecting the
                // first enabled day sets currentDate without a click.
                if (value && tra_Days.GetChild(num).GetComponent<Toggle>().interactable) {
                    currentDate = list[num];
                    text_data.text = currentDate.ToString("yyyy年MM月dd日");
                    object_noData.SetActive(false);
                }
            });
        }
    }

    /// <summary>
    /// Both results are cleared first, so the checks below take their empty branches, blank the
    /// labels and show the placeholders.
    /// </summary>
    public void InitTime() {
        object_Calendar.SetActive(false);
        object_HourContain.SetActive(false);
        bar.value = 1;
        completedDate = string.Empty;
        completedHour = string.Empty;
        if (completedDate == string.Empty) {
            text_data.text = string.Empty;
            object_noData.SetActive(true);
        }
        else {
            text_data.text = dataStr;
            object_noData.SetActive(false);
        }
        if (completedHour == string.Empty) {
            text_hour.text = string.Empty;
            object_noHour.SetActive(true);
        }
        else {
            text_hour.text = hourStr;
            object_noHour.SetActive(false);
        }
    }

    /// <summary>
    /// Every hour toggle is switched off, then enabled or greyed. All are greyed when no date is
    /// committed. All are enabled for a later year, month or day. Earlier dates grey everything.
    /// </summary>
    void SetHour() {
        for (int i = 0; i < tra_Hours.childCount; i++) {
            tra_Hours.GetChild(i).GetComponent<Toggle>().isOn = false;
        }
        bar.value = 1;
        if (completedDate == string.Empty) {
            for (int i = 0; i < tra_Hours.childCount; i++) {
                tra_Hours.GetChild(i).GetComponent<Image>().color = Color.grey;
                tra_Hours.GetChild(i).GetComponent<Toggle>().interactable = false;
            }
        }
        else {
            for (int i = 0; i < tra_Hours.childCount; i++) {
                if (currentDate.Year > DateTime.Now.Year) {
                    tra_Hours.GetChild(i).GetComponent<Image>().color = Color.white;
                    tra_Hours.GetChild(i).GetComponent<Toggle>().interactable = true;
                }
                else if (currentDate.Year == DateTime.Now.Year) {
                    if (currentDate.Month > DateTime.Now.Month) {
                        tra_Hours.GetChild(i).GetComponent<Image>().color = Color.white;
                        tra_Hours.GetChild(i).GetComponent<Toggle>().interactable = true;
                    }
                    else if (currentDate.Month == DateTime.Now.Month) {
                        if (currentDate.Day > DateTime.Now.Day) {
                            tra_Hours.GetChild(i).GetComponent<Image>().color = Color.white;
                            tra_Hours.GetChild(i).GetComponent<Toggle>().interactable = true;
                        }
                        else if (currentDate.Day == DateTime.Now.Day) {
                            // For today, a label is enabled only if its first two characters, read
                            // as an hour, exceed the current hour; at 13:40, "14…" is enabled and
                            // "13…" is not. Labels must start with two digits, or int.Parse
                            // throws.
                            if (int.Parse(tra_Hours.GetChild(i).GetChild(1).GetComponent<Text>().text.Substring(0, 2)) > DateTime.Now.Hour) {
                                tra_Hours.GetChild(i).GetComponent<Image>().color = Color.white;
                                tra_Hours.GetChild(i).GetComponent<Toggle>().interactable = true;
                            }
                            else {
                                tra_Hours.GetChild(i).GetComponent<Image>().color = Color.grey;
                                tra_Hours.GetChild(i).GetComponent<Toggle>().interactable = false;
                            }
                        }
                    }
                    else {
                        tra_Hours.GetChild(i).GetComponent<Image>().color = Color.grey;
                        tra_Hours.GetChild(i).GetComponent<Toggle>().interactable = false;
                    }

                }
                else {
                    tra_Hours.GetChild(i).GetComponent<Image>().color = Color.grey;
                    tra_Hours.GetChild(i).GetComponent<Toggle>().interactable = false;
                }
            }
        }
    }

    /// <summary>
    /// allowSwitchOff stays true only when the page has no enabled day, as for a past month, so the
    /// group can leave every toggle off. Otherwise the first enabled cell is turned on, and its
    /// listener moves currentDate to that day.
    /// </summary>
    void GenerateData() {
        text_dataTime.text = currentDate.ToString("yyyy年MM月");
        list = tempDayData.Days(currentDate);
        SetDay(list);
        tra_Days.GetComponent<ToggleGroup>().allowSwitchOff = true;
        for (int i = 0; i < tra_Days.childCount; i++) {
            if (tra_Days.GetChild(i).GetComponent<Toggle>().interactable) {
                tra_Days.GetComponent<ToggleGroup>().allowSwitchOff = false;
                break;
            }
        }
        for (int i = 0; i < tra_Days.childCount; i++) {
            tra_Days.GetChild(i).GetComponent<Toggle>().isOn = false;
        }
        for (int i = 0; i < tra_Days.childCount; i++) {
            if (tra_Days.GetChild(i).GetComponent<Toggle>().interactable) {
                tra_Days.GetChild(i).GetComponent<Toggle>().isOn = true;
                break;
            }
        }
    }

    /// <summary>
    /// tra_Days needs at least as many children as there are dates, which is 42 from Days. Cells
    /// from neighbouring months are always greyed. In the current month a cell is enabled only from
    /// today on; on the 15th, for example, that means cells 15 to the month's end. Earlier months
    /// and years are fully greyed.
    /// </summary>
    public void SetDay(List<DateTime> dateTime) {
        for (int i = 0; i < dateTime.Count; i++) {
            tra_Days.GetChild(i).GetChild(1).GetComponent<Text>().text = dateTime[i].Day.ToString();
            if (currentDate.Year > DateTime.Now.Year) {
                if (dateTime[i].Month == currentDate.Month) {
                    tra_Days.GetChild(i).GetComponent<Image>().color = Color.white;
                    tra_Days.GetChild(i).GetComponent<Toggle>().interactable = true;
                }
                else {
                    tra_Days.GetChild(i).GetComponent<Image>().color = Color.grey;
                    tra_Days.GetChild(i).GetComponent<Toggle>().interactable = false;
                }

            }
            else if (currentDate.Year == DateTime.Now.Year) {
                if (currentDate.Month > DateTime.Now.Month) {
                    if (dateTime[i].Month == currentDate.Month) {
                        tra_Days.GetChild(i).GetComponent<Image>().color = Color.white;
                        tra_Days.GetChild(i).GetComponent<Toggle>().interactable = true;
                    }
                    else {
                        tra_Days.GetChild(i).GetComponent<Image>().color = Color.grey;
                        tra_Days.GetChild(i).GetComponent<Toggle>().interactable = false;
                    }
                }
                else if (currentDate.Month == DateTime.Now.Month) {
                    // Leading cells from the previous month, such as a 30, can pass this day test;
                    // the month check below greys them.
                    if (dateTime[i].Day >= DateTime.Now.Day) {
                        if (dateTime[i].Month == currentDate.Month) {
                            tra_Days.GetChild(i).GetComponent<Image>().color = Color.white;
                            tra_Days.GetChild(i).GetComponent<Toggle>().interactable = true;
                        }
                        else {
                            tra_Days.GetChild(i).GetComponent<Image>().color = Color.grey;
                            tra_Days.GetChild(i).GetComponent<Toggle>().interactable = false;
                        }
                    }
                    else {
                        tra_Days.GetChild(i).GetComponent<Image>().color = Color.grey;
                        tra_Days.GetChild(i).GetComponent<Toggle>().interactable = false;
                    }
                }
                else {
                    tra_Days.GetChild(i).GetComponent<Image>().color = Color.grey;
                    tra_Days.GetChild(i).GetComponent<Toggle>().interactable = false;
                }

            }
            else {
                tra_Days.GetChild(i).GetComponent<Image>().color = Color.grey;
                tra_Days.GetChild(i).GetComponent<Toggle>().interactable = false;
            }
        }
    }
}
