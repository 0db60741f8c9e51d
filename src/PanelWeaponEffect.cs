/*
 * Plays the result animation of a weapon upgrade: a level-up or evolution result through
 * Initialize, or a blade-smelting result through InitializeTypeSmelt. Both record the before and
 * after values from a CharaResultInfo, fill the labels and gauges, create and frame the weapon
 * model, and start a clip on this object's legacy Animation. ApplyNewWeaponData, or its smelt
 * variant, then sets the gauge flags and swaps in the new weapon's data. Update spins the model,
 * steps the gauges one unit at a time and notes when the clip ends. StopResult jumps everything to
 * its final state, and callers poll IsEffectDone to know when the effect is over.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
/// <summary>
/// WeaponCompose のエフェクト
/// </summary>
public class PanelWeaponEffect : MonoBehaviour
{
    //テクスチャのサイズ
    private readonly int _gageSize = 12;

    //左のエンブレム
    private readonly string _logoEvo = "Reward_gui_WeaponEvo_01";
    private readonly string _logoRein = "Reward_gui_WeaponUp_01";
    private readonly string _logoSmelt = "Reward_gui_WeaponSk_01";

    //武器レア度アイコンのリスト
    private readonly string[] _weaponRankIconName = { "main_gui_GradeIcon_C_01",     //Rank:CD
                                                      "main_gui_GradeIcon_C_01",     //Rank:C
                                                      "main_gui_GradeIcon_B_01",     //Rank:B
                                                      "main_gui_GradeIcon_A_01",     //Rank:A
                                                      "main_gui_GradeIcon_S_01" };   //Rank:S

    public UIViewport _modelView;       //武器用モデルビュー
    public GameObject _nullChara3d;     //キャラアタッチ用ノード
    public Transform  _transModel;      //キャラモデルトランスフォーム
    public Transform _nullWeapon;       //武器アタッチ用ノード
    public GameObject _nullEvoEffect;   //武器進化エフェクトアタッチ用
    public GameObject _nullWeaponInfo;  //刃精錬未使用Objノード

    public UILabel _weaponSmeltText;    //刃精錬用セリフテキスト
    public UISprite _effectLogo;        //左のエンブレムのスプライト
    public UILabel _weaponName;            //武器名
    public UISprite _weaponRank;        //レアリティアイコン
    public Transform[] _gageMax;        //パラメーターゲージ（最大値）
    public Transform[] _gageCurrent;    //パラメーターゲージ（基本値）
    public Transform[] _gageUp;         //パラメーターゲージ（アニメ）

    public UILabel[] _paraName;         //パラメーター名
    public UILabel[] _gageVal;          //パラメーターの数値
    public UILabel _spEffect;           //特殊効果

    public GameObject _effectWeaponName;     //Infoメッセージを出している時に一時的に表示を消す武器名
    public GameObject[] _nullParaTag;    //パラメーター名と紐付いたタグ（parameactiveをコントロールしてるのぉ）

    Camera _cam2d;                      //カメラ
    CharaResultInfo _composeResult;     //武器強化結果
    GameObject _weaponModelBefore;      //武器アタッチ用ノードにアタッチする武器モデル
    GameObject _weaponModelAfter;       //武器進化で新しくアタッチする武器モデル
    GameObject _objEffect;              //武器の進化表現で使うエフェクト
    GameObject _infoMsg;                //Infoメッセージを出すオブジェクト

    /// <summary>
    /// Holds the highlight effects created under _nullParaTag. StopResult hides them but does not
    /// destroy them.
    /// </summary>
    List<GameObject> _paraEffect;   //パラメーター増加エフェクト

    int _weaponBefore;              //武器ID
    int _weaponAfter;              //武器の進化で変更する際の差し替え用武器

    /// <summary>
    /// Index 0 is attack, 1 is critical and 2 is guard in all six value arrays below.
    /// </summary>
    int[] _preParaVal;           //現在の武器のパラメータ
    int[] _curParaVal;           //アニメーション中のパラメータ
    int[] _upParaVal;            //増加後のパラメータ

    int[] _preMaxVal;            //現在の武器のパラメータ最大値
    int[] _curMaxVal;            //アニメーション中のパラメータ最大値
    int[] _upMaxVal;             //増加後のパラメータ最大値

    string _animName;                  //再生する武器の演出アニメーション名

    bool _animatePara;                   //ゲージアニメーション中
    bool _animateMax;                    //最大値増加アニメーション中
    bool _isEffectDone;             //表示演出が終了したか

    /// <summary>
    /// Update counts this down by Time.deltaTime and steps the gauges only once it reaches zero.
    /// Each step resets it to 0.1, so gauges grow about ten units per second.
    /// </summary>
    float _counter;                 //アニメーション中のウエイト用カウント

    bool _isSmeltEffect; //刃精錬演出かどうか


    bool _playSE; //SE鳴らすかどうか

    /// <summary>
    /// Degrees per frame passed to Transform.Rotate with no Time.deltaTime factor, so the spin
    /// speed depends on the frame rate.
    /// </summary>
    float _rotAngle; //キャラモデルの回転角度


    /// <summary>
    /// 初期化
    /// </summary>
    void Awake()
    {
        _composeResult = null;
        _weaponModelBefore = null;
        _weaponModelAfter = null;
        _infoMsg = null;
        // Capacity 4 matches the three parameter tags plus the skill tag at _nullParaTag[3].
        _paraEffect = new List<GameObject>(4);

        _preParaVal = new int[3];
        _curParaVal = new int[3];
        _upParaVal = new int[3];

        _preMaxVal = new int[3];
        _curMaxVal = new int[3];
        _upMaxVal = new int[3];

        _animatePara = false;
        _animateMax = false;
        _isEffectDone = false;

        _isSmeltEffect = false;

        _playSE = false;

        _rotAngle = 0.4f;
    }

    /// <summary>
    /// 更新
    /// </summary>
    void Update()
    {
        // 3Dオブジェクト回転
        if (_nullChara3d.activeSelf)
        {
            // Rotates in local space around the model's forward axis, and only while the model
            // root is active.
            _transModel.Rotate(Vector3.forward, _rotAngle);
        }

        // アニメーション中
        if (_animatePara || _animateMax)
        {
            // Runs one step per 0.1 seconds. The para and max gauges share this counter, so when
            // both are animating they advance together.
            if (_counter <= 0f)
            {
                //ゲージ増量
                if (_animatePara)
                {
                    _animatePara = false;
                    // When a value falls, _gageCurrent snaps straight to it. When a value rises,
                    // _gageUp grows by one unit per step: with cur 3 and up 5, the x scale goes to
                    // 48, then to 60. The flag stays true after the last increment, and it clears
                    // on the next step, when every difference is zero.
                    int diff = 0;
                    for (int i = 0; i < 3; i++)
                    {
                        diff = _upParaVal[i] - _curParaVal[i];
                        if (diff < 0)
                        {
                            _curParaVal[i] = _upParaVal[i];
                            Vector3 scale = _gageCurrent[i].localScale;
                            scale.x = _upParaVal[i] * _gageSize;
                            _gageCurrent[i].localScale = scale;
                        }
                        else if (0 < diff)
                        {
                            _curParaVal[i]++;
                            // パラメータアニメーション
                            Vector3 scale = _gageUp[i].localScale;
                            scale.x = _curParaVal[i] * _gageSize;
                            _gageUp[i].localScale = scale;

                            //次の数値があるならアニメーション継続、カウンターリセット
                            _animatePara = true;
                            _counter = 0.1f;
                        }
                    }
                }
                //最大値増加アニメーション
                if (_animateMax)
                {
                    // Unlike the para gauges, both cases here resize the same _gageMax bar; it
                    // snaps down or climbs one unit per step.
                    _animateMax = false;
                    int diff = 0;
                    for (int i = 0; i < 3; i++)
                    {
                        diff = _upMaxVal[i] - _curMaxVal[i];
                        if (diff < 0)
                        {
                            _curMaxVal[i] = _upMaxVal[i];
                            Vector3 scale = _gageMax[i].localScale;
                            scale.x = _upMaxVal[i] * _gageSize;
                            _gageMax[i].localScale = scale;
                        }
                        else if (0 < diff)
                        {
                            _curMaxVal[i]++;
                            // パラメータアニメーション
                            Vector3 scale = _gageMax[i].localScale;
                            scale.x = _curMaxVal[i] * _gageSize;
                            _gageMax[i].localScale = scale;

                            //次の数値があるならアニメーション継続、カウンターリセット
                            _animateMax = true;
                            _counter = 0.1f;
                        }
                    }
                }
                // Plays the tick sound on every step that advanced a gauge, including the last
                // one, but not on the step that finds nothing left to move.
                if (_animatePara || _animateMax)
                {
                    SoundManager.GetSePlayer().PlaySE("SE_EXP_UP");
                }
            }

            // Also runs after a step, so the counter can go below zero; the next frame then steps
            // at once.
            _counter -= Time.deltaTime;
        }

        if (!_isEffectDone)
        {
            // The flag is set once this object's clip stops. Play in Initialize and
            // InitializeTypeSmelt makes it report playing again.
            if (gameObject.animation.isPlaying == false)
            {
                _isEffectDone = true;
            }
        }
    }

    /// <summary>
    /// １レベル変更時のエフェクト
    /// </summary>
    public void Initialize(Camera cam2d, CharaResultInfo result, bool playSE)
    {
        // The UIViewport renders the weapon model using the 2D camera it is given.
        _modelView.sourceCamera = cam2d;
        _composeResult = result;

        _playSE = playSE;

        //アニメーション演出頭の情報記録
        CharaLvInfo prev = result.prev;
        CharaLvInfo now = result.now;

        _weaponBefore = prev.weaponid;  //変更前の武器を記録
        _weaponAfter = now.weaponid;     //変更後の武器を記録

        //記録したIDから変更前後の武器データを参照
        weaponParameter weaponPrev = DataManager.weapon.get(prev.weaponid);
        weaponParameter weaponNext = DataManager.weapon.get(now.weaponid);

        GameObject obj = null;

        // Default clip. The evolution branch below switches it to the 01 clip, and StopResult
        // samples whichever name is stored here.
        _animName = "Result_LogoResultWeapon00";

        /****
         * 以下、武器の変更時に表示決定用の処理
         ****/

        //記録した武器変更前後のIDが異なれば
        GameObject effect = null;
        // Evolution: a different weapon id. This branch alone creates _objEffect, which
        // SetWeaponAfter needs later.
        if (prev.weaponid != now.weaponid)
        {
            _effectLogo.spriteName = _logoEvo;

            //スキルに変更があったら特殊効果用に情報を表示している上下のタグにエフェクトを配置
            if (weaponPrev.skill != weaponNext.skill)
            {
                // The highlight prefab is loaded once, on first need, and reused by the parameter
                // loop below.
                if (effect == null)
                {
                    effect = Resources.Load("2D/Prefab/Compose/eff_square_add") as GameObject;
                }

                // Tag index 3 marks the skill row, so _nullParaTag needs a fourth entry whenever
                // the skill changes.
                obj = NGUITools.AddChild(_nullParaTag[3], effect);
                _paraEffect.Add(obj);
            }

            // The info message is a sibling of this panel, placed at y -90 and z -1, and it stays
            // hidden until ApplyNewWeaponData turns it on.
            _infoMsg = NGUITools.AddChild(base.transform.parent.gameObject, Resources.Load("2D/Prefab/Map/Panel_GetItem_Info") as GameObject);
            Vector3 pos = _infoMsg.transform.localPosition;
            pos.y = -90.0f;
            pos.z = -1.0f;
            _infoMsg.transform.localPosition = pos;
            _infoMsg.SetActive(false);

            //進化武器アタッチ用オブジェクト
            _objEffect = NGUITools.AddChild(_nullEvoEffect, Resources.Load("2D/Prefab/Common/Panel_WeaponUpEffect") as GameObject);
            _objEffect.SetActive(false);

            //別の武器なら記録した別の演出を再生
            _animName = "Result_LogoResultWeapon01";
        }
        else
        {
            // Reinforcement of the same weapon. _infoMsg stays null, so IsEffectDone and
            // StopResult skip every message check.
            _effectLogo.spriteName = _logoRein;
            _effectWeaponName.SetActive(false);
            _infoMsg = null;
        }

        //アニメーション演出頭の情報記録
        int i;
        // The option values come from the level info, while the maxima below come from the weapon
        // table.
        _preParaVal[0] = prev.attackOpt;        //特殊効果付与以前のパラメータを記録
        _preParaVal[1] = prev.criticalOpt;
        _preParaVal[2] = prev.guardOpt;

        _upParaVal[0] = now.attackOpt;          //特殊効果付与以後のパラメータを記録
        _upParaVal[1] = now.criticalOpt;
        _upParaVal[2] = now.guardOpt;

        _preMaxVal[0] = weaponPrev.attackMax;   //武器変更前後の最大値を記録
        _preMaxVal[1] = weaponPrev.criticalMax;
        _preMaxVal[2] = weaponPrev.guardMax;

        _upMaxVal[0] = weaponNext.attackMax;
        _upMaxVal[1] = weaponNext.criticalMax;
        _upMaxVal[2] = weaponNext.guardMax;

        //武器変更前のパラメータ、最大値をセット
        for (i = 0; i < 3; i++)           //現在のプレイヤーステータスをアニメーション開始時点に同期
        {
            // The animation starts from the old values, and Update moves cur toward up.
            _curParaVal[i] = _preParaVal[i];
            _curMaxVal[i] = _preMaxVal[i];

            //パラメータが増加したら特殊効果用に情報を表示している上下のタグにエフェクトを配置
            if (_upParaVal[i] - _preParaVal[i] > 0)
            {
                if (effect == null)
                {
                    effect = Resources.Load("2D/Prefab/Compose/eff_square_add") as GameObject;
                }

                obj = NGUITools.AddChild(_nullParaTag[i], effect);
                _paraEffect.Add(obj);
            }
        }

        //武器変更前のデータ表示セット
        SetWeaponData(prev, weaponPrev);

        // SetWeaponBefore sets this back to active at its end, so the model root ends up visible
        // and Update rotates it.
        _nullChara3d.SetActive(false);

        SetWeaponBefore(_weaponBefore);

        //記録した演出を再生
        gameObject.animation.Play(_animName);
    }

    /// <summary>
    /// 刃精錬用の初期化
    /// </summary>
    /// <param name="cam2d"></param>
    /// <param name="result"></param>
    /// <param name="playSE"></param>
    public void InitializeTypeSmelt(Camera cam2d, CharaResultInfo result, bool playSE)
    {
        // Stops any clip still running from an earlier call before this panel is set up again.
        gameObject.animation.Stop();

        _modelView.sourceCamera = cam2d;
        _composeResult = result;

        _playSE = playSE;

        //アニメーション演出頭の情報記録
        CharaLvInfo prev = result.prev;
        CharaLvInfo now = result.now;

        _weaponBefore = prev.weaponid;  //変更前の武器を記録
        _weaponAfter = now.weaponid;     //変更後の武器を記録

        //記録したIDから変更前後の武器データを参照
        weaponParameter weaponPrev = DataManager.weapon.get(prev.weaponid);
        weaponParameter weaponNext = DataManager.weapon.get(now.weaponid);

        // Smelting always uses the 00 clip, and StopResultToSmelt samples it.
        _animName = "Result_LogoResultWeapon00";

        _effectLogo.spriteName = _logoSmelt;

        _effectWeaponName.SetActive(false);

        // Reuses the message that an evolution Initialize may already have made on this instance,
        // or creates one. It is placed at y -85 here instead of -90.
        if (null == _infoMsg)
        {
            _infoMsg = NGUITools.AddChild(gameObject.transform.parent.gameObject,
                                                    Resources.Load("2D/Prefab/Map/Panel_GetItem_Info") as GameObject);
        }

        // Stopping its animation keeps IsEffectDone from waiting on a message left over from an
        // earlier result.
        _infoMsg.animation.Stop();
        Vector3 pos = _infoMsg.transform.localPosition;
        pos.y = - 85.0f;
        pos.z = - 1.0f;
        _infoMsg.transform.localPosition = pos;
        _infoMsg.SetActive(false);

        //刃精錬後のデータ表示セット
        SetWeaponDataTypeSmelt(now, weaponNext);

        _nullChara3d.SetActive(false);

        SetWeaponBefore(_weaponAfter);

        //記録した演出を再生
        gameObject.animation.Play(_animName);

        // Initialize does not reset this flag; this path does, so the new clip has to end again
        // before the effect counts as done.
        _isEffectDone = false;

        // Only Awake sets this false, so once it is set, every later ApplyNewWeaponData call on
        // this instance takes the smelt path.
        _isSmeltEffect = true;
    }

    /// <summary>
    /// エフェクト表示が完了しているかどうかを確認
    /// </summary>
    /// <returns></returns>
    public bool IsEffectDone()
    {
        // Done only when the panel clip has ended, neither gauge flag is set, and any info message
        // has finished its own animation.
        bool done = _isEffectDone && _animatePara == false && _animateMax == false;

        //Infoメッセージのアニメーションが終了したかどうか
        if(_infoMsg != null && _infoMsg.animation.isPlaying == true)
        {
            done = false;
        }

        return done;
    }

    /// <summary>
    /// 表示を終了する
    /// </summary>
    /// <param name="isSmelt">刃精錬かどうか</param>
    public void StopResult(bool isSmelt = false)
    {
        // The argument defaults to false, so the level-up path is used unless smelt is asked for.
        if (isSmelt)
        {
            StopResultToSmelt();
        }
        else
        {
            StopResultToLvUp();
        }
    }

    /// <summary>
    /// 表示を終了するイベント　レベルアップ用
    /// </summary>
    void StopResultToLvUp()
    {
        _effectWeaponName.SetActive(false);

        foreach (GameObject effect in _paraEffect)
        {
            effect.SetActive(false);
        }

        //演出を中止
        gameObject.animation.Stop();

        AnimationClip state = gameObject.animation.GetClip(_animName);
        // Sampling the clip at its full length poses the panel in its last frame, so skipping
        // shows the same end state a full run would.
        gameObject.SampleAnimation(state, state.length);

        //演出中のデータを新しい武器について計算されたプレイヤーステータスと同期させる
        ApplyNewWeaponData();

        //演出中のメッセージ関連を同期
        if (_infoMsg != null)
        {
            _infoMsg.animation.Stop();

            AnimationClip animState = _infoMsg.animation.clip;
            // The message's default clip is sampled at its end so its text and position match a
            // finished run.
            _infoMsg.SampleAnimation(animState, animState.length);
        }

        int diff = 0;

        //パラメータゲージのサイズの同期
        for (int i = 0; i < 3; i++)
        {
            // Uses the same rule as Update, but jumps straight to the final value: falls resize
            // _gageCurrent and rises resize _gageUp.
            diff = _upParaVal[i] - _curParaVal[i];
            if (diff < 0)
            {
                Vector3 scale = _gageCurrent[i].localScale;
                scale.x = _upParaVal[i] * _gageSize;
                _gageCurrent[i].localScale = scale;
            }
            else if (0 < diff)
            {
                // パラメータアニメーション
                Vector3 scale = _gageUp[i].localScale;
                scale.x = _upParaVal[i] * _gageSize;
                _gageUp[i].localScale = scale;
            }
            _curParaVal[i] = _upParaVal[i];
        }

        //パラメータゲージ最大値MaXの同期
        for (int i = 0; i < 3; i++)
        {
            // The max gauges are set to the new maxima without the up-or-down test the para gauges
            // use.
            Vector3 scale = _gageMax[i].localScale;
            scale.x = _upMaxVal[i] * _gageSize;
            _gageMax[i].localScale = scale;
        }

        _animatePara = false;
        _animateMax = false;
        // The flags are cleared after ApplyNewWeaponData set them, and the message animation was
        // stopped, so IsEffectDone now returns true.
        _isEffectDone = true;
    }

    /// <summary>
    /// 表示を終了するイベント　刃精錬用
    /// </summary>
    void StopResultToSmelt()
    {
        // No gauge sync here, because the smelt layout hides the parameter block.
        _effectWeaponName.SetActive(false);

        foreach (GameObject effect in _paraEffect)
        {
            effect.SetActive(false);
        }

        //演出を中止
        gameObject.animation.Stop();

        AnimationClip state = gameObject.animation.GetClip(_animName);
        gameObject.SampleAnimation(state, state.length);

        //演出中のデータを新しい武器について計算されたプレイヤーステータスと同期させる
        ApplyNewWeaponDataToSmelt();

        //演出中のメッセージ関連を同期
        if (null != _infoMsg)
        {
            _infoMsg.animation.Stop();

            AnimationClip animState = _infoMsg.animation.clip;
            _infoMsg.SampleAnimation(animState, animState.length);
        }

        _animatePara = false;
        _animateMax = false;
        _isEffectDone = true;
    }

    public void HideModel(bool hide)
    {
        // Toggles the whole model root, which also starts or stops the spin in Update.
        _nullChara3d.SetActive(!hide);
    }

    /// <summary>
    /// Shows one weapon's name, rank, parameter names, maxima (as gauges and as numbers) and
    /// current option values, and clears the up gauges.
    /// </summary>
    void SetWeaponData(CharaLvInfo info, weaponParameter weapon)
    {
        //武器 名称
        _weaponName.text = weapon.name;
        //武器 Rank
        int rank = weapon.rank;
        _weaponRank.spriteName = _weaponRankIconName[rank];
        //パラメータ名
        _paraName[0].text = WeaponInfo._paraNameList[weapon.type_atk];
        // type_atk, type_cri and type_grd are indexes into WeaponInfo._paraNameList, so each row
        // can show a different parameter name.
        _paraName[1].text = WeaponInfo._paraNameList[weapon.type_cri];
        _paraName[2].text = WeaponInfo._paraNameList[weapon.type_grd];

        //パラメーターのテキスト幅を調整
        int i;
        for(i=0;i<3;i++)
        {
            // 126 is the widest a parameter name may print; AdjustTxtWidth squeezes longer names
            // horizontally.
            AdjustTxtWidth( _paraName[i], _paraName[i].text, 126.0f);
        }

        //ゲージ
        Vector3 scale = _gageMax[0].localScale;
        scale.x = weapon.attackMax * _gageSize;
        _gageMax[0].localScale = scale;
        // The number labels show the maximum, not the current value.
        _gageVal[0].text = weapon.attackMax.ToString();

        scale = _gageMax[1].localScale;
        scale.x = weapon.criticalMax * _gageSize;
        _gageMax[1].localScale = scale;
        _gageVal[1].text = weapon.criticalMax.ToString();

        scale = _gageMax[2].localScale;
        scale.x = weapon.guardMax * _gageSize;
        _gageMax[2].localScale = scale;
        _gageVal[2].text = weapon.guardMax.ToString();

        //現在の数値
        scale = _gageCurrent[0].localScale;
        scale.x = info.attackOpt * _gageSize;
        _gageCurrent[0].localScale = scale;

        scale = _gageCurrent[1].localScale;
        scale.x = info.criticalOpt * _gageSize;
        _gageCurrent[1].localScale = scale;

        scale = _gageCurrent[2].localScale;
        scale.x = info.guardOpt * _gageSize;
        _gageCurrent[2].localScale = scale;

        //演出用の数値
        for (i = 0; i < 3; i++)
        {
            // The up gauges start at zero width, so the first rise step in Update jumps straight
            // to (old value + 1) × 12.
            scale = _gageUp[i].localScale;
            scale.x = 0;
            _gageUp[i].localScale = scale;
        }

        // 刃精錬で追加された特殊効果がある場合はそちらを表示
        skillParameter skillParam = null;
        // A skill added by smelting (id above zero) is shown instead of the weapon's own skill.
        if (info.smeltSkillId > 0)
        { 
             skillParam = DataManager.skill.get(info.smeltSkillId);
        }
        else
        {
             skillParam = DataManager.skill.get(weapon.skill);
        }        

        if (skillParam != null)
        {
            //特殊効果
            string skillName = skillParam.name.Replace("\\n", string.Empty);
            _spEffect.text = skillName;
            AdjustTxtWidth(_spEffect, skillName, 197.0f);
        }
        else
        {
            _spEffect.text = string.Empty;
        }
    }

    /// <summary>
    /// Smelt layout: this hides the parameter block and shows one sentence naming the weapon and
    /// the skill it gained.
    /// </summary>
    void SetWeaponDataTypeSmelt(CharaLvInfo info, weaponParameter weapon)
    {
        //武器 名称
        _weaponName.text = weapon.name;
        //武器 Rank
        int rank = weapon.rank;
        _weaponRank.spriteName = _weaponRankIconName[rank];

        //精錬に関する表示物を出し、パラメータの表示物は消す
        _nullWeaponInfo.SetActive(false);
        _weaponSmeltText.gameObject.SetActive(true);

        //追加された特殊効果
        skillParameter skillParam = DataManager.skill.get(info.smeltSkillId);
        // If the skill lookup fails, the smelt text keeps whatever it held before.
        if (skillParam != null)
        {
            //"%@になった"
            string skillName = skillParam.name.Replace("\n", string.Empty);
            _weaponSmeltText.text = StrFormat.Replace(Localization.instance.Get("ID_MSG_SMELT_ABILITY_TO_GRANT"), new string[] { weapon.name ,skillName});
        }
    }

    /// <summary>
    /// ステータスに武器データを反映させる
    /// </summary>
    void ApplyNewWeaponData()
    {
        // After InitializeTypeSmelt, this always runs the smelt variant instead.
        if (_isSmeltEffect)
        {
            ApplyNewWeaponDataToSmelt();
            return;
        }

        _animateMax = false;
        // Para stepping always starts here; max stepping starts only on evolution, at the end of
        // the branch below.
        _animatePara = true;

        //武器IDに差異があるなら
        if (_composeResult.prev.weaponid != _composeResult.now.weaponid)
        {
            //最新の武器データを参照
            CharaLvInfo info = _composeResult.now;
            weaponParameter weapon = DataManager.weapon.get(info.weaponid);

            //演出に合わせて名称、レアリティを反映
            _weaponName.text = weapon.name;
            int rank = weapon.rank;
            _weaponRank.spriteName = _weaponRankIconName[rank];

            _paraName[0].text = WeaponInfo._paraNameList[weapon.type_atk];
            _paraName[1].text = WeaponInfo._paraNameList[weapon.type_cri];
            _paraName[2].text = WeaponInfo._paraNameList[weapon.type_grd];

            //数値が変更されたらパラメータテキストの幅を調整
            int i;
            for (i = 0; i < 3; i++)
            {
                AdjustTxtWidth(_paraName[i], _paraName[i].text, 126.0f);
            }

            //変更後の武器の最大値を表示
            _gageVal[0].text = weapon.attackMax.ToString();
            _gageVal[1].text = weapon.criticalMax.ToString();
            _gageVal[2].text = weapon.guardMax.ToString();

            //変更後の武器のスキル説明をセット
            skillParameter skillParam = DataManager.skill.get(weapon.skill);
            if (skillParam != null)
            {
                //特殊効果
                string skillName = skillParam.name.Replace("\\n", string.Empty);
                _spEffect.text = skillName;
                // The skill name gets 253 units here, but only 197 in SetWeaponData.
                AdjustTxtWidth(_spEffect, skillName, 253.0f);
            }
            else
            {
                _spEffect.text = string.Empty;
            }

            //Infoメッセージを有効化
            _infoMsg.SetActive(true);
            UILabel[] _infoLabel = _infoMsg.GetComponentsInChildren<UILabel>(true);

            // The text goes to the first UILabel found, counting inactive children too.
            if (_infoLabel[0] != null)
            {
                _infoLabel[0].text = StrFormat.Replace(Localization.instance.Get("ID_MSG_EVOLVED_WEAPON"), new string[] { weapon.name, weapon.name.GetJosa("으로", "로") });
            }

            // The old model is hidden, not destroyed. The new model is created under the same
            // _nullWeapon node.
            _weaponModelBefore.SetActive(false);

            SetWeaponAfter(_weaponAfter);

            // Update now moves the max gauges from the old maxima to the new weapon's maxima.
            _animateMax = true;
        }
    }

    /// <summary>
    /// ステータスに刃精錬データを反映させる
    /// </summary>
    void ApplyNewWeaponDataToSmelt()
    {
        _animateMax = false;
        _animatePara = true;

        // 刃精錬の結果
        skillParameter skillParam = DataManager.skill.get(_composeResult.now.smeltSkillId);
        // The success message appears only when the new smelt skill exists and its id differs from
        // the previous one.
        if (null != skillParam && _composeResult.prev.smeltSkillId != _composeResult.now.smeltSkillId)
        {
            _infoMsg.SetActive(true);
            UILabel[] _infoLabel = _infoMsg.GetComponentsInChildren<UILabel>(true);

            if (_infoLabel[0] != null)
            {
                //”刃精錬に成功した”
                _infoLabel[0].text = Localization.instance.Get("ID_MSG_SUCCESS_WEAPON_SMELT");
            }

            // Setting _animateMax makes IsEffectDone report false until Update's next step clears
            // the flags.
            _animateMax = true;
        }
    }

    void SetWeaponBefore(int weaponId)
    {
        // Builds the weapon model, parents it under _nullWeapon, puts it on the Player layer,
        // disables its own animation, and then frames it using the bounds of its mesh.
        _weaponModelBefore = CharacterFactory.CreateWeapon(weaponId);
        Transform _modelTf = _weaponModelBefore.transform;

        _modelTf.parent = _nullWeapon;

		int player = LayerMask.NameToLayer("Player");
		SetLayerRecursively( _weaponModelBefore, player );

        _weaponModelBefore.animation.enabled = false;

        Mesh _mesh = null;
        // Uses the root's MeshFilter if it has one, and otherwise the first one found in its
        // children, inactive ones included.
        MeshFilter mf = _weaponModelBefore.GetComponent<MeshFilter>();
        if (mf == null)
        {
            MeshFilter[] mfs = _weaponModelBefore.GetComponentsInChildren<MeshFilter>(true);
            if (mfs != null && mfs.Length > 0)
            {
                _mesh = mfs[0].mesh;
            }
        }
        else
        {
            _mesh = mf.mesh;
        }

        if (_mesh != null)
        {
            Bounds _bounds = _mesh.bounds;

            Vector3 _scale = Vector3.one;
            // Scales the mesh so its z depth becomes one unit: a depth of 2 gives 0.5, and a depth
            // of 0.5 gives 2, which is then clamped to 1.3.
            _scale *= 1.0f / _bounds.size.z;

            Vector3 _pos = Vector3.zero;
            // Uses the scale before clamping. With center.z 1 and a depth of 2 (scale 0.5), pos.z
            // is 1 + 0.4 - 0.5 = 0.9.
            _pos.z = _bounds.center.z + (0.4f - (_bounds.center.z * _scale.z));

            _nullWeapon.localPosition = _pos;

            if (_scale.x > 1.3f)
            {
                _scale.x = 1.3f;
                _scale.y = 1.3f;
                _scale.z = 1.3f;
            }
            _modelTf.localScale = _scale;

            _pos = Vector3.zero;
            // With the node offset above, this puts the mesh center at z 0.4 when the scale is not
            // clamped: 0.9 - 1 + 0.5 × 1 = 0.4.
            _pos.z = -_bounds.center.z;
            _modelTf.localPosition = _pos;
        }
        else
        {
            DebugUtils.LogError("Weapon MeshFilter == null! weaponId = " + weaponId);
            // With no mesh, the model is hidden instead of framed.
            _weaponModelBefore.SetActive(false);
        }

        // Turns the model root on, which lets Update spin it.
        _nullChara3d.SetActive(true);
    }

    void SetWeaponAfter(int weaponId)
    {
        // Uses the same framing steps as SetWeaponBefore, but for the evolved model. It leaves
        // _nullChara3d as it is and then shows the evolution effect.
        _weaponModelAfter = CharacterFactory.CreateWeapon(weaponId);
        Transform _modelTf = _weaponModelAfter.transform;

        _modelTf.parent = _nullWeapon;

        int player = LayerMask.NameToLayer("Player");
        SetLayerRecursively(_weaponModelAfter, player);

        _weaponModelAfter.animation.enabled = false;

        Mesh _mesh = null;
        MeshFilter mf = _weaponModelAfter.GetComponent<MeshFilter>();
        if (mf == null)
        {
            MeshFilter[] mfs = _weaponModelAfter.GetComponentsInChildren<MeshFilter>(true);
            if (mfs != null && mfs.Length > 0)
            {
                _mesh = mfs[0].mesh;
            }
        }
        else
        {
            _mesh = mf.mesh;
        }

        if (_mesh != null)
        {
            Bounds _bounds = _mesh.bounds;

            Vector3 _scale = Vector3.one;
            _scale *= 1.0f / _bounds.size.z;

            Vector3 _pos = Vector3.zero;
            _pos.z = _bounds.center.z + (0.4f - (_bounds.center.z * _scale.z));

            _nullWeapon.localPosition = _pos;

            if (_scale.x > 1.3f)
            {
                _scale.x = 1.3f;
                _scale.y = 1.3f;
                _scale.z = 1.3f;
            }
            _modelTf.localScale = _scale;

            _pos = Vector3.zero;
            _pos.z = -_bounds.center.z;
            _modelTf.localPosition = _pos;
        }
        else
        {
            DebugUtils.LogError("Weapon MeshFilter == null! weaponId = " + weaponId);
            _weaponModelAfter.SetActive(false);
        }

        // _objEffect exists only after an evolution Initialize.
        _objEffect.SetActive(true);
    }

    /// <summary>
    /// レイヤーを再帰的に設定
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="layer"></param>
    void SetLayerRecursively( GameObject obj, int layer )
    {
        // Sets the layer on obj and on every descendant at any depth, so the whole model renders
        // through the same layer.
        obj.layer = layer;

        Transform  tf = obj.transform;
        Transform  child_tf = null;
        for ( int i = 0, f = tf.childCount; i < f; ++i)
        {
            child_tf = tf.GetChild(i);
            child_tf.gameObject.layer = layer;
            if ( 0 < child_tf.childCount )
            {
                SetLayerRecursively( child_tf.gameObject, layer );
            }
        }
    }

    void AdjustTxtWidth(UILabel label, string txt, float maxWidth)
    {
        Vector3 scale = label.cachedTransform.localScale;
        Vector2 size = label.font.CalculatePrintedSize(txt, false, UIFont.SymbolStyle.None);
        // Printed width is the y scale times the font's measured width. With a y scale of 20, a
        // size.x of 8 and a limit of 126: 160 > 126, so x becomes 20 × 126 / 160 = 15.75.
        float width = scale.y * size.x;
        if (width > maxWidth)
        {
            scale.x = scale.y * (maxWidth / width);
        }
        else
        {
            // When the text fits, x is set back to y, which undoes an earlier squeeze.
            scale.x = scale.y;
        }
        label.cachedTransform.localScale = scale;
    }

    void PlaySE()
    {
        // The jingle plays only when the caller passed playSE true to Initialize or
        // InitializeTypeSmelt.
        if (_playSE)
        {
            SoundManager.GetSePlayer().PlaySE("JINGLE_LEVEL_UP");
        }
    }
}
