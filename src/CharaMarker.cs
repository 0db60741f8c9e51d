/*
 * Puts a job-colored ground marker under a character, can make it pulse, and draws flat square and
 * circle indicators for the character's job reach and its current skill. Awake spawns the marker
 * under the character and tints it; Update animates it only while SetBlink(true) is in effect.
 * DispJobRange and DispSkillRange each start with ClearRangeMark and then create prefab copies
 * tagged "RangeMark". DispSkillRange stores the chosen skill utility in static fields so that
 * DispSkillRange_Update can later move or rebuild the same indicators as characters move. The
 * indicator list, the single indicator, the skill utility and the cell grid are static, so every
 * CharaMarker instance reads and replaces the same set.
 */
using UnityEngine;

using System.Collections.Generic;

public class CharaMarker : MonoBehaviour
{
	/// <summary>
	/// Length of one pulse. While the counter is at or below this value, the sine in Update rises
	/// from 0 to 1 and falls back to 0, so one pulse lasts 0.5 s.
	/// </summary>
	private const float _blinkTime = 0.5f;	// 点滅周期（秒）
	/// <summary>
	/// Length of the shrink-in phase at the start of a blink. SetBlink(true) sets the counter to
	/// 0.7, and the first 0.2 s shrink the marker from 4x to 1x its base scale.
	/// </summary>
	private const float _scaleTime = 0.2f;	// 拡大縮小時間（秒）

	/// <summary>
	/// CharaBehavior on the same GameObject. It supplies the parent transform, job and battle
	/// parameters, the character index and the status used for the radius correction.
	/// </summary>
	private CharaBehavior _myBehavior = null;
	/// <summary>
	/// Transform of the spawned marker child. Update, SetBlink and SetVisible change this object,
	/// not the character.
	/// </summary>
	private Transform _markerTransform = null;	// マーカーオブジェクトの変形
	/// <summary>
	/// Per-renderer material instance, so tinting one marker leaves other markers from the same
	/// prefab unchanged.
	/// </summary>
	private Material _markerMaterial = null;	// マーカーオブジェクトのマテリアル
	/// <summary>
	/// Job tint set in Awake. Update brightens from it and SetBlink(false) restores it.
	/// </summary>
	private Color _baseColor;	// 基本色
	/// <summary>
	/// Prefab scale captured in Awake. Blink scaling always multiplies this value, so scaling never
	/// accumulates across frames.
	/// </summary>
	private Vector3 _baseScale = new Vector3();	// 基本スケール
	
	/// <summary>
	/// Seconds left in the current blink phase. Above _blinkTime the marker is in the shrink-in
	/// phase; between 0 and _blinkTime it is pulsing.
	/// </summary>
	private float _blinkCounter = 0;
	/// <summary>
	/// When false, Update leaves the marker alone, so the last color and scale set by SetBlink stay
	/// in place.
	/// </summary>
	private bool _blinkFlag = false;

	// Use this for initialization
	public void Awake()
	{
		// 依存するコンポーネントを取得
		_myBehavior = GetComponent<CharaBehavior>();
		
		// マーカーオブジェクトを生成
		Vector3 pos = this.transform.position;
		// Loads the marker prefab from Resources and spawns it at the character's world position
		// with no rotation.
		GameObject markerObject = GameObject.Instantiate(Resources.Load("Effect/Prefab/eff_framemarker"), pos, Quaternion.identity) as GameObject;
		
		// マーカーオブジェクトの参照を取得
		_markerTransform = markerObject.transform;
		// Parenting makes the marker follow the character. The Transform.parent setter keeps the
		// current world position, so the marker starts exactly under the character.
		_markerTransform.parent = _myBehavior.cachedTransform;

		// マーカーオブジェクトのマテリアルを複製
		Renderer rend = markerObject.renderer;
		// Renderer.material returns an instance owned by this renderer. Later color writes
		// therefore stay on this marker.
		_markerMaterial = rend.material;

		// ジョブに応じてデフォルトカラーを設定
		_baseColor = new Color(1.0f, 0f, 0f, 1.00f);
		// Read from the prefab before any blink changes it. Every later scale is a multiple of
		// this value.
		_baseScale = _markerTransform.localScale;
		// Job types with no case below keep the red default set just above.
		switch( this._myBehavior._param.jobType )
		{
			case JOB_TYPE.WARRIOR:
				_baseColor = new Color(0.902f, 0.176f, 0.176f, 1.00f);
				break;
			case JOB_TYPE.ARCHERY:
				_baseColor = new Color(0.804f, 0.725f, 0.118f, 1.00f);
				break;
			case JOB_TYPE.WIZARD:
				_baseColor = new Color(0.588f, 0.275f, 0.843f, 1.00f);
				break;
			case JOB_TYPE.HEALER:
				_baseColor = new Color(0.255f, 1.0f, 0.255f, 1.00f);
				break;
			case JOB_TYPE.SHIELD:
				_baseColor = new Color(0f, 0.176f, 1.0f, 1.00f);
				break;
		}
		// Shows the tint at once, before any blink.
		this._markerMaterial.color = this._baseColor;

		// The field is static, so spawning any marker drops the stored skill.
		// DispSkillRange_Update then does nothing until DispSkillRange runs again.
		s_lastSkillUtil = null;
	}

	// Use this for initialization
	public virtual void Start() 
	{
		// Starts with blinking off. Update then leaves the marker at its base color and scale
		// until SetBlink(true) is called.
		this._blinkCounter = 0f;
		this._blinkFlag = false;

		Vector3 pos = this._markerTransform.position;
		// Sets the height in world space from the character's index, overriding the height the
		// marker was spawned at. For example, index 0 gives y = 0.01 and index 2 gives y = 0.03,
		// so markers of different characters lie at distinct heights.
		pos.y = 0.01f * (this._myBehavior._index + 1);
		this._markerTransform.position = pos;

		int groundDepth = GroundManager.groundDepth;
		int groundWidth = GroundManager.groundWidth;
		// Allocates the shared cell grid as [groundDepth][groundWidth] on first use. Each row is a
		// ground row (z) and each element is a column (x), which matches the indexing in the
		// area-mask helpers.
		if ( s_AreaMarker == null )
		{
			s_AreaMarker = new GameObject[groundDepth][];
			for( int idx = 0; idx < s_AreaMarker.Length; idx++ )
			{
				s_AreaMarker[idx] = new GameObject[groundWidth];
			}
		}
		else if ( s_AreaMarker.Length != groundDepth || s_AreaMarker[ 0 ].Length != groundWidth )
		{
			s_AreaMarker = new GameObject[groundDepth][];
			for( int idx = 0; idx < s_AreaMarker.Length; idx++ )
			{
				s_AreaMarker[idx] = new GameObject[groundWidth];
			}
		}
	}
	
	// Use this for destroy
	public void OnDestroy()
	{
		// Drops the references only. The marker child is parented to the character and is
		// destroyed with it.
		this._myBehavior = null;
		this._markerTransform = null;
		this._markerMaterial = null;

		// Static state is shared by all markers, so destroying any one character clears the stored
		// skill for everyone.
		s_lastSkillUtil = null;

		// Clears the shared grid. ClearRangeMark, which DispSkillRange calls first, and Start both
		// allocate it again before the area helpers use it.
		s_AreaMarker = null;
	}

	// Update is called once per frame
	public void Update() 
	{
		// Runs only between SetBlink(true) and SetBlink(false) or SetVisible.
		if( _blinkFlag == true )
		{
			// Subtracts the frame time first and then tests the result. The frame on which the
			// counter reaches zero goes to the reset branch and changes no visuals.
			if( ( _blinkCounter -= Time.deltaTime ) > 0 )
			{
				// Shrink-in phase. For example, counter 0.65 gives rate (0.65 - 0.5) / 0.2 = 0.75
				// and scale 1 + 0.75 x 3 = 3.25 times base. At 0.5 the rate reaches 0 and the
				// scale is 1 times base.
				if( _blinkCounter > _blinkTime )
				{
					float rate = ( _blinkCounter - _blinkTime ) / _scaleTime;
					_markerTransform.localScale = _baseScale * ( 1.0f + rate * 3 );
				}
				else
				{
					// Pulse phase. For example, counter 0.25 gives sin(0.5 pi) = 1, so half of
					// white is added to the tint and the scale drops to 0.9 times base. At 0.5 and
					// at 0 the rate is 0, so the marker is at its base look.
					float rate = Mathf.Sin( _blinkCounter / _blinkTime * Mathf.PI );
					// Color addition is done per channel and is not clamped here. A channel
					// already at 1 simply goes above 1.
					_markerMaterial.color = _baseColor + Color.white * rate * 0.5f;
					_markerTransform.localScale = _baseScale * ( 1.0f - rate * 0.1f );
				}
			}
			else
			{
				// Restarts at _blinkTime rather than 0.7, so later cycles repeat only the pulse
				// and skip the shrink-in phase.
				_blinkCounter = _blinkTime;
			}
		}
	}
	
	// 点滅のON/OFF
	public void SetBlink( bool flag )
	{
		// The flag is set before the counter, so the next Update starts from the values set here.
		this._blinkFlag = flag;
		if( this._blinkFlag == true )
		{
			// 点滅開始設定
			this._blinkCounter = ( _blinkTime + _scaleTime );
		}
		else
		{
			// 点滅解除
			this._blinkCounter = 0;
			// Update no longer touches the marker once the flag is false, so the base look has to
			// be restored here.
			this._markerMaterial.color = _baseColor;
			this._markerTransform.localScale = _baseScale;
		}
	}
	
	// 表示ON/OFF
	public void SetVisible( bool flag )
	{
		// Cancels blinking first, so a marker shown again always starts at its base color and
		// scale.
		SetBlink( false ); // 点滅を解除しておく

		// Activates or deactivates only the marker child, not the character.
		_markerTransform.gameObject.SetActive( flag );
	}	

	/// <summary>
	/// Draws one indicator for the job's reach. pos is used only when snapGrid is true. If time is
	/// above 0, the indicator fades out and is destroyed after that many seconds; otherwise it
	/// stays until the next ClearRangeMark. Job types with no case draw nothing.
	/// </summary>
	public void DispJobRange( Vector3 pos, GameObject ResourceSquare, GameObject ResourceCircle, bool snapGrid, float time )
	{
		// Removes every existing range indicator and resets the stored skill, so this view
		// replaces any skill range on screen.
		ClearRangeMark();

		// With no snapping, the indicator sits at the character's local origin and moves with it.
		Vector3 ve = Vector3.zero;
		Transform parent = _myBehavior.cachedTransform;
		if (snapGrid)
		{
			// Snapping converts pos to a ground cell and back to that cell's position, so the
			// indicator sits on the cell the position falls in.
			int gx = GroundManager.GetGroundX(pos.x);
			int gz = GroundManager.GetGroundZ(pos.z);
			ve = GroundManager.GetPos(gx, gz);
			// With no parent, localPosition below is a world position and the indicator stays put
			// when the character moves.
			parent = null;
		}

		switch (this._myBehavior._param.jobType)
		{
			case JOB_TYPE.WARRIOR:
			case JOB_TYPE.SHIELD:
				// Warrior and shield share one fixed radius. The circle's X and Z scale is the
				// diameter, and Y scale 0 flattens it.
				float radius = Constants.WARRIOR_RADIUS;
				GameObject ob = GameObject.Instantiate(ResourceCircle) as GameObject;
				Transform rt = ob.transform;
				rt.parent = parent;
				rt.localPosition = ve;
				rt.localScale = new Vector3(radius * 2, 0.0f, radius * 2);
				ob.renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 0.8f);
				ob.tag = "RangeMark";
				// A time of 0 or less skips both the fade animation and the timed destroy.
				if (time > 0f)
				{
					ob.animation.Play("grid_fadeout");
					Destroy(ob, time);
				}
				break;

			case JOB_TYPE.ARCHERY:
			case JOB_TYPE.WIZARD:
				// Archer and wizard get a strip one row deep that spans the whole field width.
				GameObject squareOb = GameObject.Instantiate(ResourceSquare) as GameObject;
				Transform squareRt = squareOb.transform;
				squareRt.parent = parent;
				float bodyRadiusScale = 1f;
				float statusRadiusScale = 1f;
				// Radius correction applies only when the status reports its minimum or maximum.
				// In every other state both factors stay 1.
				bool rateFlag = this._myBehavior._charaStatus.isMinimum() || this._myBehavior._charaStatus.isMaximum();
				// If parented, X offset and width are divided by statusBodyRadius; if unparented,
				// only the depth is multiplied by it. For example, statusBodyRadius 2 halves the
				// width when parented, or grows the depth from 1.5 to 3 when unparented.
				if (parent != null && rateFlag)
				{
					float baseRadius = this._myBehavior._param.statusBodyRadius;
					bodyRadiusScale = 1f / baseRadius;
					statusRadiusScale = 1f;
				}
				else if (parent == null && rateFlag)
				{
					float baseRadius = this._myBehavior._param.statusBodyRadius;
					bodyRadiusScale = 1f;
					statusRadiusScale = baseRadius;
				}
				// Field width in world units: number of columns times cell width.
				float squareWidth = (float)GroundManager.groundWidth * GroundManager.boxWidth;
				// For example, groundWidth 6 and boxWidth 1.5 give squareWidth 9, so x = (ve.x -
				// 4.5 + 0.75) x bodyRadiusScale = ve.x - 3.75 when the scale is 1. Y and Z come
				// from ve without correction.
				squareRt.localPosition = new Vector3((ve.x - squareWidth * 0.5f + 0.75f) * bodyRadiusScale, ve.y, ve.z);
				squareRt.localScale = new Vector3(squareWidth * bodyRadiusScale, 0.0f, 1.5f * statusRadiusScale);
				squareOb.renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 0.8f);
				squareOb.tag = "RangeMark";
				if (time > 0f)
				{
					squareOb.animation.Play("grid_fadeout");
					Destroy(squareOb, time);
				}
				break;

			case JOB_TYPE.HEALER:
				GameObject circleOb = GameObject.Instantiate(ResourceCircle) as GameObject;
				// Unlike the other cases, this one guards against a failed instantiate.
				if (circleOb != null)
				{
					// The healer's heal radius sets the circle size. For example, radius 2.5 gives
					// a 5 x 5 circle.
					BattleParam.sHealerParam paramHealer = this._myBehavior._param.getHealerParam();
					float param2 = paramHealer._healRadius;
					Transform circleRt = circleOb.transform;
					circleRt.parent = parent;
					circleRt.localPosition = ve;
					circleRt.localScale = new Vector3(param2 * 2, 0.0f, param2 * 2);
					circleOb.renderer.material.color = new Color(0f, 0.17f, 0f, 0.8f);
					circleOb.tag = "RangeMark";
					if (time > 0f)
					{
						circleOb.animation.Play("grid_fadeout");
						Destroy(circleOb, time);
					}
				}
				break;
		}
	}

	/// <summary>
	/// Chooses which skill to show and draws its range. It looks for an ex-attack pattern first and
	/// uses the active skill ID only if there is none. If no skill utility results, it draws
	/// nothing and leaves the stored skill null.
	/// </summary>
	public void DispSkillRange( GameObject ResourceSquare, GameObject ResourceCircle )
	{
		ClearRangeMark();

		// Cleared again here in case the early return below is taken, so DispSkillRange_Update
		// cannot act on the previous skill.
		s_lastSkillUtil = null;

		BattleParam bp = this._myBehavior._param;

		bhSkillUtil skill_util = null;

		// Asks the ex-attack logic for a pattern using this character's parameters. A null result
		// means there is no ex attack, and the active skill is used instead.
		BattleBossPattern ex_attack = bhExAttack.think_attack(bp, true, false, false, true);
		if (ex_attack == null)
		{
			// The active skill ID is cast directly to SKILL_TYPE.
			SKILL_TYPE skill_type = (SKILL_TYPE)bp.atvSkillID;
			skill_util = bhSkillUtil.initializeSkillUtil(skill_type);
			// initializeSkillUtil can return null, and in that case nothing is initialized or
			// drawn.
			if (skill_util != null)
			{
				skill_util.initialize_param(skill_type, this._myBehavior);
			}
		}
		else
		{
			// Takes the first non-null boss skill whose skillid0 is not PCOMMAND and stops there.
			// If every entry is null or PCOMMAND, skill_util stays null.
			List<BattleBossSkill> lists = ex_attack.getListBattleBossSkill();
			if (lists.Count > 0)
			{
				for (int i = 0; i < lists.Count; i++)
				{
					BattleBossSkill skill = lists[i];
					if (skill != null)
					{
						SKILL_TYPE skill_type = (SKILL_TYPE)skill.skillid0;
						if (skill_type != SKILL_TYPE.PCOMMAND)
						{
							skill_util = bhSkillUtil.initializeSkillUtil(skill_type);
							skill_util.initialize_ExAttack(this._myBehavior, skill);
							break;
						}
					}
				}
			}
		}

		// No usable skill was found, so the view stays cleared.
		if (skill_util == null)
		{
			return;
		}

		// Stored for DispSkillRange_Update, which reads its type and parameters on later calls.
		s_lastSkillUtil = skill_util;

		internal_disp_skill_range(ref ResourceSquare, ref ResourceCircle, ref bp, ref skill_util);

	}

	/// <summary>
	/// Builds the indicators for one skill type. Each case records what it creates either in
	/// s_skillRangeMarker for a single object or in s_skillRangeMarkerList for several, and
	/// DispSkillRange_Update works only on those. Types with no case draw nothing.
	/// </summary>
	private void internal_disp_skill_range(ref GameObject ResourceSquare, ref GameObject ResourceCircle, ref BattleParam btlPrm, ref bhSkillUtil skill_util)
	{
		switch (skill_util.SkillType)
		{
			// 召喚
			case SKILL_TYPE.SUMMON:
				{
					// SUMMON: the three parameters are ORed into one cell bitmask. Bit j maps to
					// column j % groundWidth and row j / groundWidth. For example, with
					// groundWidth 6, mask 65 (bits 0 and 6) marks cells (0,0) and (0,1). The loop
					// stops once the mask is empty or j reaches the cell count.
					for (int i = (int)skill_util.skillparam2 | (int)skill_util.skillparam4 | (int)skill_util.skillparam6, j = 0; i != 0 && j < GroundManager.groundWidth * GroundManager.groundDepth; j++)
					{
						int flag = (i & 0x0001);
						// Shifts right so the next loop pass tests the next cell's bit.
						i = i >> 1;

						if (flag != 0)
						{
							GameObject squareOb = GameObject.Instantiate(ResourceSquare) as GameObject;
							Transform squareRt = squareOb.transform;
							int gx = j % GroundManager.groundWidth;
							int gz = j / GroundManager.groundWidth;
							// Set in world space with no parent, so summon cells do not follow the
							// caster.
							squareRt.position = GroundManager.GetPos(gx, gz);
							squareRt.localScale = new Vector3(1.5f, 0.0f, 1.5f);
							squareOb.renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 0.5f);
							squareOb.tag = "RangeMark";
							// Tracked in the list so ClearRangeMark destroys it.
							s_skillRangeMarkerList.Add(squareRt);
						}
					}
				}
				break;

			// 足上げ演出スキルMarker
			case SKILL_TYPE.ATTACK_NORMAL:
			// Melee types: a circle centered on the caster and parented to it, so it moves with
			// the caster.
			case SKILL_TYPE.ATTACK_REPEAT:
			case SKILL_TYPE.ATTACK_CURSE:
			case SKILL_TYPE.ARMOR_BREAK:
			case SKILL_TYPE.KNUCKLE_RUSH:
			case SKILL_TYPE.ATTACK_THROW:
				{
					GameObject circleOb = GameObject.Instantiate(ResourceCircle) as GameObject;
					Transform rt = circleOb.transform;
					rt.parent = this._myBehavior.cachedTransform;
					rt.localPosition = Vector3.zero;
					// Effective radius is the base attack radius times the status multiplier. For
					// example, 1.2 x 1.5 = 1.8 gives a 3.6-wide circle.
					float radius = btlPrm.attackRadius * btlPrm.statusAtkRadius;
					rt.localScale = new Vector3(radius * 2, 0.0f, radius * 2);
					circleOb.renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 0.5f);
					circleOb.tag = "RangeMark";
					s_skillRangeMarker = rt;
				}
				break;

			// 突撃演出スキルMarker
			case SKILL_TYPE.ATTACK_DASH:
				{
					// ATTACK_DASH: a strip running toward -X from the caster, param2 plus one 1.5
					// row long.
					float bodyRadius = 1f;
					bool rateFlag = this._myBehavior._charaStatus.isMinimum() || this._myBehavior._charaStatus.isMaximum();
					// Same minimum or maximum status correction as in DispJobRange, applied to the
					// length only.
					if (rateFlag)
					{
						float baseRadius = this._myBehavior._param.statusBodyRadius;
						bodyRadius = 1f / baseRadius;
					}
					GameObject squareOb = GameObject.Instantiate(ResourceSquare) as GameObject;
					Transform squareRt = squareOb.transform;
					squareRt.parent = this._myBehavior.cachedTransform;
					float param2 = skill_util.skillparam2;
					// For example, param2 3 with no correction gives a length of 4.5 and a local x
					// offset of -2.25.
					float squareWidth = (param2 + 1.5f) * bodyRadius;
					squareRt.localPosition = new Vector3(-squareWidth * 0.5f, 0.0f, 0.0f);
					squareRt.localScale = new Vector3(squareWidth, 0.0f, 1.5f);
					squareOb.renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 0.5f);
					squareOb.tag = "RangeMark";
					s_skillRangeMarker = squareRt;
				}
				break;

			// 周囲攻撃演出スキルMarker
			case SKILL_TYPE.ATTACK_AREA:
			case SKILL_TYPE.DAMAGED_ATTACK:
				{
					// ATTACK_AREA and DAMAGED_ATTACK: a circle of radius param2 centered on the
					// caster.
					float radiusScale = 1f;
					bool rateFlag = this._myBehavior._charaStatus.isMinimum() || this._myBehavior._charaStatus.isMaximum();
					if (rateFlag)
					{
						float baseRadius = this._myBehavior._param.statusBodyRadius;
						radiusScale = 1f / baseRadius;
					}
					GameObject circleOb = GameObject.Instantiate(ResourceCircle) as GameObject;
					Transform circleRt = circleOb.transform;
					circleRt.parent = this._myBehavior.cachedTransform;
					circleRt.localPosition = Vector3.zero;
					float param2 = skill_util.skillparam2;
					// Diameter is twice param2. The correction divides it by statusBodyRadius when
					// the status is at its minimum or maximum.
					float circleScale = param2 * 2 * radiusScale;
					circleRt.localScale = new Vector3(circleScale, 0.0f, circleScale);
					circleOb.renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 0.5f);
					circleOb.tag = "RangeMark";
					s_skillRangeMarker = circleRt;
				}
				break;

			// 発射演出スキルMarker
			case SKILL_TYPE.SHOOT_NORMAL:
			case SKILL_TYPE.SHOOT_BACK:
			case SKILL_TYPE.DAMAGED_SHOOT:
			case SKILL_TYPE.SHOOT_CURSE:
			case SKILL_TYPE.MAGIC_CIRCLE:
			case SKILL_TYPE.SHOOT_REPEAT:
			case SKILL_TYPE.SHOOT_SPREAD:
			case SKILL_TYPE.SHOOT_HEAL:
			case SKILL_TYPE.MANA_PRESENT:
			case SKILL_TYPE.LOCKED_MAGNET_LINE:
				// These shot types all use a strip across the field width, one row (1.5) deep,
				// with no X offset.
				internal_disp_skill_range_ShootNormalType(ResourceSquare, ResourceCircle, 1.5f, 0.0f, new Color(0.54f, 0.08f, 0.08f, 0.5f));
				break;

			// 回復演出スキルMarker
			case SKILL_TYPE.HEAL_ALL:
			case SKILL_TYPE.SUPPORT_ALL:
			case SKILL_TYPE.SHIELD_ALL:
			case SKILL_TYPE.ADDITION_ALL:
			case SKILL_TYPE.REGENERATION_ALL:
			case SKILL_TYPE.HEAL_POWER:
			case SKILL_TYPE.HEAL_DEFENSE:
			case SKILL_TYPE.HEAL_STRENGTH:
				{
					// Puts a circle on each player member returned for these flags, including the
					// caster if it is in the list. Each circle is parented to its target and
					// follows it.
					List<CharaBehavior> list = BattleManager.Get().GetMemberList(eCharaType.PLAYER, true, false, true, false);
					Color col = new Color(0f, 0.50f, 0.00f, 0.8f);
					Vector3 scale = new Vector3(1.5f, 0, 1.5f);
					for (int i = 0; i < list.Count; i++)
					{
						CharaBehavior ch = list[i];
						GameObject circleOb = GameObject.Instantiate(ResourceCircle) as GameObject;
						Transform circleRt = circleOb.transform;
						circleRt.parent = ch.cachedTransform;
						circleRt.localPosition = Vector3.zero;
						circleRt.localScale = scale;
						circleOb.renderer.material.color = col;
						circleOb.tag = "RangeMark";
						s_skillRangeMarkerList.Add(circleRt);
					}
				}
				break;

			// ロックオン回復演出スキルMarker
			case SKILL_TYPE.LOCKED_SUPPORT:
			case SKILL_TYPE.LOCKED_HEAL:
				{
					List<CharaBehavior> list = BattleManager.Get().GetMemberList(eCharaType.PLAYER, true, false, true, false);
					Color col = new Color(0f, 0.50f, 0.00f, 0.8f);
					Vector3 scale = new Vector3(1.5f, 0, 1.5f);
					for (int i = 0; i < list.Count; i++)
					{
						CharaBehavior ch = list[i];
						// The locked variants leave the caster out and mark only the other
						// members.
						if (ch != this._myBehavior)
						{
							GameObject circleOb = GameObject.Instantiate(ResourceCircle) as GameObject;
							Transform circleRt = circleOb.transform;
							circleRt.parent = ch.cachedTransform;
							circleRt.localPosition = Vector3.zero;
							circleRt.localScale = scale;
							circleOb.renderer.material.color = col;
							circleOb.tag = "RangeMark";
							s_skillRangeMarkerList.Add(circleRt);
						}
					}
				}
				break;

			// 自身回復演出スキルMarker
			case SKILL_TYPE.HEAL_OWN:
			case SKILL_TYPE.SUPPORT_OWN:
			case SKILL_TYPE.SHIELD_OWN:
			case SKILL_TYPE.DAMAGED_SUPPORT:
			case SKILL_TYPE.ADDITION_OWN:
			case SKILL_TYPE.MANA_CYCLE:
				{
					// Self-only skills: one green circle under the caster.
					GameObject circleOb = GameObject.Instantiate(ResourceCircle) as GameObject;
					Transform circleRt = circleOb.transform;
					circleRt.parent = this._myBehavior.cachedTransform;
					circleRt.localPosition = Vector3.zero;
					circleRt.localScale = new Vector3(1.5f, 0, 1.5f);
					circleOb.renderer.material.color = new Color(0f, 0.50f, 0.00f, 0.8f);
					circleOb.tag = "RangeMark";
					s_skillRangeMarker = circleRt;
				}
				break;

			// 現在位置前方の攻撃演出スキルMarker
			case SKILL_TYPE.ATTACK_FRONT:
				{
					// ATTACK_FRONT: a rectangle param2 long and param3 deep, toward -X from the
					// caster, with the same status correction on both sides.
					float bodyRadius = 1f;
					bool rateFlag = this._myBehavior._charaStatus.isMinimum() || this._myBehavior._charaStatus.isMaximum();
					if (rateFlag)
					{
						float baseRadius = this._myBehavior._param.statusBodyRadius;
						bodyRadius = 1f / baseRadius;
					}
					GameObject squareOb = GameObject.Instantiate(ResourceSquare) as GameObject;
					Transform squareRt = squareOb.transform;
					squareRt.parent = this._myBehavior.cachedTransform;
					float attackWidth = skill_util.skillparam2 * bodyRadius;
					float attackHeight = skill_util.skillparam3 * bodyRadius;
					squareRt.localPosition = new Vector3(-attackWidth * 0.5f, 0.0f, 0.0f);
					squareRt.localScale = new Vector3(attackWidth, 0.0f, attackHeight);
					squareOb.renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 0.5f);
					squareOb.tag = "RangeMark";
					s_skillRangeMarker = squareRt;
				}
				break;

			// 全体攻撃スキルMarker
			case SKILL_TYPE.ATTACK_ALL:
				{
					// 全範囲
					int area = 0x3FFFF;
					// Fixed mask for ATTACK_ALL, expanded by makeFieldBitArea around the caster's
					// cell.
					Transform baseRt = this._myBehavior.cachedTransform;
					Vector3 pos = baseRt.position;
					// Clamped so a caster standing outside the field is treated as standing on the
					// nearest edge cell.
					int my_x = Mathf.Clamp(GroundManager.GetGroundX(pos.x), 0, GroundManager.groundWidth-1);
					int my_z = Mathf.Clamp(GroundManager.GetGroundZ(pos.z), 0, GroundManager.groundDepth-1);

					internal_disp_skill_range_area_flag(ResourceSquare, ResourceCircle, area, my_x, my_z);
				}
				break;

			// ランダム弾、追尾弾スキルMarker
			case SKILL_TYPE.SHOOT_RANDOM:
			case SKILL_TYPE.SHOOT_TARGET:
				// Random and homing shots cover the whole field.
				internal_disp_skill_range_AllField(ResourceSquare, ResourceCircle, new Color(0.54f, 0.08f, 0.08f, 0.5f));
				break;

			// ロックオン弾スキルMarker
			case SKILL_TYPE.LOCKED_MAGNET:
				{
					// LOCKED_MAGNET: param5 of zero means the whole field; any other value is the
					// radius of a circle around the caster.
					if ( Mathf.Abs(skill_util.skillparam5) < float.Epsilon )
					{
						internal_disp_skill_range_AllField(ResourceSquare, ResourceCircle, new Color(0.54f, 0.08f, 0.08f, 0.5f));
					}
					else
					{
						float radiusScale = 1f;
						bool rateFlag = this._myBehavior._charaStatus.isMinimum() || this._myBehavior._charaStatus.isMaximum();
						if (rateFlag)
						{
							float baseRadius = this._myBehavior._param.statusBodyRadius;
							radiusScale = 1f / baseRadius;
						}
						GameObject circleOb = GameObject.Instantiate(ResourceCircle) as GameObject;
						Transform circleRt = circleOb.transform;
						circleRt.parent = this._myBehavior.cachedTransform;
						circleRt.localPosition = Vector3.zero;
						float param5 = skill_util.skillparam5;
						float circleScale = param5 * radiusScale;
						circleRt.localScale = new Vector3(circleScale * 2, 0.0f, circleScale * 2);
						circleOb.renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 0.5f);
						circleOb.tag = "RangeMark";
						s_skillRangeMarker = circleRt;
					}
				}
				break;

			// ロックオン呪いスキルMarker
			case SKILL_TYPE.LOCKED_CURSE:
				{
					// Marks every member of the ENEMY side, whichever side the caster is on.
					List<CharaBehavior> list = BattleManager.Get().GetMemberList(eCharaType.ENEMY, true, false, true, false);
					Color col = new Color(0.54f, 0.08f, 0.08f, 0.5f);
					Vector3 scale = new Vector3(1.5f, 0, 1.5f);
					for (int i = 0; i < list.Count; i++)
					{
						CharaBehavior ch = list[i];
						GameObject circleOb = GameObject.Instantiate(ResourceCircle) as GameObject;
						Transform circleRt = circleOb.transform;
						circleRt.parent = ch.cachedTransform;
						circleRt.localPosition = Vector3.zero;
						circleRt.localScale = scale;
						circleOb.renderer.material.color = col;
						circleOb.tag = "RangeMark";
						s_skillRangeMarkerList.Add(circleRt);
					}
				}
				break;

			// トラップ作成スキルMarker
			case SKILL_TYPE.CREATE_TRAP:
			case SKILL_TYPE.CREATE_WALL:
				{
					// The cell just left of the caster's column (gx - 1), in world space. The
					// column is not clamped here. DispSkillRange_Update moves this indicator as
					// the caster moves.
					int gx = this._myBehavior.GroundX() - 1;
					int gz = this._myBehavior.GroundZ();
					Vector3 ve = GroundManager.GetPos(gx, gz);
					GameObject squareOb = GameObject.Instantiate(ResourceSquare) as GameObject;
					Transform squareRt = squareOb.transform;
					squareRt.position = ve;
					squareRt.localScale = new Vector3(1.5f, 0.0f, 1.5f);
					squareOb.renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 0.5f);
					squareOb.tag = "RangeMark";
					s_skillRangeMarker = squareRt;
				}
				break;

			// 小回復スキルMarker
			case SKILL_TYPE.HEAL_WEAK:
				{
					// HEAL_WEAK: finds the player with the lowest HP ratio, skipping null entries,
					// and marks only that one.
					List<CharaBehavior> list = BattleManager.Get().GetMemberList(eCharaType.PLAYER, true, false, true, false);
					CharaBehavior weakChara = null;
					float min_hp_ratio = 1;
					for (int i = 0; i < list.Count; i++)
					{
						CharaBehavior ch = list[i];
						if (ch == null)
						{
							continue;
						}
						// The first non-null member is always taken, whatever its ratio, so the
						// starting value of min_hp_ratio never decides a result.
						bool lastUpdate = (weakChara == null);
						// Ratio is hp times the stored inverse of max HP. For example, 30 x (1/60)
						// = 0.5.
						float charaHpRatio = ch._param.hp * ch._param.inv_hpMax;
						if (!lastUpdate && charaHpRatio < min_hp_ratio)
						{
							lastUpdate = true;
						}
						// Equal ratios go to the character with the smaller x. For example, A at
						// 50/100 with x = 2 and then B at 30/60 with x = 1: B replaces A.
						if (!lastUpdate && charaHpRatio == min_hp_ratio)
						{
							if (ch.cachedTransform.position.x < weakChara.cachedTransform.position.x)
							{
								lastUpdate = true;
							}
						}
						if (lastUpdate)
						{
							weakChara = ch;
							min_hp_ratio = charaHpRatio;
						}
					}
					if (weakChara != null)
					{
						Color col = new Color(0f, 0.50f, 0.00f, 0.8f);
						Vector3 scale = new Vector3(1.5f, 0, 1.5f);
						GameObject circleOb = GameObject.Instantiate(ResourceCircle) as GameObject;
						Transform circleRt = circleOb.transform;
						circleRt.parent = weakChara.cachedTransform;
						circleRt.localPosition = Vector3.zero;
						circleRt.localScale = scale;
						circleOb.renderer.material.color = col;
						circleOb.tag = "RangeMark";
						s_skillRangeMarker = circleRt;
					}
				}
				break;

			// 後方へ移動する攻撃スキルMarker
			case SKILL_TYPE.ATTACK_HIGHJUMP:
				{
					Transform cachedTransform = this._myBehavior.cachedTransform;
					// ATTACK_HIGHJUMP: shifts along x by param2, with the sign flipped for
					// players, so the two sides shift in opposite directions.
					float param2 = (this._myBehavior._type == eCharaType.PLAYER) ? -skill_util.skillparam2 : skill_util.skillparam2;
					Vector3 pos = cachedTransform.position;
					pos.x += param2;

					// 座標が範囲外補正
					float minX = GroundManager.GetPosXMin();
					float maxX = GroundManager.GetPosXMax();
					// Clamps x to the field bounds. For example, a player at x 4 with param2 6
					// lands at -2 and is clamped to GetPosXMin().
					if (pos.x < minX)
					{
						pos.x = minX;
					}
					else if (pos.x > maxX)
					{
						pos.x = maxX;
					}

					GameObject circleOb = GameObject.Instantiate(ResourceCircle) as GameObject;
					Transform circleRt = circleOb.transform;
					// Placed in world space with no parent. It is kept in s_skillRangeMarker so
					// DispSkillRange_Update can move it.
					circleRt.position = pos;
					float radius = btlPrm.attackRadius * btlPrm.statusAtkRadius;
					circleRt.localScale = new Vector3(radius * 2, 0.0f, radius * 2);
					circleOb.renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 0.5f);
					circleOb.tag = "RangeMark";
					s_skillRangeMarker = circleRt;
				}
				break;

			// 落下攻撃スキルMarker
			case SKILL_TYPE.FALL_AREA:
				{
					Transform cachedTransform = this._myBehavior.cachedTransform;
					// FALL_AREA: the offset comes from param3 with the same player sign flip and
					// clamping. The circle's radius is param2.
					float param3 = (this._myBehavior._type == eCharaType.PLAYER) ? -skill_util.skillparam3 : skill_util.skillparam3;
					Vector3 pos = cachedTransform.position;
					pos.x += param3;

					// 座標が範囲外補正
					float minX = GroundManager.GetPosXMin();
					float maxX = GroundManager.GetPosXMax();
					if (pos.x < minX)
					{
						pos.x = minX;
					}
					else if (pos.x > maxX)
					{
						pos.x = maxX;
					}

					float param4 = skill_util.skillparam4;
					float param5 = skill_util.skillparam5;
					// param4 and param5 scale X and Z. A value near zero counts as 1. For example,
					// param2 1, param4 0 and param5 2 give a scale of (2, 0, 4).
					if (Mathf.Abs(param4) <= float.Epsilon)
					{
						param4 = 1f;
					}
					if (Mathf.Abs(param5) <= float.Epsilon)
					{
						param5 = 1f;
					}

					GameObject circleOb = GameObject.Instantiate(ResourceCircle) as GameObject;
					Transform circleRt = circleOb.transform;
					circleRt.position = pos;
					float param2 = skill_util.skillparam2;
					circleRt.localScale = new Vector3(param2 * 2 * param4, 0.0f, param2 * 2 * param5);
					circleOb.renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 0.5f);
					circleOb.tag = "RangeMark";
					s_skillRangeMarker = circleRt;
				}
				break;

			// 正面攻撃スキルMarker
			case SKILL_TYPE.SHOOT_FRONT:
				{
					Transform cachedTransform = this._myBehavior.cachedTransform;
					// SHOOT_FRONT: a column one cell wide, offset in x by param2 (sign flipped for
					// players).
					float param2 = (this._myBehavior._type == eCharaType.PLAYER) ? -skill_util.skillparam2 : skill_util.skillparam2;
					Vector3 pos = cachedTransform.position;
					pos.x += param2;
					float minZ = GroundManager.GetPosZMin();
					float maxZ = GroundManager.GetPosZMax();
					// Z is forced to the middle of the field, so with a depth of 1.5 x groundDepth
					// the column spans every row.
					pos.z = (minZ + maxZ) * 0.5f;
				
					// 座標が範囲外補正
					float minX = GroundManager.GetPosXMin();
					float maxX = GroundManager.GetPosXMax();
					if (pos.x < minX)
					{
						pos.x = minX;
					}
					else if (pos.x > maxX)
					{
						pos.x = maxX;
					}

					GameObject squareOb = GameObject.Instantiate(ResourceSquare) as GameObject;
					Transform squareRt = squareOb.transform;
					squareRt.position = pos;
					squareRt.localScale = new Vector3(1.5f, 0.0f, 1.5f * GroundManager.groundDepth);
					squareOb.renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 0.5f);
					squareOb.tag = "RangeMark";
					s_skillRangeMarker = squareRt;
				}
				break;

			// プレイヤー位置を起点とした範囲スキルMarker
			case SKILL_TYPE.SNIPE_AREA:
				{
					// SNIPE_AREA: param2 is used as the area mask, expanded around the caster's
					// clamped cell.
					int area = (int)skill_util.skillparam2;

					Transform cachedTransform = this._myBehavior.cachedTransform;
					Vector3 pos = cachedTransform.position;
					int my_x = Mathf.Clamp(GroundManager.GetGroundX(pos.x), 0, GroundManager.groundWidth-1);
					int my_z = Mathf.Clamp(GroundManager.GetGroundZ(pos.z), 0, GroundManager.groundDepth-1);

					internal_disp_skill_range_area_flag(ResourceSquare, ResourceCircle, area, my_x, my_z);
				}
				break;

			// 自身に対するスキルMarker
			case SKILL_TYPE.STEEL_GUARD:
				{
					// STEEL_GUARD: a nonzero param2 marks all players; zero marks only the caster.
					bool otherFlag = ( ( int )skill_util.skillparam2 != 0 ) ? true : false;
					if (otherFlag)
					{
						List<CharaBehavior> list = BattleManager.Get().GetMemberList(eCharaType.PLAYER, true, false, true, false);

						Color col = new Color(0f, 0.50f, 0.00f, 0.8f);
						Vector3 scale = new Vector3(1.5f, 0, 1.5f);
						for (int i = 0; i < list.Count; i++)
						{
							CharaBehavior ch2 = list[i];
							GameObject circleOb = GameObject.Instantiate(ResourceCircle) as GameObject;
							Transform circleRt = circleOb.transform;
							circleRt.parent = ch2.cachedTransform;
							circleRt.localPosition = Vector3.zero;
							circleRt.localScale = scale;
							circleOb.renderer.material.color = col;
							// These circles are kept in neither the list nor the single field.
							// Only the tag search in ClearRangeMark removes them, and
							// DispSkillRange_Update finds nothing to update for them.
							circleOb.tag = "RangeMark";
						}
					}
					else
					{
						GameObject circleOb = GameObject.Instantiate(ResourceCircle) as GameObject;
						Transform circleRt = circleOb.transform;
						circleRt.parent = this._myBehavior.cachedTransform;
						circleRt.localPosition = Vector3.zero;
						circleRt.localScale = new Vector3(1.5f, 0, 1.5f);
						circleOb.renderer.material.color = new Color(0f, 0.50f, 0.00f, 0.8f);
						circleOb.tag = "RangeMark";
						s_skillRangeMarker = circleRt;
					}
				}
				break;

			// 発射演出スキルMarker
			case SKILL_TYPE.SHOOT_SET:
				{
					float radiusScale = 1f;
					bool rateFlag = this._myBehavior._charaStatus.isMinimum() || this._myBehavior._charaStatus.isMaximum();
					if (rateFlag)
					{
						float baseRadius = this._myBehavior._param.statusBodyRadius;
						radiusScale = 1f / baseRadius;
					}
					// SHOOT_SET: a strip param2 + 0.75 long toward -X from the caster. For
					// example, param2 3 gives 3.75, centered at x -1.875.
					float squareWidth = (skill_util.skillparam2 + 0.75f) * radiusScale;
					GameObject squareOb = GameObject.Instantiate(ResourceSquare) as GameObject;
					Transform squareRt = squareOb.transform;
					squareRt.parent = this._myBehavior.cachedTransform;
					squareRt.localPosition = new Vector3(-squareWidth * 0.5f, 0f, 0f);
					squareRt.localScale = new Vector3(squareWidth, 0, 1.5f);
					squareOb.renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 0.5f);
					squareOb.tag = "RangeMark";
					s_skillRangeMarker = squareRt;
				}
				break;

			// フィールドブレス演出スキルMarker
			case SKILL_TYPE.ATTACK_BREATH:
				// ATTACK_BREATH draws no indicator, so DispSkillRange_Update returns early for it.
				break;

			// 発射演出スキルMarker
			case SKILL_TYPE.SHOOT_DOUBLE:
				{
					float radiusScale = 1f;
					bool rateFlag = this._myBehavior._charaStatus.isMinimum() || this._myBehavior._charaStatus.isMaximum();
					if (rateFlag)
					{
						float baseRadius = this._myBehavior._param.statusBodyRadius;
						radiusScale = 1f / baseRadius;
					}
					// SHOOT_DOUBLE: an empty root holds two strips. Only the root is tagged, and
					// destroying the root also destroys the strips under it.
					GameObject rootOb = new GameObject(string.Empty);
					rootOb.tag = "RangeMark";
					Transform rootRt = rootOb.transform;
					rootRt.parent = this._myBehavior.cachedTransform;
					rootRt.localPosition = Vector3.zero;
					rootRt.localScale = Vector3.one;
					GameObject upSquareOb = GameObject.Instantiate(ResourceSquare) as GameObject;
					Transform upSquareRt = upSquareOb.transform;
					upSquareRt.parent = rootRt;
					// Upper strip at z +1.5 and lower strip at z -1.5, both scaled by the
					// correction. For example, boxWidth 1.5 and groundWidth 6 give an x offset of
					// -3.75 and a length of 9.
					upSquareRt.localPosition = new Vector3(-(GroundManager.boxWidth * (GroundManager.groundWidth - 1)) * radiusScale * 0.5f, 0.0f, 1.5f * radiusScale);
					upSquareRt.localScale = new Vector3((GroundManager.boxWidth * (GroundManager.groundWidth)) * radiusScale, 0.0f, 1.5f);
					upSquareOb.renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 0.5f);
					GameObject downSquareOb = GameObject.Instantiate(ResourceSquare) as GameObject;
					Transform downSquareRt = downSquareOb.transform;
					downSquareRt.parent = rootRt;
					downSquareRt.localPosition = new Vector3(-(GroundManager.boxWidth * (GroundManager.groundWidth - 1)) * radiusScale * 0.5f, 0.0f, -1.5f * radiusScale);
					downSquareRt.localScale = new Vector3((GroundManager.boxWidth * (GroundManager.groundWidth)) * radiusScale, 0.0f, 1.5f);
					downSquareOb.renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 0.5f);
					s_skillRangeMarker = rootRt;
				}
				break;

			case SKILL_TYPE.DAMAGE_AREA:
				{
					// DAMAGE_AREA: param2 is a packed decimal. Its last two digits give the X
					// offset, the next two the depth and the next two the width, each in tenths.
					// For example, 301512 gives offset 1.2, depth 1.5 and width 3.0.
					float packedArea = skill_util.skillparam2;
					float sx = ((int)( packedArea ) % 100) * 0.1f;
					// Width and depth go through Abs; the offset does not, so a negative packed
					// value gives a negative offset.
					float sizeX = Mathf.Abs( ((int)( packedArea ) / 10000 % 100) * 0.1f );
					float sz = Mathf.Abs( ((int)( packedArea ) / 100 % 100) * 0.1f );
					GameObject squareOb = GameObject.Instantiate(ResourceSquare) as GameObject;
					Transform squareRt = squareOb.transform;
					squareRt.parent = this._myBehavior.cachedTransform;
					squareRt.localPosition = new Vector3( -sx, 0f, 0f );
					squareRt.localScale = new Vector3(sizeX, 0f, sz );
					squareOb.renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 0.5f);
					squareOb.tag = "RangeMark";
					s_skillRangeMarker = squareRt;
				}
				break;

			case SKILL_TYPE.BOMB_THROW:
				{
					Transform cachedTransform = this._myBehavior.cachedTransform;
					// BOMB_THROW: the landing point is offset by param2 (sign flipped for players)
					// and clamped, and the circle's radius is param1.
					float param2 = (this._myBehavior._type == eCharaType.PLAYER) ? -skill_util.skillparam2 : skill_util.skillparam2;
					float param1 = skill_util.skillparam1;
					Vector3 pos = cachedTransform.position;
					pos.x += param2;

					// 座標が範囲外補正
					float minX = GroundManager.GetPosXMin();
					float maxX = GroundManager.GetPosXMax();
					if (pos.x < minX)
					{
						pos.x = minX;
					}
					else if (pos.x > maxX)
					{
						pos.x = maxX;
					}

					GameObject circleOb = GameObject.Instantiate(ResourceCircle) as GameObject;
					Transform circleRt = circleOb.transform;
					circleRt.position = pos;
					circleRt.localScale = new Vector3( param1 * 2, 0.0f, param1 * 2 );
					circleOb.renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 0.5f);
					circleOb.tag = "RangeMark";
					s_skillRangeMarker = circleRt;
				}
				break;

			case SKILL_TYPE.TARGET_CURSE:
			case SKILL_TYPE.LOCKED_TARGET_CURSE:
				{
					Color color = new Color(0.54f, 0.08f, 0.08f, 0.5f);
					// TARGET_CURSE variants target the opposite side: param1 is the target type
					// and param4 the count.
					eCharaType tct = (this._myBehavior._type == eCharaType.PLAYER) ? eCharaType.ENEMY : eCharaType.PLAYER;
					internal_disp_skill_range_target( ResourceSquare, ResourceCircle, tct, (TARGET_TYPE)skill_util.skillparam1, (int)skill_util.skillparam4, false, 0, false, 0, color );
				}
				break;

			case SKILL_TYPE.SUPPORT_TARGET:
				{
					Color color = new Color(0f, 0.50f, 0.00f, 0.8f);
					// SUPPORT_TARGET targets the caster's own side: param6 is the target type and
					// param5 the count.
					internal_disp_skill_range_target( ResourceSquare, ResourceCircle, this._myBehavior._type, (TARGET_TYPE)skill_util.skillparam6, (int)skill_util.skillparam5, false, 0, false, 0, color );
				}
				break;

			case SKILL_TYPE.SHIELD_TARGET:
				{
					Color color = new Color(0f, 0.50f, 0.00f, 0.8f);
					// SHIELD_TARGET: param4 is the target type and param3 the count.
					internal_disp_skill_range_target( ResourceSquare, ResourceCircle, this._myBehavior._type, (TARGET_TYPE)skill_util.skillparam4, (int)skill_util.skillparam3, false, 0, false, 0, color );
				}
				break;

			case SKILL_TYPE.LOCKED_SUPPORT_TARGET:
				{
					Color color = new Color(0f, 0.50f, 0.00f, 0.8f);
					// A count of -1 means no limit. The list is filtered by the job parameter in
					// iparam0.
					internal_disp_skill_range_target( ResourceSquare, ResourceCircle, this._myBehavior._type, (TARGET_TYPE)skill_util.skillparam0, -1, true, skill_util.iparam0, false, 0, color );
				}
				break;

			case SKILL_TYPE.REACTIVE_HEAL:
				{
					Color color = new Color(0f, 0.50f, 0.00f, 0.8f);
					// REACTIVE_HEAL: param3 is the target type, with no count limit and a job
					// filter.
					internal_disp_skill_range_target( ResourceSquare, ResourceCircle, this._myBehavior._type, (TARGET_TYPE)skill_util.skillparam3, -1, true, skill_util.iparam0, false, 0, color );
				}
				break;

			case SKILL_TYPE.SHOOT_LASER:
				{
					// SHOOT_LASER: the strip depth is the larger of param4 and param5. The strip
					// is moved two body radii toward -X.
					float depth = (skill_util.skillparam4 > skill_util.skillparam5 ) ? skill_util.skillparam4 : skill_util.skillparam5;
					Color color = new Color(0.54f, 0.08f, 0.08f, 0.5f);
					float baseX = -this._myBehavior._param.bodyRadius * 2.0f;

					internal_disp_skill_range_ShootNormalType( ResourceSquare, ResourceCircle, depth, baseX, color );
				}
				break;

			case SKILL_TYPE.DUAL_SPIRAL:
				{
					// DUAL_SPIRAL: the depth is twice param4, with the same offset as the laser.
					float depth = skill_util.skillparam4 * 2;
					Color color = new Color(0.54f, 0.08f, 0.08f, 0.5f);
					float baseX = -this._myBehavior._param.bodyRadius * 2.0f;

					internal_disp_skill_range_ShootNormalType( ResourceSquare, ResourceCircle, depth, baseX, color );
				}
				break;

			case SKILL_TYPE.SUPPORT_PLUS:
				{
					Color color = new Color(0f, 0.50f, 0.00f, 0.8f);
					// SUPPORT_PLUS: marks at most one target after both the job filter and the
					// weapon filter.
					internal_disp_skill_range_target( ResourceSquare, ResourceCircle, this._myBehavior._type, (TARGET_TYPE)skill_util.skillparam6, 1, true, skill_util.iparam0, true, skill_util.skillflag, color );
				}
				break;

			case SKILL_TYPE.FIELD_CHANGE:
				{
					// FIELD_CHANGE shows the whole field in green.
					internal_disp_skill_range_AllField(ResourceSquare, ResourceCircle, new Color(0f, 0.50f, 0.00f, 0.8f) );
				}
				break;

			case SKILL_TYPE.MAGIC_RANDOM:
				{
					// MAGIC_RANDOM: packed value 0 covers the whole field. Any other value is read
					// digit-pair-wise as in DAMAGE_AREA, so 301512 gives offset 1.2, width 3.0 and
					// depth 1.5.
					int packedArea = (int)skill_util.skillparam5;
					if ( packedArea == 0 )
					{
						internal_disp_skill_range_AllField(ResourceSquare, ResourceCircle, new Color(0.54f, 0.08f, 0.08f, 0.5f) );
					}
					else
					{
						float sx = ( packedArea % 100 ) * 0.1f;
						float sizeX = Mathf.Abs( ( packedArea / 10000 ) % 100 * 0.1f );
						float sz = Mathf.Abs( ( packedArea / 100 ) % 100 * 0.1f );

						GameObject squareOb = GameObject.Instantiate(ResourceSquare) as GameObject;
						Transform squareRt = squareOb.transform;
						squareRt.parent = this._myBehavior.cachedTransform;
						squareRt.localPosition = new Vector3( -sx, 0f, 0f );
						squareRt.localScale = new Vector3( sizeX, 0f, sz );
						squareOb.renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 0.5f);
						squareOb.tag = "RangeMark";
						s_skillRangeMarker = squareRt;
					}
				}
				break;

		}

	}
	
	private void internal_disp_skill_range_ShootNormalType(GameObject ResourceSquare, GameObject ResourceCircle, float depth, float offsetx, Color col )
	{
		// Draws a strip parented to the caster, as long as the field is wide and depth deep.
		// offsetx moves it along X.
		float radiusScale = 1f;
		bool rateFlag = this._myBehavior._charaStatus.isMinimum() || this._myBehavior._charaStatus.isMaximum();
		if (rateFlag)
		{
			float baseRadius = this._myBehavior._param.statusBodyRadius;
			radiusScale = 1f / baseRadius;
		}

		GameObject squareOb = GameObject.Instantiate(ResourceSquare) as GameObject;
		Transform squareRt = squareOb.transform;
		squareRt.parent = this._myBehavior.cachedTransform;
		// For example, boxWidth 1.5, groundWidth 6 and no correction give x = -3.75 + offsetx and
		// a length of 9.
		squareRt.localPosition = new Vector3(-(GroundManager.boxWidth * (GroundManager.groundWidth - 1)) * radiusScale * 0.5f + offsetx, 0.0f, 0.0f);
		squareRt.localScale = new Vector3(GroundManager.boxWidth * (GroundManager.groundWidth) * radiusScale, 0.0f, depth * radiusScale );
		squareOb.renderer.material.color = col;
		squareOb.tag = "RangeMark";
		s_skillRangeMarker = squareRt;
	}
	
	private void internal_disp_skill_range_AllField(GameObject ResourceSquare, GameObject ResourceCircle, Color col )
	{
		// Unparented, so localPosition is a world position. For example, boxWidth 1.5, groundWidth
		// 6, boxDepth 1.5 and groundDepth 3 give center (3.75, 0, 2.25) and size (10.5, 0, 4.5).
		GameObject squareOb = GameObject.Instantiate(ResourceSquare) as GameObject;
		Transform squareRt = squareOb.transform;
		squareRt.localPosition = new Vector3(GroundManager.boxWidth * (GroundManager.groundWidth - 1 ) * 0.5f, 0f, GroundManager.boxDepth * GroundManager.groundDepth * 0.5f );
		squareRt.localScale = new Vector3( GroundManager.boxWidth * ( GroundManager.groundWidth + 1 ), 0f, GroundManager.boxDepth * GroundManager.groundDepth);
		squareOb.renderer.material.color = col;
		squareOb.tag = "RangeMark";
		s_skillRangeMarker = squareRt;
	}
	
	private void internal_disp_skill_range_area_flag(GameObject ResourceSquare, GameObject ResourceCircle, int area, int my_x, int my_z )
	{
		Transform squareRt = null;

		// makeFieldBitArea returns one bool per cell, indexed [row][column] like s_AreaMarker. The
		// loops use the grid's sizes, so the returned array has to be at least that large.
		bool[][] area_array = bhSkillUtil.makeFieldBitArea( area, my_x, my_z );
		for( int idxL = 0; idxL < s_AreaMarker.Length; idxL++ )
		{
			for( int idxG = 0; idxG < s_AreaMarker[idxL].Length; idxG++ )
			{
				// Reset before checking, so the grid ends up holding exactly the squares drawn by
				// this call. The update helper compares against it.
				s_AreaMarker[idxL][idxG] = null;
				if( area_array[idxL][idxG] == true )
				{
					GameObject squareOb = GameObject.Instantiate(ResourceSquare) as GameObject;
					squareRt = squareOb.transform;
					// GetPos takes column then row, so the indices are passed in the reverse of
					// the array order.
					squareRt.position = GroundManager.GetPos( idxG, idxL );
					squareRt.localScale = new Vector3(1.5f, 0.0f, 1.5f);
					squareOb.renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 0.5f);
					squareOb.tag = "RangeMark";
					// Kept both in the list, for destruction, and in the grid, for change
					// detection.
					s_skillRangeMarkerList.Add(squareRt);
					s_AreaMarker[idxL][idxG] = squareOb;
				}
			}
		}
	}

	private void internal_disp_skill_range_target( GameObject ResourceSquare, GameObject ResourceCircle, eCharaType target_chara_type, TARGET_TYPE target_type, int target_num, bool jobCheck, int jobparam, bool weaponCheck, long weaponflag, Color col )
	{
		// Random target types cannot be predicted, so the whole field is shown.
		if (Constants.isRandomTargetType(target_type))
		{
			internal_disp_skill_range_AllField(ResourceSquare, ResourceCircle, col);
		}
		else
		{
			Transform circleRt = null;

			bool asSub = false;
			// Asks BattleManager for the members this target type selects relative to the caster.
			// asSub comes back true in some cases and then removes the count limit.
			List<CharaBehavior> list = BattleManager.Get().GetMemberList( target_chara_type, target_type, this._myBehavior, null, out asSub );
			if (jobCheck)
			{
				// Both filters work on the list in place through ref.
				bhSkillUtil.checkJobFlag( ref list, jobparam );
			}
			if (weaponCheck)
			{
				bhSkillUtil.checkWeaponFlag( ref list, weaponflag );
			}
			if (asSub)
			{
				target_num = -1;
			}

			Vector3 scale = new Vector3(1.5f, 0, 1.5f);

			int cnt = 0;
			for (int i = 0; i < list.Count; i++)
			{
				CharaBehavior ch = list[i];
				GameObject circleOb = GameObject.Instantiate(ResourceCircle) as GameObject;
				circleRt = circleOb.transform;
				circleRt.parent = ch.cachedTransform;
				circleRt.localPosition = Vector3.zero;
				circleRt.localScale = scale;
				circleOb.renderer.material.color = col;
				circleOb.tag = "RangeMark";
				s_skillRangeMarkerList.Add(circleRt);
				// Counting starts only after a circle is made. A count of 0 or 1 therefore still
				// draws one circle, 2 out of 4 members draws 2, and a negative count draws all.
				if (!asSub && target_num >= 0)
				{
					cnt++;
					if (cnt >= target_num)
					{
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Called repeatedly after DispSkillRange to keep the indicators in step with the characters.
	/// World-space indicators are moved; indicators tied to target lists or cell masks are reused
	/// or rebuilt. Indicators parented to characters already move with them, so many types do
	/// nothing here.
	/// </summary>
	public void DispSkillRange_Update( GameObject ResourceSquare, GameObject ResourceCircle )
	{
		// Nothing was drawn, for example because DispSkillRange found no skill or the type draws
		// nothing, so there is nothing to update.
		if ( s_skillRangeMarker == null && s_skillRangeMarkerList.Count <= 0 )
		{
			return;
		}

		// ClearRangeMark, Awake and OnDestroy null this field, and after that nothing is updated.
		if (s_lastSkillUtil == null)
		{
			return;
		}

		bhSkillUtil skill_util = s_lastSkillUtil;

		switch (skill_util.SkillType)
		{
			// 設置スキルMarker
			case SKILL_TYPE.CREATE_TRAP:
			case SKILL_TYPE.CREATE_WALL:
				// Keeps the trap cell one column left of the caster's current cell.
				if (s_skillRangeMarker != null)
				{
					int gx = this._myBehavior.GroundX() - 1;
					int gz = this._myBehavior.GroundZ();
					Vector3 ve = GroundManager.GetPos(gx, gz);
					s_skillRangeMarker.position = ve;
				}
				break;

			// 後方へ移動する攻撃スキルMarker
			case SKILL_TYPE.ATTACK_HIGHJUMP:
				if (s_skillRangeMarker != null)
				{
					// Same offset and clamping as the initial ATTACK_HIGHJUMP draw.
					float param2 = (this._myBehavior._type == eCharaType.PLAYER) ? -skill_util.skillparam2 : skill_util.skillparam2;
					Transform cachedTransform = this._myBehavior.cachedTransform;
					Vector3 pos = cachedTransform.position;
					pos.x += param2;

					// 座標が範囲外補正
					float minX = GroundManager.GetPosXMin();
					float maxX = GroundManager.GetPosXMax();
					if (pos.x < minX)
					{
						pos.x = minX;
					}
					else if (pos.x > maxX)
					{
						pos.x = maxX;
					}

					s_skillRangeMarker.position = pos;
				}
				break;

			// 落下攻撃スキルMarker
			case SKILL_TYPE.FALL_AREA:
				if (s_skillRangeMarker != null)
				{
					Transform cachedTransform = this._myBehavior.cachedTransform;
					// Same offset and clamping as the initial FALL_AREA draw. The scale set then
					// is kept.
					float param3 = (this._myBehavior._type == eCharaType.PLAYER) ? -skill_util.skillparam3 : skill_util.skillparam3;
					Vector3 pos = cachedTransform.position;
					pos.x += param3;

					// 座標が範囲外補正
					float minX = GroundManager.GetPosXMin();
					float maxX = GroundManager.GetPosXMax();
					if (pos.x < minX)
					{
						pos.x = minX;
					}
					else if (pos.x > maxX)
					{
						pos.x = maxX;
					}

					s_skillRangeMarker.position = pos;
				}
				break;

			// 正面攻撃スキルMarker
			case SKILL_TYPE.SHOOT_FRONT:
				if (s_skillRangeMarker != null)
				{
					Transform cachedTransform = this._myBehavior.cachedTransform;
					// Same column placement as the initial SHOOT_FRONT draw, centered on the
					// field's Z range.
					float param2 = (this._myBehavior._type == eCharaType.PLAYER) ? -skill_util.skillparam2 : skill_util.skillparam2;
					Vector3 pos = cachedTransform.position;
					pos.x += param2;
					float minZ = GroundManager.GetPosZMin();
					float maxZ = GroundManager.GetPosZMax();
					pos.z = (minZ + maxZ) * 0.5f;
				
					// 座標が範囲外補正
					float minX = GroundManager.GetPosXMin();
					float maxX = GroundManager.GetPosXMax();
					if (pos.x < minX)
					{
						pos.x = minX;
					}
					else if (pos.x > maxX)
					{
						pos.x = maxX;
					}

					s_skillRangeMarker.position = pos;
				}
				break;

			// 破壊演出スキルMarker
			case SKILL_TYPE.ARMOR_BREAK:
				if ( s_skillRangeMarker != null )
				{
					// ARMOR_BREAK: if the caster has near enemies, puts a param3 x param4
					// rectangle on each target. With the MULTIHIT flag that is every near enemy;
					// otherwise it is the single enemy from GetTargetEnemy.
					long attackFlag = this._myBehavior._param.skillflag | this._myBehavior._param.weaponTypeAttackFlag;
					List<CharaBehavior> list = new List<CharaBehavior>();

					// 近距離にマーカーを表示していた敵がいたら、攻撃範囲に表示
					if ( this._myBehavior._nearEnemyList.Count > 0 )
					{
						if ( Constants.GetAttackFlag( attackFlag, ATTACK_FLAG.MULTIHIT ) == true )
						{
							// 多段
							for ( int i = 0; i < this._myBehavior._nearEnemyList.Count; i++ )
							{
								chUtils.Pair<CharaBehavior, float> p = this._myBehavior._nearEnemyList[i];
								CharaBehavior target = p.Chara;

								// A null entry ends the whole update and leaves every indicator
								// unchanged.
								if ( target == null )
								{
									return;
								}

								list.Add( target );
							}
						}
						else
						{
							// 単体
							CharaBehavior target = bhSkillUtil.GetTargetEnemy( this._myBehavior );

							list.Add( target );
						}
					}

					// With no targets, the existing indicators are left as they are.
					if ( list.Count > 0 )
					{
						List<Transform> newRange = new List<Transform>();

						float sx = skill_util.skillparam3;
						float sz = skill_util.skillparam4;

						for ( int idx = 0; idx < list.Count; idx++ )
						{
							CharaBehavior ch = list[idx];

							Transform squareRt = null;
							// Looks for a rectangle already parented to this enemy. There is no
							// break, so the last match is used.
							for ( int idx2 = 0; idx2 < s_skillRangeMarkerList.Count; idx2++ )
							{
								Transform marker = s_skillRangeMarkerList[ idx2 ];
								if ( marker == null )
								{
									continue;
								}
								if ( marker.gameObject == null )
								{
									continue;
								}
								if ( marker.parent == ch.cachedTransform )
								{
									squareRt = marker;
								}
							}

							if ( squareRt == null )
							{
								GameObject squareOb = GameObject.Instantiate(ResourceSquare) as GameObject;
								squareOb.renderer.material.color = new Color(0.54f, 0.08f, 0.08f, 0.5f);
								squareOb.tag = "RangeMark";
								squareRt = squareOb.transform;
								squareRt.parent = ch.cachedTransform;
							}
							else
							{
								// Taken out of the old list so the cleanup below does not destroy
								// it.
								s_skillRangeMarkerList.Remove( squareRt );
							}

							// Offset toward -X by the enemy's effective body radius, its base
							// radius times its status multiplier.
							float bodyRadius = ch._param.bodyRadius * ch._param.statusBodyRadius;
							float squareWidth = sx;
							float squareHeight = sz;

							squareRt.localPosition = new Vector3( -bodyRadius, 0f, 0f );
							squareRt.localScale = new Vector3( squareWidth, 0, squareHeight );

							newRange.Add( squareRt );
						}

						// Destroys every old list entry not reused above, then puts the new set in
						// the list. The caster's circle in s_skillRangeMarker is not affected.
						if ( s_skillRangeMarkerList.Count > 0 )
						{
							for ( int idx = 0; idx < s_skillRangeMarkerList.Count; idx++ )
							{
								Transform circleRt = s_skillRangeMarkerList[ idx ];
								if ( circleRt == null )
								{
									continue;
								}
								if ( circleRt.gameObject == null )
								{
									continue;
								}
								GameObject.Destroy( circleRt.gameObject );
							}
							s_skillRangeMarkerList.Clear();
						}
						s_skillRangeMarkerList = newRange;
					}
				}
				break;

			// 全方向攻撃演出スキルMarker
			case SKILL_TYPE.ATTACK_THROW:
				// The types from here to the next handled case need no update: their indicators
				// are parented to characters or fixed in place.
				break;

			// 回転攻撃演出スキルMarker
			case SKILL_TYPE.KNUCKLE_RUSH:
				break;

			// 範囲攻撃スキルMarker
			case SKILL_TYPE.ATTACK_AREA:
				break;

			// 直線通常攻撃スキルMarker
			case SKILL_TYPE.SHOOT_CURSE:
			case SKILL_TYPE.SHOOT_NORMAL:
				break;

			// 魔法陣スキルMarker
			case SKILL_TYPE.MAGIC_CIRCLE:
				break;

			// 連射スキルMarker
			case SKILL_TYPE.SHOOT_REPEAT:
				break;

			// 拡散スキルMarker
			case SKILL_TYPE.SHOOT_SPREAD:
				break;

			// 全体回復スキルMarker
			case SKILL_TYPE.HEAL_ALL:
			case SKILL_TYPE.SUPPORT_ALL:
			case SKILL_TYPE.SHIELD_ALL:
			case SKILL_TYPE.ADDITION_ALL:
			case SKILL_TYPE.REGENERATION_ALL:
			case SKILL_TYPE.HEAL_POWER:
			case SKILL_TYPE.HEAL_DEFENSE:
			case SKILL_TYPE.HEAL_STRENGTH:
				break;

			// ロックオン回復スキルMarker
			case SKILL_TYPE.LOCKED_SUPPORT:
			case SKILL_TYPE.LOCKED_HEAL:
				break;

			// 自身回復スキルMarker
			case SKILL_TYPE.HEAL_OWN:
			case SKILL_TYPE.SHIELD_OWN:
			case SKILL_TYPE.SUPPORT_OWN:
			case SKILL_TYPE.DAMAGED_SUPPORT:
			case SKILL_TYPE.ADDITION_OWN:
			case SKILL_TYPE.MANA_CYCLE:
				break;

			// 小回復スキルMarker
			case SKILL_TYPE.HEAL_WEAK:
				break;

			// 前方攻撃スキルMarker
			case SKILL_TYPE.ATTACK_FRONT:
				break;

			// ランダム弾スキルMarker
			case SKILL_TYPE.SHOOT_RANDOM:

			// 追尾弾スキルMarker
			case SKILL_TYPE.SHOOT_TARGET:

			// マグネット弾スキルMarker
			case SKILL_TYPE.LOCKED_MAGNET:
				break;

			// ロックオン混乱スキルMarker
			case SKILL_TYPE.LOCKED_CURSE:
				break;

			// 自身に対するスキルMarker
			case SKILL_TYPE.STEEL_GUARD:
				break;

			// 発射演出スキルMarker
			case SKILL_TYPE.SHOOT_SET:
				break;

			// 発射演出スキルMarker
			case SKILL_TYPE.SHOOT_DOUBLE:
				break;

			// 周囲攻撃演出スキルMarker
			case SKILL_TYPE.DAMAGED_ATTACK:
				break;

			// 周囲発射演出スキルMarker
			case SKILL_TYPE.DAMAGED_SHOOT:
				break;

			// 投げつけスキルMarker
			case SKILL_TYPE.BOMB_THROW:
				if (s_skillRangeMarker != null)
				{
					// Same offset and clamping as the initial BOMB_THROW draw. The radius is kept.
					float param2 = (this._myBehavior._type == eCharaType.PLAYER) ? -skill_util.skillparam2 : skill_util.skillparam2;
					Transform cachedTransform = this._myBehavior.cachedTransform;
					Vector3 pos = cachedTransform.position;
					pos.x += param2;

					// 座標が範囲外補正
					float minX = GroundManager.GetPosXMin();
					float maxX = GroundManager.GetPosXMax();
					if (pos.x < minX)
					{
						pos.x = minX;
					}
					else if (pos.x > maxX)
					{
						pos.x = maxX;
					}

					s_skillRangeMarker.position = pos;
				}
				break;

			// 対象者一人に対する混乱攻撃スキルMarker
			case SKILL_TYPE.TARGET_CURSE:
			case SKILL_TYPE.LOCKED_TARGET_CURSE:
			{
				Color col = new Color(0.54f, 0.08f, 0.08f, 0.5f);
				// Targets are re-read every call, so the circles follow changes in who is
				// selected.
				eCharaType tct = (this._myBehavior._type == eCharaType.PLAYER) ? eCharaType.ENEMY : eCharaType.PLAYER;
				internla_DispSkillRange_Update_target( ResourceSquare, ResourceCircle, tct, (TARGET_TYPE)skill_util.skillparam1, (int)skill_util.skillparam4, false, 0, false, 0, col );
			}
				break;

			case SKILL_TYPE.SUPPORT_TARGET:
			{
				Color col = new Color(0f, 0.50f, 0.00f, 0.80f);
				internla_DispSkillRange_Update_target( ResourceSquare, ResourceCircle, this._myBehavior._type, (TARGET_TYPE)skill_util.skillparam6, (int)skill_util.skillparam5, false, 0, false, 0, col );
			}
				break;

			case SKILL_TYPE.ATTACK_ALL:
				{
					// 全範囲
					int area = 0x3FFFF;

					// Recomputes the caster's clamped cell each call. The helper redraws only when
					// the resulting cell set differs.
					Transform cachedTransform = this._myBehavior.cachedTransform;
					Vector3 pos = cachedTransform.position;
					int my_x = Mathf.Clamp(GroundManager.GetGroundX(pos.x), 0, GroundManager.groundWidth-1);
					int my_z = Mathf.Clamp(GroundManager.GetGroundZ(pos.z), 0, GroundManager.groundDepth-1);
			
					Color col = new Color(0.54f, 0.08f, 0.08f, 0.5f);
					internal_DispSkillRange_Update_area_flag( ResourceSquare, ResourceCircle, area, my_x, my_z, col );
				}
				break;

			// プレイヤー位置を起点とした範囲スキルMarker
			case SKILL_TYPE.SNIPE_AREA:
				{
					// Same mask and origin as the initial SNIPE_AREA draw.
					int area = (int)skill_util.skillparam2;

					Transform cachedTransform = this._myBehavior.cachedTransform;
					Vector3 pos = cachedTransform.position;
					int my_x = Mathf.Clamp(GroundManager.GetGroundX(pos.x), 0, GroundManager.groundWidth-1);
					int my_z = Mathf.Clamp(GroundManager.GetGroundZ(pos.z), 0, GroundManager.groundDepth-1);
			
					Color col = new Color(0.54f, 0.08f, 0.08f, 0.5f);
					internal_DispSkillRange_Update_area_flag( ResourceSquare, ResourceCircle, area, my_x, my_z, col );
				}
				break;

			case SKILL_TYPE.REACTIVE_HEAL:
			{
				Color col = new Color(0f, 0.50f, 0.00f, 0.80f);
				// Same parameters as the initial REACTIVE_HEAL draw.
				internla_DispSkillRange_Update_target( ResourceSquare, ResourceCircle, this._myBehavior._type, (TARGET_TYPE)skill_util.skillparam3, -1, true, skill_util.iparam0, false, 0, col );
			}
				break;

			case SKILL_TYPE.SHIELD_TARGET:
			{
				Color col = new Color(0f, 0.50f, 0.00f, 0.80f);
				internla_DispSkillRange_Update_target( ResourceSquare, ResourceCircle, this._myBehavior._type, (TARGET_TYPE)skill_util.skillparam4, (int)skill_util.skillparam3, false, 0, false, 0, col );
			}
				break;

			case SKILL_TYPE.LOCKED_SUPPORT_TARGET:
			{
				Color col = new Color(0f, 0.50f, 0.00f, 0.80f);
				internla_DispSkillRange_Update_target( ResourceSquare, ResourceCircle, this._myBehavior._type, (TARGET_TYPE)skill_util.skillparam0, -1, true, skill_util.iparam0, false, 0, col );
			}
				break;

			case SKILL_TYPE.SUPPORT_PLUS:
			{
				Color col = new Color(0f, 0.50f, 0.00f, 0.80f);
				internla_DispSkillRange_Update_target( ResourceSquare, ResourceCircle, this._myBehavior._type, (TARGET_TYPE)skill_util.skillparam6, 1, true, skill_util.iparam0, true, skill_util.skillflag, col );
			}
				break;
		}

	}
	
	/// <summary>
	/// Redraws the cell squares only when the new mask differs from what the grid recorded last
	/// time. This avoids destroying and recreating identical squares on every call.
	/// </summary>
	private void internal_DispSkillRange_Update_area_flag( GameObject ResourceSquare, GameObject ResourceCircle, int area, int my_x, int my_z, Color col )
	{
		// 同一かどうか
		bool[][] area_array = bhSkillUtil.makeFieldBitArea( area, my_x, my_z );
		bool difFlag = false;
		for( int idxL = 0; idxL < s_AreaMarker.Length; idxL++ )
		{
			for( int idxG = 0; idxG < s_AreaMarker[idxL].Length; idxG++ )
			{
				GameObject oldSquareOb = s_AreaMarker[ idxL ][ idxG ];
		
				// A cell holding an object was drawn last time. Unity's overloaded equality also
				// treats an already destroyed object as null here.
				if ( oldSquareOb != null )
				{
					if ( area_array[ idxL ][ idxG ] == false )
					{
						difFlag = true;
					}
				}
				else
				{
					if ( area_array[ idxL ][ idxG ] == true )
					{
						difFlag = true;
					}
				}
				
				// Stops at the first mismatch, because one difference already forces a full
				// rebuild.
				if ( difFlag == true )
				{
					break;
				}
			}
			if ( difFlag == true )
			{
				break;
			}
		}

		// For example, a SNIPE_AREA caster moving one cell to the right shifts the mask and
		// triggers a rebuild, while a caster staying in its cell changes nothing.
		if ( difFlag == true )
		{
			{// 表示を消す
				// Destroys every tracked object, not only cell squares, and then redraws from the
				// new mask.
				for ( int idx = 0; idx < s_skillRangeMarkerList.Count; idx++ )
				{
					Transform circleRt = s_skillRangeMarkerList[ idx ];
					if ( circleRt == null )
					{
						continue;
					}
					if ( circleRt.gameObject == null )
					{
						continue;
					}
					GameObject.Destroy( circleRt.gameObject );
				}
				s_skillRangeMarkerList.Clear();
			}

			// 再表示
			Transform squareRt = null;

			for( int idxL = 0; idxL < s_AreaMarker.Length; idxL++ )
			{
				for( int idxG = 0; idxG < s_AreaMarker[idxL].Length; idxG++ )
				{
					// Reset as in the initial draw, so the grid matches the new squares.
					s_AreaMarker[idxL][idxG] = null;
					if( area_array[idxL][idxG] == true )
					{
						GameObject squareOb = GameObject.Instantiate(ResourceSquare) as GameObject;
						squareRt = squareOb.transform;
						squareRt.position = GroundManager.GetPos( idxG, idxL );
						squareRt.localScale = new Vector3(1.5f, 0.0f, 1.5f);
						squareOb.renderer.material.color = col;
						squareOb.tag = "RangeMark";
						s_skillRangeMarkerList.Add(squareRt);
						s_AreaMarker[idxL][idxG] = squareOb;
					}
				}
			}
		}
	}

	private void internla_DispSkillRange_Update_target( GameObject ResourceSquare, GameObject ResourceCircle, eCharaType target_chara_type, TARGET_TYPE target_type, int target_num, bool jobCheck, int jobparam, bool weaponCheck, long weaponflag, Color col )
	{
		// For random target types nothing is done, and the whole-field indicator from the initial
		// draw stays.
		if(Constants.isRandomTargetType(target_type) == false)
		{
			bool asSub = false;
			// Same query and filters as internal_disp_skill_range_target, so the same characters
			// are selected.
			List<CharaBehavior> list = BattleManager.Get().GetMemberList( target_chara_type, target_type, this._myBehavior, null, out asSub );
			if (jobCheck)
			{
				bhSkillUtil.checkJobFlag( ref list, jobparam );
			}
			if (weaponCheck)
			{
				bhSkillUtil.checkWeaponFlag( ref list, weaponflag );
			}
			if (asSub)
			{
				target_num = -1;
			}

			Vector3 scale = new Vector3(1.5f, 0, 1.5f);

			int cnt = 0;

			List<UnityEngine.Transform> newRange = new List<Transform>();

			for( int idx = 0; idx < list.Count; idx++ )
			{
				CharaBehavior chara = list[ idx ];
				bool flag = false;
				Transform circleRt = null;
				// Reuses the first circle already parented to this character instead of creating a
				// new one.
				for( int idx2 = 0; idx2 < s_skillRangeMarkerList.Count; idx2++ )
				{
					Transform old_circleRt = s_skillRangeMarkerList[ idx2 ];
					if ( old_circleRt == null )
					{
						continue;
					}
					if ( old_circleRt.gameObject == null )
					{
						continue;
					}
					if ( old_circleRt.parent == chara.cachedTransform )
					{
						flag = true;
						circleRt = old_circleRt;
						break;
					}
				}
				if ( flag == true )
				{
					// Taken out of the old list so the cleanup loop below does not destroy it.
					s_skillRangeMarkerList.Remove( circleRt );
					newRange.Add( circleRt );
				}
				else
				{
					GameObject circleOb = GameObject.Instantiate(ResourceCircle) as GameObject;
					circleRt = circleOb.transform;
					circleRt.parent = chara.cachedTransform;
					circleRt.localPosition = Vector3.zero;
					circleRt.localScale = scale;
					circleOb.renderer.material.color = col;
					circleOb.tag = "RangeMark";
					newRange.Add( circleRt );
				}

				// Same count limit as the initial draw: at most target_num circles, or all when
				// asSub is set or the count is negative.
				if ( asSub == false && target_num >= 0)
				{
					cnt++;
					if ( cnt >= target_num )
					{
						break;
					}
				}
			}

			// Whatever is left belonged to characters no longer selected, so it is destroyed.
			for ( int idx = 0; idx < s_skillRangeMarkerList.Count; idx++ )
			{
				Transform circleRt = s_skillRangeMarkerList[ idx ];
				if ( circleRt == null )
				{
					continue;
				}
				if ( circleRt.gameObject == null )
				{
					continue;
				}
				GameObject.Destroy( circleRt.gameObject );
			}

			// Replaces the list, so the next call compares against the current set.
			s_skillRangeMarkerList = newRange;
		}
	}

	/// <summary>
	/// Static, and used by both draw paths. It destroys tracked indicators and every object tagged
	/// RangeMark, which also covers untracked ones such as job-range indicators and the all-player
	/// STEEL_GUARD circles. It then resets all shared state.
	/// </summary>
	public static void ClearRangeMark()
	{
		for ( int idx = 0; idx < s_skillRangeMarkerList.Count; idx++ )
		{
			Transform circleRt = s_skillRangeMarkerList[ idx ];
			if ( circleRt == null )
			{
				continue;
			}
			if ( circleRt.gameObject == null )
			{
				continue;
			}
			GameObject.Destroy( circleRt.gameObject );
		}
		
		// The tag search catches indicators that were never put in the list or the single field.
		GameObject[] rangeObj = GameObject.FindGameObjectsWithTag("RangeMark");
		foreach (GameObject obj in rangeObj)
		{
			Destroy(obj);
		}

		// Makes sure the grid exists and matches the current ground size, so the area helpers can
		// index it after OnDestroy has nulled it.
		int groundDepth = GroundManager.groundDepth;
		int groundWidth = GroundManager.groundWidth;
		if ( s_AreaMarker == null )
		{
			s_AreaMarker = new GameObject[groundDepth][];
			for( int idx = 0; idx < s_AreaMarker.Length; idx++ )
			{
				s_AreaMarker[idx] = new GameObject[groundWidth];
			}
		}
		else if ( s_AreaMarker.Length != groundDepth || s_AreaMarker[ 0 ].Length != groundWidth )
		{
			s_AreaMarker = new GameObject[groundDepth][];
			for( int idx = 0; idx < s_AreaMarker.Length; idx++ )
			{
				s_AreaMarker[idx] = new GameObject[groundWidth];
			}
		}

		// Empties every cell so the next area comparison starts from an empty field.
		for( int idxL = 0; idxL < s_AreaMarker.Length; idxL++ )
		{
			for( int idxG = 0; idxG < s_AreaMarker[idxL].Length; idxG++ )
			{
				s_AreaMarker[idxL][idxG] = null;
			}
		}

		s_skillRangeMarker = null;
		s_skillRangeMarkerList.Clear();
		// With the skill cleared, DispSkillRange_Update does nothing until DispSkillRange runs
		// again.
		s_lastSkillUtil = null;
	}

	/// <summary>
	/// Indicators made as several objects: per-target circles and per-cell squares. Shared by all
	/// instances and replaced wholesale by the update helpers.
	/// </summary>
	static private List<Transform> s_skillRangeMarkerList = new List<Transform>();
	/// <summary>
	/// The one indicator for single-object skills. DispSkillRange_Update moves it for the
	/// world-space types.
	/// </summary>
	static private Transform s_skillRangeMarker = null;

	/// <summary>
	/// Skill chosen by the last DispSkillRange. DispSkillRange_Update reads its type and
	/// parameters.
	/// </summary>
	static private bhSkillUtil s_lastSkillUtil = null;
	/// <summary>
	/// Cell grid [row][column] holding the square drawn in each cell by the area helpers, or null.
	/// It is compared on each update to detect a changed area.
	/// </summary>
	static private GameObject[][] s_AreaMarker = null;

}
