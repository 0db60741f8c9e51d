/*
 * Plays a bar's dialog from the LotteryEvent drama data as typewriter text, one entry at a time.
 * StartEvent picks the entry list and SetEvent resets the state for each line. Update then reveals
 * the text a step at a time. A finger tap either completes the current line or moves on, and the
 * event ends after the last entry. _isEventDone gates both Update and the tap handler, so nothing
 * runs before StartEvent, and IsEventEnd reports completion to callers.
 */
using UnityEngine;

public class PanelLotteryEvent : MonoBehaviour {
    public UILabel _dialogTxt;
    public GameObject _nextIcon;

    private EventParser.QuestData _eventData;

    private int _curEventIdx;
    private string _curDialogTxt;
    private int _curOffset;
    private float _counter;
    private float _tapCounter;

    private bool _isEventDone;

    private void Awake() {
        _eventData = null;
        _isEventDone = true;
    }

    private void OnEnable() {
        FingerGestures.OnFingerTap += LotteryEvent_OnFingerTap;
    }

    private void OnDisable() {
        FingerGestures.OnFingerTap -= LotteryEvent_OnFingerTap;
    }

    private void Update() {
        if(_isEventDone) {
            return;
        }

        if(_tapCounter > 0.0f) {
            _tapCounter -= Time.deltaTime;
        }

        if(_curOffset >= _curDialogTxt.Length) {
            if(!_nextIcon.activeSelf) {
                _nextIcon.SetActive(true);
            }
            return;
        }

        if(_counter <= 0.0f) {
            string curStr = _curDialogTxt.Substring(0, _curOffset);
            if(_curOffset == 0) {
                curStr = string.Empty;
            }
            string restStr = _curDialogTxt.Substring(_curOffset);

            char[] splitCharArray = new[] { '\r', '\n' };
            // Only the text up to the next line break is used, and RemoveEmptyEntries drops empty
            // pieces, so a run of CR and LF characters does not yield an empty first segment.
            string[] subStrArray = restStr.Split(splitCharArray, System.StringSplitOptions.RemoveEmptyEntries);

            string addStr = string.Empty;
            // IDコマンド判定
            if(subStrArray[0].Length > 0 && subStrArray[0][0] == '[') {
                // A segment that starts with '[' is a markup tag and is copied whole in one step.
                // A '[-' tag takes three characters, plus a newline when the segment is only that
                // tag; any other tag takes eight characters. Setting _counter to 0 lets the next
                // step run on the following frame.
                if(subStrArray[0][1] == '-') {  //改行ここまで
                    addStr = subStrArray[0].Substring(0, 3);
                    if(subStrArray[0].Length == 3) {
                        addStr += System.Environment.NewLine;
                    }
                }
                else {
                    addStr = subStrArray[0].Substring(0, 8);
                }
                _counter = 0.0f;
            }
            else {
                int addNum = EventPlayer._msgAddNum;
                string addCR = string.Empty;
                // Plain text advances EventPlayer._msgAddNum characters per step. When the rest of
                // the segment fits, it is taken whole and a newline ends the line. For example,
                // with 2 per step, abc shows ab, then c plus a newline.
                if(subStrArray[0].Length <= addNum) {
                    addNum = subStrArray[0].Length;
                    addCR = System.Environment.NewLine;
                }
                addStr = subStrArray[0].Substring(0, addNum) + addCR;

                _counter = EventPlayer._msgWaitTimeFast;
            }

            curStr += addStr;
            _curOffset += addStr.Length;

            // The arguments are passed by ref, so this call can rewrite the source text, the
            // offset and the shown string before display.
            EventPlayer.rubiTextUpdate(ref _curDialogTxt, ref _curOffset, ref curStr);

            _dialogTxt.text = curStr;
        }
        else {
            _counter -= Time.deltaTime;
        }
    }

    private void OnDestroy() {
        _eventData = null;
    }

    public void StartEvent(int barID) {
        _isEventDone = false;
        TextAsset textasset = Resources.Load("Data/Drama/LotteryEvent") as TextAsset;
        EventParser ep = new EventParser(textasset.text);
        _eventData = ep.GetQuestData(barID.ToString());
        // A bar that has no entry of its own falls back to entry 0.
        if(_eventData._tag == "empty") {
            _eventData = ep.GetQuestData("0");
        }

        _curEventIdx = 0;
        SetEvent();
    }

    public bool IsEventEnd() {
        return _isEventDone;
    }

    private void SetEvent() {
        _dialogTxt.text = string.Empty;
        string dialog = _eventData._eventList[_curEventIdx]._dialog;
        dialog = dialog.Replace("※※※※※※", DataManager.user.player.heroName);
        _curDialogTxt = dialog;
        _curOffset = 0;
        _counter = 0f;
        _tapCounter = EventPlayer._tapWaitTime;

        _nextIcon.SetActive(false);
    }

    private void LotteryEvent_OnFingerTap(int fingerIndex, Vector2 fingerPos) {
        if(_isEventDone) {
            return;
        }

        if(_curOffset < _curDialogTxt.Length) {
            //文字送り途中だった場合、全文表示
            _dialogTxt.text = _curDialogTxt;
            _curOffset = _curDialogTxt.Length;
            _tapCounter = -1;

            _nextIcon.SetActive(true);
        }
        else  {
            // A tap within EventPlayer._tapWaitTime of a new line only clears the wait and does
            // nothing else. Setting -1, here and after a skip, lets the next tap advance.
            if(_tapCounter > 0.0f) {
                _tapCounter = -1;
                return;
            }

            SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

            _curEventIdx++;
            //文末かどうか
            if(_curEventIdx >= _eventData._eventList.Count) {
                _isEventDone = true;
                _nextIcon.SetActive(false);
            }
            else {
                // 次の文字送りにうつる
                SetEvent();
            }
        }
    }
}
