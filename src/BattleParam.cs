/*
 * Builds and holds one character's battle parameters, for players and enemies, and recomputes
 * ability-driven stat multipliers while a battle runs. CreateByID copies master data first.
 * CreatePlayer, or CreateEnemy followed by PostCharaCreate, then layers on supporter, weapon,
 * condition and mode scaling, builds the final skill list, and calls setupAbilityFlag to fill the
 * ability bit set and the per-ability work lists. During battle, UpdateParam drives
 * update_ability, which advances each work list and folds active effects into small power-up
 * structs; GetAbilityAttack, GetAbilityDefence, GetAbilityWalkSpeed and the get*Rate methods
 * multiply those structs together with condition-checked skill factors. Skill lookups first test
 * the bit set, found by binary search with this class as comparer, and then IsEnableAbility. A
 * helper that is not a friend gets no ability bits, so every ability lookup returns nothing for
 * it.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;

/// <summary>
/// Battle用パラメータ一式＋パラメータを取り出すメソッド等を持つ
/// </summary>
public class BattleParam : IComparer<ABILITY_TYPE>
{
	/// <summary>
	/// Pairs a boss attack pattern with a use counter. makeExAttackPatternList creates one per
	/// valid pattern id with the counter at 0.
	/// </summary>
	public class BossPatternCtrl
	{
		public BattleBossPattern _pattern;
		/// <summary>
		/// Starts at 0 when created by makeExAttackPatternList; nothing in this class increments
		/// it.
		/// </summary>
		public int _useNum;
	}

	/// <summary>
	/// HP回復に関する情報を受け渡す構造体
	/// </summary>
	public struct sHealerParam
	{
		internal float _healRadius;
		internal float _healSpeed;
		internal float _healRate;
		internal long _healFlag;
		internal float _healNearRate;
		internal float _healFarRate;
		/// <summary>
		/// Bool form of cHealerParam's int flag: toStruct maps 1 to true and every other value to
		/// false, and fromStruct maps true back to 1 and false to 0.
		/// </summary>
		internal bool _healLengthFlag;
	}

	/// <summary>
	/// HP回復に関する情報を管理するクラス
	/// </summary>
	private class cHealerParam
	{
		/// <summary>
		/// Each value sits in a wrapper that stays null while the value equals its default. The
		/// matching property getter returns that default when the wrapper is null, so a wrapper
		/// object exists only once a value differs from its default.
		/// </summary>
		private MemShuffle.ParamS_float __healRadius;
		private MemShuffle.ParamS_float __healSpeed;
		private MemShuffle.ParamS_float __healRate;
		private MemShuffle.ParamS_long __healFlag;
		private MemShuffle.ParamS_float __healNearRate;
		private MemShuffle.ParamS_float __healFarRate;
		private MemShuffle.ParamS_int __healLengthFlag;

		/// <summary>
		/// Setting exactly Constants.HEALER_RADIUS discards the wrapper; any other value updates
		/// the existing wrapper or creates one. The test is exact float equality, so a computed
		/// radius that is only nearly equal keeps a wrapper.
		/// </summary>
		internal float _healRadius
		{
			get { return __healRadius != null ? __healRadius.Value : Constants.HEALER_RADIUS; }
			set
			{
				if (value == Constants.HEALER_RADIUS)
				{
					__healRadius = null;
				}
				else if (__healRadius != null)
				{
					__healRadius.Value = value;
				}
				else if (__healRadius == null)
				{
					__healRadius = new MemShuffle.ParamS_float(value);
				}
			}
		}

		internal float _healSpeed
		{
			// Default 1, so an untouched speed is neutral when initHealerParam multiplies skill
			// factors into it.
			get { return __healSpeed != null ? __healSpeed.Value : 1f; }
			set
			{
				if (value == 1f)
				{
					__healSpeed = null;
				}
				else if (__healSpeed != null)
				{
					__healSpeed.Value = value;
				}
				else if (__healSpeed == null)
				{
					__healSpeed = new MemShuffle.ParamS_float(value);
				}
			}
		}

		internal float _healRate
		{
			get { return __healRate != null ? __healRate.Value : 1f; }
			set
			{
				if (value == 1f)
				{
					__healRate = null;
				}
				else if (__healRate != null)
				{
					__healRate.Value = value;
				}
				else if (__healRate == null)
				{
					__healRate = new MemShuffle.ParamS_float(value);
				}
			}
		}

		/// <summary>
		/// Bit flags defaulting to 0; initHealerParam ORs in the flag of each StrengthHealer skill.
		/// </summary>
		internal long _healFlag
		{
			get { return __healFlag != null ? __healFlag.Value : 0L; }
			set
			{
				if (value == 0L)
				{
					__healFlag = null;
				}
				else if (__healFlag != null)
				{
					__healFlag.Value = value;
				}
				else if (__healFlag == null)
				{
					__healFlag = new MemShuffle.ParamS_long(value);
				}
			}
		}

		internal float _healNearRate
		{
			get { return __healNearRate != null ? __healNearRate.Value : 1f; }
			set
			{
				if (value == 1f)
				{
					__healNearRate = null;
				}
				else if (__healNearRate != null)
				{
					__healNearRate.Value = value;
				}
				else if (__healNearRate == null)
				{
					__healNearRate = new MemShuffle.ParamS_float(value);
				}
			}
		}

		internal float _healFarRate
		{
			get { return __healFarRate != null ? __healFarRate.Value : 1f; }
			set
			{
				if (value == 1f)
				{
					__healFarRate = null;
				}
				else if (__healFarRate != null)
				{
					__healFarRate.Value = value;
				}
				else if (__healFarRate == null)
				{
					__healFarRate = new MemShuffle.ParamS_float(value);
				}
			}
		}

		/// <summary>
		/// Stored as int 0 or 1; initHealerParam sets it to 1 when any RengeHealer skill applies.
		/// </summary>
		internal int _healLengthFlag
		{
			get { return __healLengthFlag != null ? __healLengthFlag.Value : 0; }
			set
			{
				if (value == 0)
				{
					__healLengthFlag = null;
				}
				else if (__healLengthFlag != null)
				{
					__healLengthFlag.Value = value;
				}
				else if (__healLengthFlag == null)
				{
					__healLengthFlag = new MemShuffle.ParamS_int(value);
				}
			}
		}

		/// <summary>
		/// Setting every property to its default leaves every wrapper null through the setters.
		/// </summary>
		public cHealerParam()
		{
			_healRadius = Constants.HEALER_RADIUS;
			_healSpeed = 1f;
			_healRate = 1f;
			_healFlag = 0L;
			_healNearRate = 1f;
			_healFarRate = 1f;
			_healLengthFlag = 0;
		}

		/// <summary>
		/// Returns a value-type snapshot of the current settings. Edits to the returned struct do
		/// not reach this object until they are passed back through fromStruct.
		/// </summary>
		public sHealerParam toStruct()
		{
			sHealerParam ret;
			ret._healRadius = this._healRadius;
			ret._healSpeed = this._healSpeed;
			ret._healRate = this._healRate;
			ret._healFlag = this._healFlag;
			ret._healNearRate = this._healNearRate;
			ret._healFarRate = this._healFarRate;
			switch (this._healLengthFlag)
			{
			case 0:
			default:
				ret._healLengthFlag = false;
				break;
			case 1:
				ret._healLengthFlag = true;
				break;
			}
			return ret;
		}

		/// <summary>
		/// Writes back through the setters, so any value equal to its default releases its wrapper
		/// again.
		/// </summary>
		public void fromStruct(sHealerParam param)
		{
			this._healRadius = param._healRadius;
			this._healSpeed = param._healSpeed;
			this._healRate = param._healRate;
			this._healFlag = param._healFlag;
			this._healNearRate = param._healNearRate;
			this._healFarRate = param._healFarRate;
			this._healLengthFlag = param._healLengthFlag ? 1 : 0;
		}
	}

	/// <summary>
	/// 立ち位置依存で効く能力のワークデータ
	/// </summary>
	private class cAbilityPositionWork
	{
		// 立ち位置による効果が出ているかどうかのフラグ
		internal bool _bArea = false;
		/// <summary>
		/// The Position skill. update_ability reads param0 as the area-test mode, param6 as the
		/// distance, param1 to param3 as attack, move and guard factors, param4 as the heal
		/// fraction and param5 as the heal interval.
		/// </summary>
		internal skillParameter _abilityPosition;
		/// <summary>
		/// Countdown to the next periodic heal while the character is inside the area. It is set to
		/// 0 on entry, so the first heal fires in the same update that detects entry, and to param5
		/// on exit.
		/// </summary>
		internal float _areaWaitTime;

		internal cAbilityPositionWork(skillParameter skill)
		{
			_abilityPosition = skill;
			_areaWaitTime = 0f;
		}
	}

	/// <summary>
	/// 立ち位置依存で効く能力の効果データ
	/// </summary>
	private struct sAbilityPositionPowerUpData
	{
		/// <summary>
		/// Products of param1 to param3 over every Position work currently inside its area.
		/// update_ability resets them to 1 before multiplying.
		/// </summary>
		internal float _attack;
		internal float _move;
		internal float _guard;

		/// <summary>
		/// Neutral factor 1 means no change when these values are multiplied into attack, move or
		/// guard.
		/// </summary>
		internal void init()
		{
			_attack = 1f;
			_move = 1f;
			_guard = 1f;
		}
	}

	/// <summary>
	/// 一定回数ヒット後依存で効く能力のワークデータ
	/// </summary>
	private class cAbilityHitNormalWork
	{
		// 有効かどうかのフラグ
		internal bool _bUse = false;
		// 前回使った時の攻撃回数
		internal int _attackCount = 0;
		/// <summary>
		/// Baseline hit count: the value of _nAttackNum at the last activation or expiry. The
		/// effect triggers once the counter has grown by param0 since then.
		/// </summary>
		internal skillParameter _ability;
		// 有効時間の計測
		internal float _attackWaitTime = 0f;

		/// <summary>
		/// nowAttackNum becomes the baseline, so hits counted before the work was created do not
		/// count toward activation.
		/// </summary>
		internal cAbilityHitNormalWork(skillParameter skill, int nowAttackNum)
		{
			_ability = skill;
			_attackWaitTime = 0f;
			_attackCount = nowAttackNum;
		}
	}

	/// <summary>
	/// 一定回数ヒット後依存で効く能力の効果データ
	/// </summary>
	private class sAbilityHitNormalPowerUpData
	{
		// 効果が効いているかどうかのフラグ
		internal bool _bPowerup = false;
		/// <summary>
		/// Same wrapper rule as cHealerParam: null means the value 1.
		/// </summary>
		MemShuffle.ParamS_float __attackNormal;
		MemShuffle.ParamS_float __attackSkill;
		internal float _attackNormal
		{
			get { return __attackNormal != null ? __attackNormal.Value : 1f; }
			set
			{
				if (value == 1f)
				{
					__attackNormal = null;
				}
				else if (__attackNormal != null)
				{
					__attackNormal.Value = value;
				}
				else if (__attackNormal == null)
				{
					__attackNormal = new MemShuffle.ParamS_float(value);
				}
			}
		}
		internal float _attackSkill
		{
			get { return __attackSkill != null ? __attackSkill.Value : 1f; }
			set
			{
				if (value == 1f)
				{
					__attackSkill = null;
				}
				else if (__attackSkill != null)
				{
					__attackSkill.Value = value;
				}
				else if (__attackSkill == null)
				{
					__attackSkill = new MemShuffle.ParamS_float(value);
				}
			}
		}
		internal float _move;
		internal float _guard;
		// 効果が効いている時間のうち最長の時間
		internal float _longTime = 0f;
		/// <summary>
		/// Flags of every active HitNormal skill, routed by param6 in update_ability. Value 1 goes
		/// to skill attacks, 2 goes to both, and any other value goes to normal attacks only.
		/// </summary>
		internal long _attackFlagNormal;
		internal long _attackFlagSkill;

		/// <summary>
		/// Resets to neutral factors and clears the power-up flag, longest time and both flag sets
		/// before each update pass.
		/// </summary>
		internal void init()
		{
			_bPowerup = false;
			_attackNormal = 1f;
			_attackSkill = 1f;
			_move = 1f;
			_guard = 1f;
			_longTime = 0f;
			_attackFlagNormal = 0L;
			_attackFlagSkill = 0L;
		}
	}

	/// <summary>
	/// 一定回数ヒット後増加依存で効く能力のワークデータ
	/// </summary>
	private class cAbilityHitNormalPlusWork
	{
		// 有効かどうかのフラグ
		internal bool _bUse = false;
		// 前回使った時の攻撃回数
		internal int _attackCount = 0;
		internal skillParameter _ability;
		// 有効時間の計測
		internal float _attackWaitTime = 0f;

		/// <summary>
		/// Running sums of param1 to param4 multiplied by the number of new hits since activation.
		/// initSumValue zeroes them when the effect expires or restarts.
		/// </summary>
		internal float _sum_attackNormal = 0;
		internal float _sum_attackSkill = 0;
		internal float _sum_move = 0;
		internal float _sum_guard = 0;

		/// <summary>
		/// The baseline is the counter chosen by param0: total, normal-only or skill-only hits.
		/// </summary>
		internal cAbilityHitNormalPlusWork(skillParameter skill, int nowAttackNum)
		{
			_ability = skill;
			_attackWaitTime = 0f;
			_attackCount = nowAttackNum;

			initSumValue();
		}

		internal void initSumValue()
		{
			_sum_attackNormal = 0f;
			_sum_attackSkill = 0f;
			_sum_move = 0f;
			_sum_guard = 0f;
		}
	}

	/// <summary>
	/// 一定回数ヒット後増加依存で効く能力の効果データ
	/// </summary>
	private class sAbilityHitNormalPlusPowerUpData
	{
		// 効果が効いているかどうかのフラグ
		internal bool _bPowerup = false;
		MemShuffle.ParamS_float __attackNormal;
		MemShuffle.ParamS_float __attackSkill;
		internal float _attackNormal
		{
			get { return __attackNormal != null ? __attackNormal.Value : 1f; }
			set
			{
				if (value == 1f)
				{
					__attackNormal = null;
				}
				else if (__attackNormal != null)
				{
					__attackNormal.Value = value;
				}
				else if (__attackNormal == null)
				{
					__attackNormal = new MemShuffle.ParamS_float(value);
				}
			}
		}
		internal float _attackSkill
		{
			get { return __attackSkill != null ? __attackSkill.Value : 1f; }
			set
			{
				if (value == 1f)
				{
					__attackSkill = null;
				}
				else if (__attackSkill != null)
				{
					__attackSkill.Value = value;
				}
				else if (__attackSkill == null)
				{
					__attackSkill = new MemShuffle.ParamS_float(value);
				}
			}
		}
		/// <summary>
		/// Plain floats, unlike the attack fields. Move adds sums to 1, while guard subtracts them
		/// from 1.
		/// </summary>
		internal float _move;
		internal float _guard;
		// 効果が効いている時間のうち最長の時間
		internal float _longTime = 0f;

		/// <summary>
		/// Resets every factor to 1 and clears the flag and longest time before each pass.
		/// </summary>
		internal void init()
		{
			_bPowerup = false;
			_attackNormal = 1f;
			_attackSkill = 1f;
			_move = 1f;
			_guard = 1f;
			_longTime = 0f;
		}

		/// <summary>
		/// Clamps attack and move to the range 0 to 2, and guard to the range 0.5 to 2. For
		/// example, 1 plus attack sums of 0.8 and 0.5 gives 2.3, which is clipped to 2; guard 1
		/// minus 0.7 gives 0.3, which is raised to 0.5.
		/// </summary>
		internal void clipSumValue()
		{
			//attack
			if (_attackNormal > 2.0f)
			{
				_attackNormal = 2.0f;
			}
			else if (_attackNormal < 0.0f)
			{
				_attackNormal = 0.0f;
			}

			if (_attackSkill > 2.0f)
			{
				_attackSkill = 2.0f;
			}
			else if (_attackSkill < 0.0f)
			{
				_attackSkill = 0.0f;
			}

			//move
			if (_move > 2.0f)
			{
				_move = 2.0f;
			}
			else if (_move < 0.0f)
			{
				_move = 0.0f;
			}

			//guard 下げる方向に限り0.5以下にはならない
			if (_guard < 0.5f)
			{
				_guard = 0.5f;
			}
			else if (_guard > 2.0f)
			{
				_guard = 2.0f;
			}
		}
	}

	/// <summary>
	/// 一定回数ガード後依存で効く能力のワークデータ
	/// </summary>
	private class cAbilityGuardUpWork
	{
		// 有効かどうかのフラグ
		internal bool _bUse = false;
		// 前回使った時のガード回数
		internal int _guardCount = 0;
		/// <summary>
		/// The GuardUp skill. param0 is the required guard count, param1 to param4 are the factors,
		/// param5 is the duration, iParam0 is the attacker job filter and param6 holds the
		/// guard-type bits.
		/// </summary>
		internal skillParameter _ability;
		// 有効時間の計測
		internal float _guardWaitTime = 0f;
		// 現在のガードカウント
		internal int _nGuardNum = 0;

		/// <summary>
		/// Both counters start at the owner's current total. incGuardNum increments _nGuardNum for
		/// each qualifying guard, and update_ability compares it with the _guardCount baseline.
		/// </summary>
		internal cAbilityGuardUpWork(skillParameter skill, int nowGuardNum)
		{
			_ability = skill;
			_guardWaitTime = 0f;
			_guardCount = nowGuardNum;
			_nGuardNum = nowGuardNum;
		}
	}

	/// <summary>
	/// 一定回数ガード後依存で効く能力の効果データ
	/// </summary>
	private struct sAbilityGuardUpPowerUpData
	{
		internal float _attackNormal;
		internal float _attackSkill;
		internal float _move;
		internal float _guard;

		/// <summary>
		/// Resets to neutral factor 1 before active GuardUp works multiply in.
		/// </summary>
		internal void init()
		{
			_attackNormal = 1f;
			_attackSkill = 1f;
			_move = 1f;
			_guard = 1f;
		}
	}

	/// <summary>
	/// 生存判定依存で効く能力のワークデータ
	/// </summary>
	private class cAbilityCharaCountWork
	{
		// 有効かどうかのフラグ
		internal bool _bUse = false;

		/// <summary>
		/// When true, members with a smaller x position than this character are counted; when
		/// false, members with a larger x position are counted.
		/// </summary>
		internal bool _bCountFront;
		internal eIfEnum _kIf;
		internal enum eIfEnum
		{
			kUp,
			kEq,
			kDn
		};
		internal skillParameter _ability;
		// 生存をカウントするジョブ
		internal int _CountJob = 0;

		internal bool _bHeal;
		internal float _healTime = 0;

		internal cAbilityCharaCountWork(skillParameter skill)
		{
			_ability = skill;

			// param6 picks the side and comparison. 0 and any unlisted value count smaller-x
			// members with an at-least test; 1 counts larger-x members with an at-least test; 2
			// and 3 use an at-most test; 4 and 5 use an exact-match test.
			int _CountPos = (int)(_ability.param6);
			switch (_CountPos)
			{
			case 0:
			default:
				_bCountFront = true;
				_kIf = eIfEnum.kUp;
				break;
			case 1:
				_bCountFront = false;
				_kIf = eIfEnum.kUp;
				break;
			case 2:
				_bCountFront = true;
				_kIf = eIfEnum.kDn;
				break;
			case 3:
				_bCountFront = false;
				_kIf = eIfEnum.kDn;
				break;
			case 4:
				_bCountFront = true;
				_kIf = eIfEnum.kEq;
				break;
			case 5:
				_bCountFront = false;
				_kIf = eIfEnum.kEq;
				break;
			}

			// Job filter for counted members; 0 counts every job, and any other value is checked
			// with Constants.GetJobFlag.
			_CountJob = _ability.iParam0;

			// Periodic healing is enabled only when param4 is non-zero; param5 is the interval
			// between heals.
			_bHeal = Mathf.Abs(skill.param4) > float.Epsilon ? true : false;
			_healTime = skill.param5;
		}
	}

	/// <summary>
	/// 生存判定依存で効く能力の効果データ
	/// </summary>
	private struct sAbilityCharaCountPowerUpData
	{
		internal float _attackNormal;
		internal float _move;
		internal float _guard;

		internal void init()
		{
			_attackNormal = 1f;
			_move = 1f;
			_guard = 1f;
		}
	}

	/// <summary>
	/// 武器強化能力のワークデータ
	/// </summary>
	private class cAbilityStrengthWeaponWork
	{
		internal skillParameter _ability;
		/// <summary>
		/// Countdown to the next heal pulse, reloaded from param6. setupAbilityFlag creates this
		/// work only when param5, the flat heal amount, is positive.
		/// </summary>
		internal float _timer;
	}

	/// <summary>
	/// 状態異常の数依存で効く能力のワークデータ
	/// </summary>
	private class cAbilityStateCountWork
	{
		internal skillParameter _ability;

		/// <summary>
		/// Which side's members are checked for bad states, resolved from param0 relative to the
		/// owner's type.
		/// </summary>
		internal eCharaType _Charatype;
		internal cAbilityStateCountWork(skillParameter skill, eCharaType chara_type)
		{
			_ability = skill;
			// With a null skill the constructor returns early, leaving _Charatype at its default
			// enum value.
			if (_ability == null) return;

			//0:自分
			//1:敵キャラ
			//2:味方キャラ
			int _CountType = (int)_ability.param0;

			_Charatype = TargetCharaCountType(chara_type, _CountType);
		}

		/// <summary>
		/// Maps param0 to a side relative to the owner. For a PLAYER owner, 0 gives PLAYER, 1 gives
		/// ENEMY and 2 gives ALL. For any other owner, 0 gives ENEMY, 1 gives PLAYER and 2 gives
		/// ALL. Unlisted values behave like 0.
		/// </summary>
		static internal eCharaType TargetCharaCountType(eCharaType chara_type, int count_type)
		{
			eCharaType target_type = eCharaType.ALL;

			if (chara_type == eCharaType.PLAYER)
			{
				switch (count_type)
				{
				case 0:
				default:
					target_type = eCharaType.PLAYER;
					break;
				case 1:
					target_type = eCharaType.ENEMY;
					break;
				case 2:
					target_type = eCharaType.ALL;
					break;
				}
			}
			else
			{
				switch (count_type)
				{
				case 0:
				default:
					target_type = eCharaType.ENEMY;
					break;
				case 1:
					target_type = eCharaType.PLAYER;
					break;
				case 2:
					target_type = eCharaType.ALL;
					break;
				}
			}

			return target_type;
		}
	}

	/// <summary>
	/// Attack, move and guard factors built from the number of characters with a bad state. They
	/// are recomputed on staggered updates and held between those updates.
	/// </summary>
	private struct sAbilityStateCountPowerUpData
	{
		internal float _attackNormal;
		internal float _move;
		internal float _guard;

		internal void init()
		{
			_attackNormal = 1f;
			_move = 1f;
			_guard = 1f;
		}

		/// <summary>
		/// Same clamp as clipSumValue: attack and move stay within 0 to 2, and guard within 0.5 to
		/// 2.
		/// </summary>
		internal void clipValue()
		{
			//attack
			if (_attackNormal > 2.0f)
			{
				_attackNormal = 2.0f;
			}
			else if (_attackNormal < 0.0f)
			{
				_attackNormal = 0.0f;
			}

			//move
			if (_move > 2.0f)
			{
				_move = 2.0f;
			}
			else if (_move < 0.0f)
			{
				_move = 0.0f;
			}

			//guard 下げる方向に限り0.5以下にはならない
			if (_guard < 0.5f)
			{
				_guard = 0.5f;
			}
			else if (_guard > 2.0f)
			{
				_guard = 2.0f;
			}
		}
	}

	/// <summary>
	/// _timer starts at 0, so the first battle update already triggers a heal check; later checks
	/// come every param2 seconds.
	/// </summary>
	private class cAbilityStateCountHealWork
	{
		internal skillParameter _ability;
		internal eCharaType _Charatype;
		internal float _timer;
		/// <summary>
		/// Side resolution is shared with cAbilityStateCountWork, so param0 uses the same 0, 1, 2
		/// meaning here.
		/// </summary>
		internal cAbilityStateCountHealWork(skillParameter skill, eCharaType chara_type)
		{
			_ability = skill;
			if (_ability == null) return;

			//0:自分
			//1:敵キャラ
			//2:味方キャラ
			int _CountType = (int)_ability.param0;

			_Charatype = cAbilityStateCountWork.TargetCharaCountType(chara_type, _CountType);
		}
	}

	/// <summary>
	/// _timer accumulates time spent outside attack modes. The two bonuses grow by param0 and
	/// param1 for each full param3-second cycle and stay within 0 to param2.
	/// </summary>
	private class cAbilityChargeAttackWork
	{
		internal skillParameter _ability;
		internal float _timer;
		internal float _attackNormal;
		internal float _attackSkill;

		/// <summary>
		/// Starts with no charge, so the power-up data stays at 1 until a full cycle passes.
		/// </summary>
		internal cAbilityChargeAttackWork(skillParameter skill)
		{
			_ability = skill;
			_timer = 0f;
			_attackNormal = 0f;
			_attackSkill = 0f;
		}
	}

	/// <summary>
	/// Two instances are used. _abilityChargeAttackData holds the values applied to attacks; the
	/// Temp copy tracks in-progress totals and the aura effect objects while charging.
	/// </summary>
	private struct sAbilityChargeAttackPowerUpData
	{
		internal bool _bAttack;
		internal eBehaviorMode _mode;
		internal float _attackNormal;
		internal float _attackSkill;

		internal GameObject _chargeEff;
		internal GameObject _chargeMaxEff;

		/// <summary>
		/// Resets only the rates and mode. _bAttack and the effect references are left untouched,
		/// which is why setupAbilityFlag clears _bAttack separately and why aura objects survive
		/// the per-frame init.
		/// </summary>
		internal void init()
		{
			_attackNormal = 1f;
			_attackSkill = 1f;
			_mode = eBehaviorMode.Base;
		}
	}

	/// <summary>
	/// State of one running mana-cycle job skill, filled by startManaCycle and advanced by
	/// update_ManaCycle and deathEnemy.
	/// </summary>
	private class cSkillManaCycleWork
	{
		// スキルによるシステム
		internal bhSkillUtil _skillUtil;
		// 割合
		internal float _atk;
		/// <summary>
		/// _atk, _def and _mov multiply into attack, damage-guard and move while the cycle is
		/// active; _def below 1 counts as a buff.
		/// </summary>
		internal float _def;
		internal float _mov;
		/// <summary>
		/// _timerB is elapsed time and _timerBCount is the total duration. A duration of 0 or less
		/// means the cycle ends only once the kill target is met.
		/// </summary>
		internal float _timerB;
		internal float _timerBCount;
		// 継続ダメージ
		internal int _damage;
		internal int _heal;
		// 敵を倒した判定
		internal int _EnemyCount;
		/// <summary>
		/// Kills needed. _ManaNum1 is the mana produced when the target is met, and _ManaNum0 the
		/// mana produced when time runs out first.
		/// </summary>
		internal int _EnemyCountMax;
		internal int _ManaNum0;
		internal int _ManaNum1;
		internal int _EnemyJob;
		// ダメージのインターバル
		internal float _timerD;

		/// <summary>
		/// When set, the cycle is in a closing phase that lasts _SkillFinishTime seconds before the
		/// work is dropped.
		/// </summary>
		internal bool _SkillFinish;
		internal float _SkillFinishTimeCount;
		internal float _SkillFinishTime;
	}

	/// <summary>
	/// ヘルパーかどうか
	/// </summary>
	internal bool isHelper = false;
	/// <summary>
	/// ヘルパーが味方かどうか
	/// </summary>
	internal bool isFriend = false;
	/// <summary>
	/// ヘルパーかつプレイヤの場合に有効（True:ＮＰＣの演出を行うパーティ、False:プレイヤが使用するパーティ）
	/// </summary>
	internal bool isSPHelper = false;
	/// <summary>
	/// レイドボスかどうか
	/// </summary>
	internal bool isRaidBoss = false;

	/// <summary>
	/// basic
	/// </summary>
	// カード固有ID
	private MemShuffle.ParamS_long _cardIndex = new MemShuffle.ParamS_long(-1L);
	// 名前
	private MemShuffle.ParamS_string _dispName = new MemShuffle.ParamS_string(string.Empty);
	// サポーターのCID
	private MemShuffle.ParamS_int _supporterCID = new MemShuffle.ParamS_int(0);
	// ID
	private MemShuffle.ParamS_int _cid = new MemShuffle.ParamS_int(0);
	// lv
	private MemShuffle.ParamS_int _lv;
	// HP最大値
	private MemShuffle.ParamS_int _hpMax = new MemShuffle.ParamS_int(0);
	// 1/HP最大値
	private MemShuffle.ParamS_float _invhpMax = new MemShuffle.ParamS_float(0);
	// HP
	private MemShuffle.ParamS_int _hp = new MemShuffle.ParamS_int(0);
	// 通常攻撃力
	private MemShuffle.ParamS_int _normalAtk = new MemShuffle.ParamS_int(0);
	// スキル攻撃力
	private MemShuffle.ParamS_int _skillAtk = new MemShuffle.ParamS_int(0);
	// 武器攻撃力
	private MemShuffle.ParamS_int _weaponAtk;
	// 武器回復量
	private MemShuffle.ParamS_int _weaponHeal;
	// 武器回復範囲
	private MemShuffle.ParamS_float _weaponHealArea;
	// 武器ＨＰ追加値
	private MemShuffle.ParamS_int _weaponHP;
	// 武器連撃確率
	private MemShuffle.ParamS_float _weaponContAtk;
	// 武器スキル確率
	private MemShuffle.ParamS_float _weaponSkillAtk;
	// 武器移動速度
	private MemShuffle.ParamS_float _weaponMove;
	// 武器移動重さ
	private MemShuffle.ParamS_float _weaponWeight;
	// 武器物理防御力
	private MemShuffle.ParamS_float _weaponPhysical;
	// 武器魔法防御力
	private MemShuffle.ParamS_float _weaponMagical;
	// 武器状態異常防御力
	private MemShuffle.ParamS_float _weaponBadStatus;
	// 武器spフラグ
	private MemShuffle.ParamS_long _weaponFlag = new MemShuffle.ParamS_long(0L);
	// HPフラグ(bit0(0:低下はしない,1:低下する) , bit1(0:回復停止は解除できる,1:回復停止は解除されない))
	private MemShuffle.ParamS_int _hpflag = new MemShuffle.ParamS_int(0);
	// ジョブタイプ 0～
	private MemShuffle.ParamS_int _jobType = new MemShuffle.ParamS_int(0);
	// 移動タイプ 0～
	private MemShuffle.ParamS_int _moveType = new MemShuffle.ParamS_int(0);
	// 戦闘タイプ 0～
	private MemShuffle.ParamS_int _battleType = new MemShuffle.ParamS_int(0);
	// 性別 0=男 / 1=女 / 2=その他
	private MemShuffle.ParamS_int _genderType = new MemShuffle.ParamS_int(0);
	// 攻撃モーション間隔(攻撃間にかかる時間に影響する)
	private MemShuffle.ParamS_float _attackSpeed = new MemShuffle.ParamS_float(0);
	// 該当エネミーの移動距離に影響する
	private MemShuffle.ParamS_float _moveSpeed = new MemShuffle.ParamS_float(0);
	// フィールドでの移動速度
	private MemShuffle.ParamS_float _fieldMoveSpeed = new MemShuffle.ParamS_float(1.0f);
	// 遠距離キャラ弾速調整値
	private MemShuffle.ParamS_float _shotSpeed = new MemShuffle.ParamS_float(0);

	/// <summary>
	/// battle
	/// </summary>
	// 初回のAUTO
	private MemShuffle.ParamS_float _firstautoSkill;
	// 初回のダメージ開始からのＳＰ増加
	private MemShuffle.ParamS_int _firstdamageautoSkill;

	// 立ち状態からＳＰ増加
	private MemShuffle.ParamS_float _autoSkill = new MemShuffle.ParamS_float(0);
	// ダメージを受けた時のＳＰ増加
	private MemShuffle.ParamS_int _damageautoSkill;
	// クリティカル率
	private MemShuffle.ParamS_float _criticalRate = new MemShuffle.ParamS_float(0);
	// ガード率
	private MemShuffle.ParamS_float _guardRate = new MemShuffle.ParamS_float(0);
	// ガードボーナス
	private MemShuffle.ParamS_int _guardBonus = new MemShuffle.ParamS_int(0);
	// 体の半径
	private MemShuffle.ParamS_float _bodyRadius = new MemShuffle.ParamS_float(0);
	// 攻撃範囲
	private MemShuffle.ParamS_float _attackRadius = new MemShuffle.ParamS_float(0);
	// 攻撃フラグ
	private MemShuffle.ParamS_long _attackFlag = new MemShuffle.ParamS_long(0L);
	// 武器種による攻撃フラグ
	private MemShuffle.ParamS_long _weaponTypeAttackFlag = new MemShuffle.ParamS_long(0L);
	// 弱点フラグ
	private MemShuffle.ParamS_int _weakFlag = new MemShuffle.ParamS_int(0);
	// 物理防御
	private MemShuffle.ParamS_float _defphysics = new MemShuffle.ParamS_float(0);
	// 魔法防御
	private MemShuffle.ParamS_float _defmagic = new MemShuffle.ParamS_float(0);
	// ＳＰ使用時の減少値
	private MemShuffle.ParamS_int _skillCost;
	// 必殺技時に使用するパラメタ
	private MemShuffle.ParamS_float _skillparam0;
	private MemShuffle.ParamS_float _skillparam1;
	private MemShuffle.ParamS_float _skillparam2;
	private MemShuffle.ParamS_float _skillparam3;
	private MemShuffle.ParamS_float _skillparam4;
	private MemShuffle.ParamS_float _skillparam5;
	private MemShuffle.ParamS_float _skillparam6;
	private MemShuffle.ParamS_long _skillflag;
	private MemShuffle.ParamS_int _iparam0;
	private MemShuffle.ParamS_string _skillText;

	// 攻撃系パターン
	private MemShuffle.ParamS_int _pattern0;
	private MemShuffle.ParamS_int _pattern1;
	private MemShuffle.ParamS_int _pattern2;
	private MemShuffle.ParamS_int _pattern3;
	private MemShuffle.ParamS_int _pattern4;
	private MemShuffle.ParamS_int _pattern5;
	private MemShuffle.ParamS_int _pattern6;
	private MemShuffle.ParamS_int _pattern7;
	private MemShuffle.ParamS_int _pattern8;
	/// <summary>
	/// Boss pattern controllers. makeExAttackPatternList replaces this with a new list built from
	/// pattern0 to pattern8.
	/// </summary>
	private List<BossPatternCtrl> _listPattern = new List<BossPatternCtrl>();

	// 攻撃可能なスキル
	private skillParameter[] _listSkill = new skillParameter[0];
	// バフ付きの戦闘パラメータ
	internal CharaStatus charaStat;

	/// <summary>
	/// Weapon skill with an ability, set during CreatePlayer or CreateEnemy. CreateByID resets it
	/// to null.
	/// </summary>
	private skillParameter _WeaponSkillParam;
	private weaponParameter _weaponParameter;
	private MemShuffle.ParamS_int _weaponID = new MemShuffle.ParamS_int(0);
	private MemShuffle.ParamS_int _weaponLV = new MemShuffle.ParamS_int(0);
	private MemShuffle.ParamS_string _modelName = new MemShuffle.ParamS_string(string.Empty);
	private MemShuffle.ParamS_int _motionID = new MemShuffle.ParamS_int(0);
	private MemShuffle.ParamS_int _effectFlag;

	// 必殺技時に使用するデータ（spmotname）
	private MemShuffle.ParamS_string _SPMotionName;
	private MemShuffle.ParamS_string _SPChargeMotionName;
	private MemShuffle.ParamS_float _SPChargeTime;

	// 遠距離キャラで発射するモーション秒数
	private MemShuffle.ParamS_float _revision = new MemShuffle.ParamS_float(1.0f);
	// 遠距離キャラで発射するクリティカルモーション秒数
	private MemShuffle.ParamS_float _CRIrevision = new MemShuffle.ParamS_float(1.0f);
	// 遠距離キャラの発射するパーティクル数
	private MemShuffle.ParamS_int _atknumber = new MemShuffle.ParamS_int(1);
	// 遠距離キャラの発射するクリティカルパーティクル数
	private MemShuffle.ParamS_int _CRInumber = new MemShuffle.ParamS_int(1);
	// 特殊機能を管理するためのフラグ
	private MemShuffle.ParamS_long _Aparam;
	// UIで表示するゲージ位置を設定
	private float _gaugeoffset;

	private MemShuffle.ParamS_float _skillAtkRate = new MemShuffle.ParamS_float(0);
	private MemShuffle.ParamS_float _skillMovRate = new MemShuffle.ParamS_float(0);
	private MemShuffle.ParamS_float _skillDefRate = new MemShuffle.ParamS_float(0);

	//ストーリークエストによる攻撃力増加
	private MemShuffle.ParamS_float _chainStoryAtk;

	private MemShuffle.ParamS_float _statusAtk;
	private MemShuffle.ParamS_float _statusMov;
	private MemShuffle.ParamS_float _statusDef;

	private MemShuffle.ParamS_float _statusBodyRadius;
	private MemShuffle.ParamS_float _statusAtkRadius;

	/// <summary>
	/// Set by CreateByID. StateCount works use it to resolve which side to count.
	/// </summary>
	private eCharaType _CharaType;

	/// <summary>
	/// Shield state. CreateByID sets it from the weapon kinds for SHIELD-job characters and clears
	/// it for everyone else.
	/// </summary>
	private bool _bUseShield;
	private bool _bHaveShield;
	private int _nShieldLife = 1;
	private int _nShieldNodeIndex = -1;

	/// <summary>
	/// 形態変化時の自動ダメージ回数
	/// </summary>
	private MemShuffle.ParamS_int _damageAutoCount;

	/// <summary>
	/// エネセットに設定される強さレート
	/// </summary>
	private MemShuffle.ParamS_float _EnesetRate;

	/// <summary>
	/// One bit per entry of Constants.ABILITY_TYPE_ENUM_ARRAY. Indices come from
	/// Array.BinarySearch, so that array must be sorted ascending by int value for lookups to find
	/// their entries.
	/// </summary>
	private System.Collections.BitArray _abilityHaveFlag = new System.Collections.BitArray(Constants.ABILITY_TYPE_ENUM_ARRAY.Length);

	/// <summary>
	/// Subsets of _listSkill whose ability types feed attack, walk speed and defence.
	/// setupAbilityFlag fills them so the per-hit getters scan fewer skills.
	/// </summary>
	private skillParameter[] _listSkill_AbilityAttackUp = new skillParameter[0];
	private skillParameter[] _listSkill_AbilityMoveUp = new skillParameter[0];
	private skillParameter[] _listSkill_AbilityDefenceUp = new skillParameter[0];

	/// <summary>
	/// Cached results of GetAbilityAttack and GetAbilityDefence with no target, refreshed by
	/// UpdateParam on staggered updates and read by the isAbility*PowerUp checks.
	/// </summary>
	private float _AbilityAttackValue = 1f;
	private float _AbilityDefenceValue = 1f;

	/// <summary>
	/// Battle-condition factors, neutral by default. CreatePlayer overwrites them only when this
	/// card index is in the condition list.
	/// </summary>
	private float _condition_attack = 1f;
	private float _condition_defphysics = 1f;
	private float _condition_defmagic = 1f;
	private float _condition_movspeed = 1f;
	private float _condition_hp = 1f;
	private float _conquest_attack = 1f;
	private float _condition_critical = 0f;
	/// <summary>
	/// True when any battle-condition factor favours this character; isBattleConditionUp returns
	/// it.
	/// </summary>
	private bool _bBattleConditionPowerup = false;

	/// <summary>
	/// Weapon-derived guard bonus and critical rate. CreatePlayer adds them onto guardBonus and
	/// criticalRate after calc_weaponPowerup.
	/// </summary>
	private MemShuffle.ParamS_int _weaponGuardBonus = new MemShuffle.ParamS_int(0);
	private MemShuffle.ParamS_float _weaponCriticalRate = new MemShuffle.ParamS_float(0f);
	private MemShuffle.ParamS_int _atvSkillID = new MemShuffle.ParamS_int(0);              // バトル開始時にオートスキルで使用するスキルのＩＤ

	// 立ち位置による効果が出る能力のワーク
	private List<cAbilityPositionWork> _abilityPositionList = new List<cAbilityPositionWork>();
	/// <summary>
	/// Each ability family below pairs a list of per-skill work objects with one struct or class of
	/// combined factors that update_ability rebuilds.
	/// </summary>
	private sAbilityPositionPowerUpData _abilityPositionData = new sAbilityPositionPowerUpData();

	// ヒット後効果が出る能力のワーク
	private List<cAbilityHitNormalWork> _abilityHitNormalList = new List<cAbilityHitNormalWork>();
	private sAbilityHitNormalPowerUpData _abilityHitNormalData = new sAbilityHitNormalPowerUpData();

	// ヒット後効果が出る能力（増加）のワーク
	private List<cAbilityHitNormalPlusWork> _abilityHitNormalPlusList = new List<cAbilityHitNormalPlusWork>();
	private sAbilityHitNormalPlusPowerUpData _abilityHitNormalPlusData = new sAbilityHitNormalPlusPowerUpData();

	// ガード後効果が出る能力のワーク
	private List<cAbilityGuardUpWork> _abilityGuardUpList = new List<cAbilityGuardUpWork>();
	private sAbilityGuardUpPowerUpData _abilityGuardUpData = new sAbilityGuardUpPowerUpData();

	// 生存判定後効果が出る能力のワーク
	private List<cAbilityCharaCountWork> _abilityCharaCountList = new List<cAbilityCharaCountWork>();
	private sAbilityCharaCountPowerUpData _abilityCharaCountData = new sAbilityCharaCountPowerUpData();

	// 武器強化能力の処理用データ
	private List<cAbilityStrengthWeaponWork> _abilityStrengthWeaponList;

	// 状態異常判定後の効果が出る能力のワーク
	private List<cAbilityStateCountWork> _abilityStateCountList;
	private sAbilityStateCountPowerUpData _abilityStateCountData = new sAbilityStateCountPowerUpData();

	// 状態異常の時に回復する能力のワーク
	private List<cAbilityStateCountHealWork> _abilityStateCountHealList;

	// 溜め攻撃が出来る能力のワーク
	private List<cAbilityChargeAttackWork> _abilityChargeAttackList;
	private sAbilityChargeAttackPowerUpData _abilityChargeAttackData = new sAbilityChargeAttackPowerUpData();
	/// <summary>
	/// In-progress charge totals and aura effects. calcAbilityChargeAttack moves the totals into
	/// _abilityChargeAttackData when an attack is released.
	/// </summary>
	private sAbilityChargeAttackPowerUpData _abilityChargeAttackDataTemp = new sAbilityChargeAttackPowerUpData();

	// ジョブスキルで発動する、マナに呼応してステータスを上げる処理のワーク
	private cSkillManaCycleWork _skillManaCycle = null;

	// HP回復に関する情報を管理するクラス
	private cHealerParam _healerParam = new cHealerParam();

	// 現在の更新回数
	internal int _nUpdateCount = 0;

	/// <summary>
	/// Must be set before battle updates: update_ability, UpdateParam, startManaCycle and the heal
	/// paths dereference it without a null check.
	/// </summary>
	private CharaBehavior _myCharaBehavior;

	// 攻撃回数カウンター（CharaBehaviorからのみ。任意の回数のヒット後、攻撃力上げて…を作るため）
	private int _nAttackNum;
	/// <summary>
	/// Split hit counters. incAttackNum increments _nSkillAttackNum for skill damage and
	/// _nNomalAttackNum for all other damage, alongside the total _nAttackNum.
	/// </summary>
	private int _nNomalAttackNum;
	private int _nSkillAttackNum;

	// ガード回数カウンター（BattleManagerからのみ。任意の回数のガード後、攻撃力上げて…を作るため）
	private int _nGuardNum;

	/// <summary>
	/// Shared scratch list for member queries. Each user clears it before filling and after use, so
	/// two users cannot hold its contents at the same time.
	/// </summary>
	private List<CharaBehavior> _listMemberListBuf = new List<CharaBehavior>(8);

	// キャラデータ
	private charaParameter _CharaParameter;

	/// <summary>
	/// The skill rate getters return 0 when no wrapper exists, so the rates must be set to 1 here
	/// to be neutral multipliers. chainStoryAtk is set to its own default of 1, which leaves it
	/// without a wrapper.
	/// </summary>
	public BattleParam()
	{
		skillAtkRate = 1.0f;
		skillMovRate = 1.0f;
		skillDefRate = 1.0f;

		chainStoryAtk = 1.0f;
		
		inv_hpMax = 0.0f;
	}
	
	/// <summary>
	/// Orders ability types by their underlying int. It is passed to Array.BinarySearch, so lookups
	/// in Constants.ABILITY_TYPE_ENUM_ARRAY follow numeric order.
	/// </summary>
	public int Compare(ABILITY_TYPE x, ABILITY_TYPE y)
	{
		return ((int)x).CompareTo((int)y);
	}

	#region accessors

	/// <summary>
	/// Plain accessors over wrappers created at declaration; unlike the nullable ones below, they
	/// never fall back to a default.
	/// </summary>
	internal long cardIndex { get { return _cardIndex.Value; } set { _cardIndex.Value = value; } }
	internal string dispName { get { return _dispName.Value; } set { _dispName.Value = value; } }
	internal int supporterCID { get { return _supporterCID.Value; } set { _supporterCID.Value = value; } }

	internal int cid { get { return _cid.Value; } set { _cid.Value = value; } }
	/// <summary>
	/// Level uses the nullable-wrapper rule: 0 drops the wrapper and reads back as 0.
	/// </summary>
	internal int lv
	{
		get { return _lv != null ? _lv.Value : 0; }
		set
		{
			if (value == 0)
			{
				_lv = null;
			}
			else if (_lv != null)
			{
				_lv.Value = value;
			}
			else if (_lv == null)
			{
				_lv = new MemShuffle.ParamS_int(value);
			}
		}
	}
	internal int hpMax { get { return _hpMax.Value; } set { _hpMax.Value = value; } }
	internal float inv_hpMax { get { return _invhpMax.Value; } set { _invhpMax.Value = value; } }
	internal int hp { get { return _hp.Value; } set { _hp.Value = value; } }
	internal int normalAtk { get { return _normalAtk.Value; } set { _normalAtk.Value = value; } }
	internal int skillAtk { get { return _skillAtk.Value; } set { _skillAtk.Value = value; } }
	internal int weaponAtk
	{
		// The weapon stat properties all use the same rule with default 0, so calc_weaponPowerup
		// zeroing them releases their wrappers.
		get { return _weaponAtk != null ? _weaponAtk.Value : 0; }
		set
		{
			if (value == 0)
			{
				_weaponAtk = null;
			}
			else if (_weaponAtk != null)
			{
				_weaponAtk.Value = value;
			}
			else if (_weaponAtk == null)
			{
				_weaponAtk = new MemShuffle.ParamS_int(value);
			}
		}
	}
	internal int weaponHeal
	{
		get { return _weaponHeal != null ? _weaponHeal.Value : 0; }
		set
		{
			if (value == 0)
			{
				_weaponHeal = null;
			}
			else if (_weaponHeal != null)
			{
				_weaponHeal.Value = value;
			}
			else if (_weaponHeal == null)
			{
				_weaponHeal = new MemShuffle.ParamS_int(value);
			}
		}
	}
	internal float weaponHealArea
	{
		get { return _weaponHealArea != null ? _weaponHealArea.Value : 0f; }
		set
		{
			if (value == 0f)
			{
				_weaponHealArea = null;
			}
			else if (_weaponHealArea != null)
			{
				_weaponHealArea.Value = value;
			}
			else if (_weaponHealArea == null)
			{
				_weaponHealArea = new MemShuffle.ParamS_float(value);
			}
		}
	}
	internal int weaponHP
	{
		get { return _weaponHP != null ? _weaponHP.Value : 0; }
		set
		{
			if (value == 0)
			{
				_weaponHP = null;
			}
			else if (_weaponHP != null)
			{
				_weaponHP.Value = value;
			}
			else if (_weaponHP == null)
			{
				_weaponHP = new MemShuffle.ParamS_int(value);
			}
		}
	}
	internal float weaponContAtk
	{
		get { return _weaponContAtk != null ? _weaponContAtk.Value : 0f; }
		set
		{
			if (value == 0f)
			{
				_weaponContAtk = null;
			}
			else if (_weaponContAtk != null)
			{
				_weaponContAtk.Value = value;
			}
			else if (_weaponContAtk == null)
			{
				_weaponContAtk = new MemShuffle.ParamS_float(value);
			}
		}
	}
	internal float weaponSkillAtk
	{
		get { return _weaponSkillAtk != null ? _weaponSkillAtk.Value : 0f; }
		set
		{
			if (value == 0f)
			{
				_weaponSkillAtk = null;
			}
			else if (_weaponSkillAtk != null)
			{
				_weaponSkillAtk.Value = value;
			}
			else if (_weaponSkillAtk == null)
			{
				_weaponSkillAtk = new MemShuffle.ParamS_float(value);
			}
		}
	}
	internal float weaponMove
	{
		get { return _weaponMove != null ? _weaponMove.Value : 0f; }
		set
		{
			if (value == 0f)
			{
				_weaponMove = null;
			}
			else if (_weaponMove != null)
			{
				_weaponMove.Value = value;
			}
			else if (_weaponMove == null)
			{
				_weaponMove = new MemShuffle.ParamS_float(value);
			}
		}
	}
	internal float weaponWeight
	{
		get { return _weaponWeight != null ? _weaponWeight.Value : 0f; }
		set
		{
			if (value == 0f)
			{
				_weaponWeight = null;
			}
			else if (_weaponWeight != null)
			{
				_weaponWeight.Value = value;
			}
			else if (_weaponWeight == null)
			{
				_weaponWeight = new MemShuffle.ParamS_float(value);
			}
		}
	}
	internal float weaponPhysical
	{
		get { return _weaponPhysical != null ? _weaponPhysical.Value : 0f; }
		set
		{
			if (value == 0f)
			{
				_weaponPhysical = null;
			}
			else if (_weaponPhysical != null)
			{
				_weaponPhysical.Value = value;
			}
			else if (_weaponPhysical == null)
			{
				_weaponPhysical = new MemShuffle.ParamS_float(value);
			}
		}
	}
	internal float weaponMagical
	{
		get { return _weaponMagical != null ? _weaponMagical.Value : 0f; }
		set
		{
			if (value == 0f)
			{
				_weaponMagical = null;
			}
			else if (_weaponMagical != null)
			{
				_weaponMagical.Value = value;
			}
			else if (_weaponMagical == null)
			{
				_weaponMagical = new MemShuffle.ParamS_float(value);
			}
		}
	}
	internal float weaponBadStatus
	{
		get { return _weaponBadStatus != null ? _weaponBadStatus.Value : 0f; }
		set
		{
			if (value == 0f)
			{
				_weaponBadStatus = null;
			}
			else if (_weaponBadStatus != null)
			{
				_weaponBadStatus.Value = value;
			}
			else if (_weaponBadStatus == null)
			{
				_weaponBadStatus = new MemShuffle.ParamS_float(value);
			}
		}
	}
	internal long weaponFlag { get { return _weaponFlag.Value; } set { _weaponFlag.Value = value; } }
	internal int hpflag { get { return _hpflag.Value; } set { _hpflag.Value = value; } }

	/// <summary>
	/// Enum-typed views stored as ints; a cast on each access converts in both directions.
	/// </summary>
	internal JOB_TYPE jobType { get { return (JOB_TYPE)_jobType.Value; } set { _jobType.Value = (int)value; } }
	internal MOVE_TYPE moveType { get { return (MOVE_TYPE)_moveType.Value; } set { _moveType.Value = (int)value; } }
	internal BATTLE_TYPE battleType { get { return (BATTLE_TYPE)_battleType.Value; } set { _battleType.Value = (int)value; } }
	internal GENDER_TYPE genderType { get { return (GENDER_TYPE)_genderType.Value; } set { _genderType.Value = (int)value; } }

	internal float attackSpeed { get { return _attackSpeed.Value; } set { _attackSpeed.Value = value; } }
	internal float moveSpeed { get { return _moveSpeed.Value; } set { _moveSpeed.Value = value; } }
	/// <summary>
	/// Multiplies into GetAbilityWalkSpeed; CreateByID resets it to 1.
	/// </summary>
	public float fieldMoveSpeed { get { return _fieldMoveSpeed.Value; } set { _fieldMoveSpeed.Value = value; } }
	internal float shotSpeed { get { return _shotSpeed.Value; } set { _shotSpeed.Value = value; } }

	internal float firstautoSkill
	{
		get { return _firstautoSkill != null ? _firstautoSkill.Value : 0f; }
		set
		{
			if (value == 0f)
			{
				_firstautoSkill = null;
			}
			else if (_firstautoSkill != null)
			{
				_firstautoSkill.Value = value;
			}
			else if (_firstautoSkill == null)
			{
				_firstautoSkill = new MemShuffle.ParamS_float(value);
			}
		}
	}
	internal float autoSkill
	{
		get { return _autoSkill != null ? _autoSkill.Value : 0f; }
		set
		{
			if (value == 0f)
			{
				_autoSkill = null;
			}
			else if (_autoSkill != null)
			{
				_autoSkill.Value = value;
			}
			else if (_autoSkill == null)
			{
				_autoSkill = new MemShuffle.ParamS_float(value);
			}
		}
	}
	internal int firstdamageautoSkill
	{
		get { return _firstdamageautoSkill != null ? _firstdamageautoSkill.Value : 0; }
		set
		{
			if (value == 0)
			{
				_firstdamageautoSkill = null;
			}
			else if (_firstdamageautoSkill != null)
			{
				_firstdamageautoSkill.Value = value;
			}
			else if (_firstdamageautoSkill == null)
			{
				_firstdamageautoSkill = new MemShuffle.ParamS_int(value);
			}
		}
	}
	internal int damageautoSkill
	{
		get { return _damageautoSkill != null ? _damageautoSkill.Value : 0; }
		set
		{
			if (value == 0)
			{
				_damageautoSkill = null;
			}
			else if (_damageautoSkill != null)
			{
				_damageautoSkill.Value = value;
			}
			else if (_damageautoSkill == null)
			{
				_damageautoSkill = new MemShuffle.ParamS_int(value);
			}
		}
	}
	internal float criticalRate { get { return _criticalRate.Value; } set { _criticalRate.Value = value; } }
	internal float guardRate { get { return _guardRate.Value; } set { _guardRate.Value = value; } }
	internal int guardBonus { get { return _guardBonus.Value; } set { _guardBonus.Value = value; } }
	internal float bodyRadius { get { return _bodyRadius.Value; } set { _bodyRadius.Value = value; } }
	internal float attackRadius { get { return _attackRadius.Value; } set { _attackRadius.Value = value; } }
	internal long attackFlag { get { return _attackFlag.Value; } set { _attackFlag.Value = value; } }
	internal long weaponTypeAttackFlag { get { return _weaponTypeAttackFlag.Value; } set { _weaponTypeAttackFlag.Value = value; } }
	internal int weakFlag { get { return _weakFlag.Value; } set { _weakFlag.Value = value; } }

	internal float defphysics { get { return _defphysics.Value; } set { _defphysics.Value = value; } }
	internal float defmagic { get { return _defmagic.Value; } set { _defmagic.Value = value; } }

	internal int atvSkillID { get { return _atvSkillID.Value; } set { _atvSkillID.Value = value; } }

	/// <summary>
	/// SP cost defaults to 0 when unset. ability_upskilling lowers it with a floor of 1.
	/// </summary>
	internal int skillCost { get { return _skillCost != null ? _skillCost.Value : 0; } set {
			if (value == 0)
			{
				_skillCost = null;
			}
			else if (_skillCost != null)
			{
				_skillCost.Value = value;
			}
			else if (_skillCost == null)
			{
				_skillCost = new MemShuffle.ParamS_int(value);
			}
		} }
	internal float skillparam0 { get { return _skillparam0 != null ? _skillparam0.Value : 0f; } set {
			if (value == 0f)
			{
				_skillparam0 = null;
			}
			else if (_skillparam0 != null)
			{
				_skillparam0.Value = value;
			}
			else if (_skillparam0 == null)
			{
				_skillparam0 = new MemShuffle.ParamS_float(value);
			}
		} }
	internal float skillparam1
	{
		get { return _skillparam1 != null ? _skillparam1.Value : 0f; }
		set
		{
			if (value == 0f)
			{
				_skillparam1 = null;
			}
			else if (_skillparam1 != null)
			{
				_skillparam1.Value = value;
			}
			else if (_skillparam1 == null)
			{
				_skillparam1 = new MemShuffle.ParamS_float(value);
			}
		}
	}
	internal float skillparam2
	{
		get { return _skillparam2 != null ? _skillparam2.Value : 0f; }
		set
		{
			if (value == 0f)
			{
				_skillparam2 = null;
			}
			else if (_skillparam2 != null)
			{
				_skillparam2.Value = value;
			}
			else if (_skillparam2 == null)
			{
				_skillparam2 = new MemShuffle.ParamS_float(value);
			}
		}
	}
	internal float skillparam3
	{
		get { return _skillparam3 != null ? _skillparam3.Value : 0f; }
		set
		{
			if (value == 0f)
			{
				_skillparam3 = null;
			}
			else if (_skillparam3 != null)
			{
				_skillparam3.Value = value;
			}
			else if (_skillparam3 == null)
			{
				_skillparam3 = new MemShuffle.ParamS_float(value);
			}
		}
	}
	internal float skillparam4
	{
		get { return _skillparam4 != null ? _skillparam4.Value : 0f; }
		set
		{
			if (value == 0f)
			{
				_skillparam4 = null;
			}
			else if (_skillparam4 != null)
			{
				_skillparam4.Value = value;
			}
			else if (_skillparam4 == null)
			{
				_skillparam4 = new MemShuffle.ParamS_float(value);
			}
		}
	}
	internal float skillparam5
	{
		get { return _skillparam5 != null ? _skillparam5.Value : 0f; }
		set
		{
			if (value == 0f)
			{
				_skillparam5 = null;
			}
			else if (_skillparam5 != null)
			{
				_skillparam5.Value = value;
			}
			else if (_skillparam5 == null)
			{
				_skillparam5 = new MemShuffle.ParamS_float(value);
			}
		}
	}
	internal float skillparam6
	{
		get { return _skillparam6 != null ? _skillparam6.Value : 0f; }
		set
		{
			if (value == 0f)
			{
				_skillparam6 = null;
			}
			else if (_skillparam6 != null)
			{
				_skillparam6.Value = value;
			}
			else if (_skillparam6 == null)
			{
				_skillparam6 = new MemShuffle.ParamS_float(value);
			}
		}
	}
	internal long skillflag
	{
		get { return _skillflag != null ? _skillflag.Value : 0L; }
		set
		{
			if (value == 0L)
			{
				_skillflag = null;
			}
			else if (_skillflag != null)
			{
				_skillflag.Value = value;
			}
			else if (_skillflag == null)
			{
				_skillflag = new MemShuffle.ParamS_long(value);
			}
		}
	}
	internal int iparam0
	{
		get { return _iparam0 != null ? _iparam0.Value : 0; }
		set
		{
			if (value == 0)
			{
				_iparam0 = null;
			}
			else if (_iparam0 != null)
			{
				_iparam0.Value = value;
			}
			else if (_iparam0 == null)
			{
				_iparam0 = new MemShuffle.ParamS_int(value);
			}
		}
	}
	/// <summary>
	/// Null or empty input drops the wrapper, and the getter then returns string.Empty, never null.
	/// </summary>
	internal string skillText
	{
		get { return _skillText != null ? _skillText.Value : string.Empty; }
		set
		{
			if (value == null || value.Length == 0)
			{
				_skillText = null;
			}
			else if (_skillText != null)
			{
				_skillText.Value = value;
			}
			else if (_skillText == null)
			{
				_skillText = new MemShuffle.ParamS_string(value);
			}
		}
	}

	internal int pattern0
	{
		get { return _pattern0 != null ? _pattern0.Value : 0; }
		set
		{
			if (value == 0)
			{
				_pattern0 = null;
			}
			else if (_pattern0 != null)
			{
				_pattern0.Value = value;
			}
			else if (_pattern0 == null)
			{
				_pattern0 = new MemShuffle.ParamS_int(value);
			}
		}
	}
	internal int pattern1
	{
		get { return _pattern1 != null ? _pattern1.Value : 0; }
		set
		{
			if (value == 0)
			{
				_pattern1 = null;
			}
			else if (_pattern1 != null)
			{
				_pattern1.Value = value;
			}
			else if (_pattern1 == null)
			{
				_pattern1 = new MemShuffle.ParamS_int(value);
			}
		}
	}
	internal int pattern2
	{
		get { return _pattern2 != null ? _pattern2.Value : 0; }
		set
		{
			if (value == 0)
			{
				_pattern2 = null;
			}
			else if (_pattern2 != null)
			{
				_pattern2.Value = value;
			}
			else if (_pattern2 == null)
			{
				_pattern2 = new MemShuffle.ParamS_int(value);
			}
		}
	}
	internal int pattern3
	{
		get { return _pattern3 != null ? _pattern3.Value : 0; }
		set
		{
			if (value == 0)
			{
				_pattern3 = null;
			}
			else if (_pattern3 != null)
			{
				_pattern3.Value = value;
			}
			else if (_pattern3 == null)
			{
				_pattern3 = new MemShuffle.ParamS_int(value);
			}
		}
	}
	internal int pattern4
	{
		get { return _pattern4 != null ? _pattern4.Value : 0; }
		set
		{
			if (value == 0)
			{
				_pattern4 = null;
			}
			else if (_pattern4 != null)
			{
				_pattern4.Value = value;
			}
			else if (_pattern4 == null)
			{
				_pattern4 = new MemShuffle.ParamS_int(value);
			}
		}
	}
	internal int pattern5
	{
		get { return _pattern5 != null ? _pattern5.Value : 0; }
		set
		{
			if (value == 0)
			{
				_pattern5 = null;
			}
			else if (_pattern5 != null)
			{
				_pattern5.Value = value;
			}
			else if (_pattern5 == null)
			{
				_pattern5 = new MemShuffle.ParamS_int(value);
			}
		}
	}
	internal int pattern6
	{
		get { return _pattern6 != null ? _pattern6.Value : 0; }
		set
		{
			if (value == 0)
			{
				_pattern6 = null;
			}
			else if (_pattern6 != null)
			{
				_pattern6.Value = value;
			}
			else if (_pattern6 == null)
			{
				_pattern6 = new MemShuffle.ParamS_int(value);
			}
		}
	}
	internal int pattern7
	{
		get { return _pattern7 != null ? _pattern7.Value : 0; }
		set
		{
			if (value == 0)
			{
				_pattern7 = null;
			}
			else if (_pattern7 != null)
			{
				_pattern7.Value = value;
			}
			else if (_pattern7 == null)
			{
				_pattern7 = new MemShuffle.ParamS_int(value);
			}
		}
	}
	internal int pattern8
	{
		get { return _pattern8 != null ? _pattern8.Value : 0; }
		set
		{
			if (value == 0)
			{
				_pattern8 = null;
			}
			else if (_pattern8 != null)
			{
				_pattern8.Value = value;
			}
			else if (_pattern8 == null)
			{
				_pattern8 = new MemShuffle.ParamS_int(value);
			}
		}
	}
	/// <summary>
	/// Returns the live list, not a copy, so changes made by callers affect this object.
	/// </summary>
	internal List<BossPatternCtrl> getListPattern()
	{
		return _listPattern;
	}
	/// <summary>
	/// The argument must not be the list returned by getListPattern: Clear runs first, so passing
	/// that list would leave it empty.
	/// </summary>
	internal void setListPattern(List<BossPatternCtrl> list)
	{
		_listPattern.Clear();

		for (int i = 0; i < list.Count; i++)
		{
			BossPatternCtrl pattern = list[i];

			_listPattern.Add(pattern);
		}
	}

	internal skillParameter[] getListSkill()
	{
		return _listSkill;
	}
	/// <summary>
	/// Null becomes an empty array; otherwise the array is copied element by element, so later
	/// changes to the caller's array do not affect _listSkill.
	/// </summary>
	internal void setListSkill(skillParameter[] list)
	{
		if (list == null)
		{
			_listSkill = new skillParameter[0]; 
		}
		else
		{
			_listSkill = new skillParameter[list.Length];
			for (int i = 0; i < list.Length; ++i)
			{
				_listSkill[i] = list[i];
			}
		}
	}

	internal skillParameter WeaponSkillParam { get { return _WeaponSkillParam; } set { _WeaponSkillParam = value; } }
	internal weaponParameter WeaponParam { get { return _weaponParameter; } set { _weaponParameter = value; } }
	internal int weaponID { get { return _weaponID.Value; } set { _weaponID.Value = value; } }
	internal int weaponLV { get { return _weaponLV.Value; } set { _weaponLV.Value = value; } }
	internal string modelName { get { return _modelName.Value; } set { _modelName.Value = value; } }
	internal int motionID { get { return _motionID.Value; } set { _motionID.Value = value; } }
	internal int effectFlag { get { return _effectFlag != null ? _effectFlag.Value : 0; } set {
			if (value == 0)
			{
				_effectFlag = null;
			}
			else if (_effectFlag != null)
			{
				_effectFlag.Value = value;
			}
			else if (_effectFlag == null)
			{
				_effectFlag = new MemShuffle.ParamS_int(value);
			}
		} }

	internal string SPMotionName
	{
		get { return _SPMotionName != null ? _SPMotionName.Value : string.Empty; }
		set
		{
			if (value == null || value.Length == 0)
			{
				_SPMotionName = null;
			}
			else if (_SPMotionName != null)
			{
				_SPMotionName.Value = value;
			}
			else if (_SPMotionName == null)
			{
				_SPMotionName = new MemShuffle.ParamS_string(value);
			}
		}
	}

	internal string SPChargeMotionName
	{
		get { return _SPChargeMotionName != null ? _SPChargeMotionName.Value : string.Empty; }
		set
		{
			if (value == null || value.Length == 0)
			{
				_SPChargeMotionName = null;
			}
			else if (_SPChargeMotionName != null)
			{
				_SPChargeMotionName.Value = value;
			}
			else if (_SPChargeMotionName == null)
			{
				_SPChargeMotionName = new MemShuffle.ParamS_string(value);
			}
		} 
	}

	internal float SPChargeTime
	{
		get { return _SPChargeTime != null ? _SPChargeTime.Value : 0f; }
		set
		{
			if (value == 0f)
			{
				_SPChargeTime = null;
			}
			else if (_SPChargeTime != null)
			{
				_SPChargeTime.Value = value;
			}
			else if (_SPChargeTime == null)
			{
				_SPChargeTime = new MemShuffle.ParamS_float(value);
			}
		}
	}

	internal long Aparam
	{
		get { return _Aparam != null ? _Aparam.Value : 0L; }
		set
		{
			if (value == 0L)
			{
				_Aparam = null;
			}
			else if (_Aparam != null)
			{
				_Aparam.Value = value;
			}
			else if (_Aparam == null)
			{
				_Aparam = new MemShuffle.ParamS_long(value);
			}
		}
	}
	internal float revision { get { return _revision.Value; } set { _revision.Value = value; } }
	internal float CRIrevision { get { return _CRIrevision.Value; } set { _CRIrevision.Value = value; } }
	internal int atknumber { get { return _atknumber.Value; } set { _atknumber.Value = value; } }
	internal int CRInumber { get { return _CRInumber.Value; } set { _CRInumber.Value = value; } }
	/// <summary>
	/// Unwrapped plain float, copied from charaParameter.hp_offset by CreateByID.
	/// </summary>
	internal float gaugeoffset { get { return _gaugeoffset; } set { _gaugeoffset = value; } }

	internal float skillAtkRate
	{
		// Defaults to 0 when unset, not 1. The constructor sets 1 so the rate starts neutral, and
		// AddSkillBonus keeps it between 0.5 and 2.
		get { return _skillAtkRate != null ? _skillAtkRate.Value : 0f; }
		set
		{
			if (value == 0f)
			{
				_skillAtkRate = null;
			}
			else if (_skillAtkRate != null)
			{
				_skillAtkRate.Value = value;
			}
			else if (_skillAtkRate == null)
			{
				_skillAtkRate = new MemShuffle.ParamS_float(value);
			}
		}
	}
	internal float skillMovRate
	{
		get { return _skillMovRate != null ? _skillMovRate.Value : 0f; }
		set
		{
			if (value == 0f)
			{
				_skillMovRate = null;
			}
			else if (_skillMovRate != null)
			{
				_skillMovRate.Value = value;
			}
			else if (_skillMovRate == null)
			{
				_skillMovRate = new MemShuffle.ParamS_float(value);
			}
		}
	}
	internal float skillDefRate
	{
		get { return _skillDefRate != null ? _skillDefRate.Value : 0f; }
		set
		{
			if (value == 0f)
			{
				_skillDefRate = null;
			}
			else if (_skillDefRate != null)
			{
				_skillDefRate.Value = value;
			}
			else if (_skillDefRate == null)
			{
				_skillDefRate = new MemShuffle.ParamS_float(value);
			}
		}
	}
	internal float chainStoryAtk
	{
		// Default 1. CreatePlayer sets 1.5 when the card is tied to the last played story quest.
		get { return _chainStoryAtk != null ? _chainStoryAtk.Value : 1f; }
		set
		{
			if (value == 1f)
			{
				_chainStoryAtk = null;
			}
			else if (_chainStoryAtk != null)
			{
				_chainStoryAtk.Value = value;
			}
			else if (_chainStoryAtk == null)
			{
				_chainStoryAtk = new MemShuffle.ParamS_float(value);
			}
		} 
	}

	internal float statusAtk
	{
		// statusAtk, statusMov and statusDef default to 1. statusAtk and statusDef multiply into
		// GetAbilityAttack and GetAbilityDefence.
		get { return _statusAtk != null ? _statusAtk.Value : 1f; }
		set
		{
			if (value == 1f)
			{
				_statusAtk = null;
			}
			else if (_statusAtk != null)
			{
				_statusAtk.Value = value;
			}
			else if (_statusAtk == null)
			{
				_statusAtk = new MemShuffle.ParamS_float(value);
			}
		}
	}
	internal float statusMov
	{
		get { return _statusMov != null ? _statusMov.Value : 1f; }
		set
		{
			if (value == 1f)
			{
				_statusMov = null;
			}
			else if (_statusMov != null)
			{
				_statusMov.Value = value;
			}
			else if (_statusMov == null)
			{
				_statusMov = new MemShuffle.ParamS_float(value);
			}
		}
	}
	internal float statusDef
	{
		get { return _statusDef != null ? _statusDef.Value : 1f; }
		set
		{
			if (value == 1f)
			{
				_statusDef = null;
			}
			else if (_statusDef != null)
			{
				_statusDef.Value = value;
			}
			else if (_statusDef == null)
			{
				_statusDef = new MemShuffle.ParamS_float(value);
			}
		}
	}

	internal float statusBodyRadius
	{
		get { return _statusBodyRadius != null ? _statusBodyRadius.Value : 1f; }
		set
		{
			if (value == 1f)
			{
				_statusBodyRadius = null;
			}
			else if (_statusBodyRadius != null)
			{
				_statusBodyRadius.Value = value;
			}
			else if (_statusBodyRadius == null)
			{
				_statusBodyRadius = new MemShuffle.ParamS_float(value);
			}
		}
	}
	internal float statusAtkRadius
	{
		get { return _statusAtkRadius != null ? _statusAtkRadius.Value : 1f; }
		set
		{
			if (value == 1f)
			{
				_statusAtkRadius = null;
			}
			else if (_statusAtkRadius != null)
			{
				_statusAtkRadius.Value = value;
			}
			else if (_statusAtkRadius == null)
			{
				_statusAtkRadius = new MemShuffle.ParamS_float(value);
			}
		}
	}

	internal int weaponGuardBonus
	{
		get { return _weaponGuardBonus.Value; }
		set { _weaponGuardBonus.Value = value; }
	}
	internal float weaponCriticalRate
	{
		get { return _weaponCriticalRate.Value; }
		set { _weaponCriticalRate.Value = value; }
	}

	internal bool UseShield
	{
		get { return _bUseShield; }
		set { _bUseShield = value; }
	}

	internal bool HaveShield
	{
		get { return _bHaveShield; }
		set { _bHaveShield = value; }
	}

	internal int ShieldLife
	{
		get { return _nShieldLife; }
		set { _nShieldLife = value; }
	}

	internal int ShieldNodeIndex
	{
		get { return _nShieldNodeIndex; }
		set { _nShieldNodeIndex = value; }
	}

	internal int damageAutoCount
	{
		get { return _damageAutoCount != null ? _damageAutoCount.Value : 0; }
		set
		{
			if (value == 0)
			{
				_damageAutoCount = null;
			}
			else if (_damageAutoCount != null)
			{
				_damageAutoCount.Value = value;
			}
			else if (_damageAutoCount == null)
			{
				_damageAutoCount = new MemShuffle.ParamS_int(value);
			}
		}
	}

	internal float EnesetRate
	{
		// Enemy strength rate from the battle rule, default 1; CreateEnemy stores the value it
		// applies.
		get { return _EnesetRate != null ? _EnesetRate.Value : 1f; }
		set
		{
			if (value == 1f)
			{
				_EnesetRate = null;
			}
			else if (_EnesetRate != null)
			{
				_EnesetRate.Value = value;
			}
			else if (_EnesetRate == null)
			{
				_EnesetRate = new MemShuffle.ParamS_float(value);
			}
		}
	}

	internal CharaBehavior myCharaBehavior
	{
		get { return _myCharaBehavior; }
		set { _myCharaBehavior = value; }
	}
	#endregion
	
	/// <summary>
	/// Each hit raises the total and exactly one of the split counters. HitNormal works read the
	/// total; HitNormalPlus works pick a counter from their param0.
	/// </summary>
	internal void incAttackNum(eDamageType damageType)
	{
		_nAttackNum++;

		if (damageType == eDamageType.Skill)
		{
			_nSkillAttackNum++;
		}
		else
		{
			_nNomalAttackNum++;
		}
	}

	/// <summary>
	/// The owner's total always rises. A GuardUp work's own counter rises only when an attacker is
	/// given, the attacker's job passes the iParam0 filter (0 allows every job), and the guard is
	/// kGuard or its type bit is set in param6.
	/// </summary>
	internal void incGuardNum(CharaBehavior attacker, eGuardType type)
	{
		_nGuardNum++;

		if (attacker != null && _abilityGuardUpList.Count > 0)
		{
			JOB_TYPE atk_jobType = attacker._param.jobType;
			for (int i = 0; i < _abilityGuardUpList.Count; i++)
			{
				cAbilityGuardUpWork work = _abilityGuardUpList[i];

				int jobFlag = work._ability.iParam0;
				if (jobFlag == 0 || (Constants.GetJobFlag(jobFlag, atk_jobType)))
				{
					bool bCount = false;
					if (type == eGuardType.kGuard)
					{
						bCount = true;
					}
					else
					{
						// A guard type whose int value is n counts when bit n of (int)param6 is
						// set; for example, n = 2 requires (int)param6 & 4 to be non-zero.
						int GuardBitFlag = (int)(work._ability.param6);
						if ((GuardBitFlag & (1 << (int)type)) != 0)
						{
							bCount = true;
						}
					}

					if (bCount == true)
					{
						work._nGuardNum++;
					}
				}
			}
		}
	}

	/// <summary>
	/// Reuses any existing work object, so starting a new cycle while one runs replaces its
	/// settings and restarts its timers and kill count.
	/// </summary>
	internal void startManaCycle(bhSkillUtil skill)
	{
		if (_skillManaCycle == null)
		{
			_skillManaCycle = new cSkillManaCycleWork();
		}

		_skillManaCycle._SkillFinish = false;

		_skillManaCycle._skillUtil = skill;

		_skillManaCycle._atk = skill.skillparam1;
		_skillManaCycle._def = skill.skillparam2;
		_skillManaCycle._mov = skill.skillparam3;

		_skillManaCycle._timerB = 0f;
		_skillManaCycle._timerBCount = skill.skillparam4;

		//param5(下3桁 倒す敵の数、千の位・万の位 生成するマナの数)
		int param5 = (int)skill.skillparam5;

		// param5 packs three values. For example, 21005 gives a kill target of 5, _ManaNum1 = 21 %
		// 10 = 1 and _ManaNum0 = 2 % 10 = 2.
		int EnemyBeat = param5 % 1000;

		_skillManaCycle._EnemyCount = 0;
		_skillManaCycle._EnemyCountMax = EnemyBeat;
		_skillManaCycle._ManaNum1 = ((int)(param5 / 1000)) % 10;
		_skillManaCycle._ManaNum0 = ((int)(param5 / 10000)) % 10;

		//param6(負の値:HP最大値に対する継続ダメージの割合、正の値:HP最大値に対する継続回復の割合)
		float hpmax = hpMax;
		float param6 = skill.skillparam6;
		// Negative param6 becomes periodic damage and positive param6 periodic healing, as a share
		// of hpMax. For example, hpMax 4000 and param6 -0.25 give a damage tick of 1000 and no
		// heal.
		_skillManaCycle._damage = (int)(hpmax * (param6 < 0f ? -param6 : 0f));
		_skillManaCycle._heal = (int)(hpmax * (param6 > 0f ? param6 : 0f));

		_skillManaCycle._EnemyJob = skill.iparam0;

		_skillManaCycle._timerD = 5f; //開始後5秒でダメージが来る

		// Dereferences _myCharaBehavior, so the behaviour must be linked before the skill starts.
		_myCharaBehavior._statusGage.startManaCycle(_skillManaCycle._EnemyCountMax); //gage

		//状態の表示
		bool bPowerUp = false;
		bool bPowerDown = false;
		// Attack above 1 counts as a buff and below 1 as a debuff; defence is the reverse, since
		// _def multiplies damage taken.
		if (_skillManaCycle._atk > 1f)
		{
			bPowerUp = true;
			//バフ(攻撃力up)
			_myCharaBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.AttackUp, false);
		}
		else if (_skillManaCycle._atk < 1f)
		{
			bPowerDown = true;
		}

		if (_skillManaCycle._def < 1f)
		{
			bPowerUp = true;
			//バフ(防御力up)
			_myCharaBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.GuardUp, false);
		}
		else if (_skillManaCycle._def > 1f)
		{
			bPowerDown = true;
		}

		// Any existing child with the same name is destroyed first, so at most one power-up effect
		// stays attached to the character.
		if (bPowerUp)
		{
			Transform t = _myCharaBehavior.cachedTransform.FindChild("BtEffect_SP_PowerUp");
			if (t != null)
			{
				UnityEngine.Object.Destroy(t.gameObject);
				t = null;
			}
			t = BattleEffectManager.Get().SetParticleSystem(false, "Prefab/BtEffect_SP_PowerUp", _myCharaBehavior.cachedTransform.position + GroundManager.GetOffsetEffect(), _myCharaBehavior._bodyTransform.localScale);

			if (t != null)
			{
				t.name = "BtEffect_SP_PowerUp";
				t.parent = _myCharaBehavior.cachedTransform;
			}
		}

		if (bPowerDown)
		{
			Transform t = _myCharaBehavior.cachedTransform.FindChild("BtEffect_SP_PowerDown");
			if (t != null)
			{
				UnityEngine.Object.Destroy(t.gameObject);
				t = null;
			}
			t = BattleEffectManager.Get().SetParticleSystem(false, "Prefab/BtEffect_SP_PowerDown", _myCharaBehavior.cachedTransform.position + GroundManager.GetOffsetEffect(), _myCharaBehavior._bodyTransform.localScale);

			if (t != null)
			{
				t.name = "BtEffect_SP_PowerDown";
				t.parent = _myCharaBehavior.cachedTransform;
			}
		}
	}
	
	/// <summary>
	/// Called from update_ability each battle frame. It runs the closing phase if one is active,
	/// otherwise the damage or heal tick, the timer and blink, and the end-of-cycle checks.
	/// </summary>
	internal void update_ManaCycle(float delta_time)
	{
		if (_skillManaCycle == null) return;

		if(_skillManaCycle._SkillFinish)
		{
			// In the closing phase only the closing timer advances; once it reaches
			// _SkillFinishTime the work is dropped and the gauge is told to end.
			_skillManaCycle._SkillFinishTimeCount += delta_time;
			if (_skillManaCycle._SkillFinishTimeCount >= _skillManaCycle._SkillFinishTime)
			{
				_skillManaCycle = null;
				_myCharaBehavior._statusGage.endManaCycle(); //gage
			}
			return;
		}

		// The first tick comes 5 seconds after start, then one tick every 5 seconds.
		_skillManaCycle._timerD -= delta_time;
		if (_skillManaCycle._timerD <= 0f)
		{
			if (_skillManaCycle._damage > 0) CharaBehavior.AttackOther(eDamageType.Force, myCharaBehavior, _skillManaCycle._damage, 0f, 0L);
			if (_skillManaCycle._heal > 0) myCharaBehavior.Heal(_skillManaCycle._heal, 0L, false, myCharaBehavior, eDamageType.Normal);

			_skillManaCycle._timerD = 5f;
		}


		bool bSkillFinish = false;
		bool bCheckSkillFinish = false;
		bool bDestroy = false;
		// With a duration of 0 or less there is no timeout. The end checks run every frame, and
		// the cycle stays active until the kill target is met.
		if (_skillManaCycle._timerBCount <= float.Epsilon)
		{
			bSkillFinish = true;
			bCheckSkillFinish = true;
		}
		else
		{
			// Whole seconds remaining are compared before and after this frame. When the value
			// changes while below 4, the gauge blinks at 3 + (n + 1)^2; for example, dropping to 2
			// seconds gives 12, and a negative remainder is treated as 0, giving 4.
			float old_timerB = _skillManaCycle._timerB;
			_skillManaCycle._timerB += delta_time;
			//点滅
			int old_timerB_int = (int)(_skillManaCycle._timerBCount - old_timerB);
			int timerB_int = (int)(_skillManaCycle._timerBCount - _skillManaCycle._timerB);
			if (timerB_int < 4)
			{
				if (old_timerB_int != timerB_int)
				{
					if (timerB_int < 0) timerB_int = 0;
					timerB_int++;
					_myCharaBehavior._statusGage.blinkManaCycle(3 + timerB_int * timerB_int);
				}
			}
			if (_skillManaCycle._timerB >= _skillManaCycle._timerBCount)
			{
				bSkillFinish = true;
				bDestroy = true;
			}

		}
		

		// Meeting the kill target produces _ManaNum1 mana of the job's element at the character's
		// position and ends the cycle. Timing out without meeting it produces _ManaNum0 instead.
		if (bSkillFinish)
		{
			bool bManaProduce = true;
			if (_skillManaCycle._EnemyCountMax > 0 && _skillManaCycle._EnemyCount >= _skillManaCycle._EnemyCountMax)
			{
				int produce_num = _skillManaCycle._ManaNum1;
				Vector3 produce_pos = myCharaBehavior.cachedTransform.position;
				ELEMENT_TYPE produce_mana = Constants.GetJobMana(jobType);
				ELEMENT_TYPE_FLAG produce_mana_flag = ManaIcon.transELEMENT_TYPE_FLAG(produce_mana);

				for (int i = 0; i < produce_num; i++)
				{
					InterfaceManager.Get().GetManaGagePanel().ProduceManaFromField(produce_mana_flag, produce_pos);
				}

				bDestroy = true;
				bManaProduce = false;

				// In the no-timeout case, success enters a 1.5-second closing phase instead of
				// removing the work at once.
				if (bCheckSkillFinish)
				{
					_skillManaCycle._SkillFinish = true;
					_skillManaCycle._SkillFinishTimeCount = 0f;
					_skillManaCycle._SkillFinishTime = 1.5f;
				}
			}
			
			if(bManaProduce && bDestroy)
			{
				int produce_num = _skillManaCycle._ManaNum0;
				Vector3 produce_pos = myCharaBehavior.cachedTransform.position;
				ELEMENT_TYPE produce_mana = Constants.GetJobMana(jobType);
				ELEMENT_TYPE_FLAG produce_mana_flag = ManaIcon.transELEMENT_TYPE_FLAG(produce_mana);

				for (int i = 0; i < produce_num; i++)
				{
					InterfaceManager.Get().GetManaGagePanel().ProduceManaFromField(produce_mana_flag, produce_pos);
				}
			}
		}

		//消す
		if (bDestroy && !_skillManaCycle._SkillFinish)
		{
			// Removed immediately unless the closing phase was just entered; in that case the
			// early branch of the next calls removes it later.
			_skillManaCycle = null;
			_myCharaBehavior._statusGage.endManaCycle(); //gage
		}
	}

	internal void deathEnemy(CharaBehavior enemy)
	{
		// Kills during the closing phase are ignored, as are kills when no cycle is running.
		if (_skillManaCycle == null) return;
		if (_skillManaCycle._SkillFinish) return;

		// 倒した敵のJobタイプ数を確認する
		bool bCount = false;
		// _EnemyJob 0 counts every kill; otherwise the killed enemy's job bit must be set in it.
		if (_skillManaCycle._EnemyJob == 0)
		{
			bCount = true;
		}
		else
		{
			JOB_TYPE enemy_jobType = enemy._param.jobType;
			if ((_skillManaCycle._EnemyJob & (1 << (int)enemy_jobType)) != 0)
			{
				bCount = true;
			}
		}

		if (bCount == true)
		{
			_skillManaCycle._EnemyCount++;
			_myCharaBehavior._statusGage.changeNumManaCycle(_skillManaCycle._EnemyCount, _skillManaCycle._EnemyCountMax); //Gage
		}
	}

	public charaParameter getCharaParameter()
	{
		return _CharaParameter;
	}
	
	public void setCharaParameter(charaParameter cp)
	{
		_CharaParameter = cp;
	}

	/// <summary>
	/// 大型ボスかどうか
	/// </summary>
	internal bool isBigBossType()
	{
		// Only the BOSS and BOSS2 move types count as big bosses.
		MOVE_TYPE mtype = moveType;
		if (mtype == MOVE_TYPE.BOSS || mtype == MOVE_TYPE.BOSS2)
			return true;
		else
			return false;
	}

	/// <summary>
	/// Rebuilds everything derived from _listSkill, so it must run after the final skill list is
	/// set. It also resets _nAttackNum and _nGuardNum and recreates every work list.
	/// </summary>
	internal void setupAbilityFlag()
	{
		_listSkill_AbilityAttackUp = new skillParameter[0];
		_listSkill_AbilityMoveUp = new skillParameter[0];
		_listSkill_AbilityDefenceUp = new skillParameter[0];

		List<skillParameter> attacklist = new List<skillParameter>();
		List<skillParameter> movelist = new List<skillParameter>();
		List<skillParameter> defencelist = new List<skillParameter>();
		_abilityHaveFlag.SetAll(false);
		// A helper that is not a friend gets no ability bits and no work objects, so its abilities
		// never apply.
		bool bSet = (!isHelper || isFriend);
		if (bSet && _listSkill.Length > 0)
		{
			ABILITY_TYPE[] tp_array = Constants.ABILITY_TYPE_ENUM_ARRAY;
			int tp_size = Constants.ABILITY_TYPE_ENUM_ARRAY.Length;

			foreach (skillParameter param in _listSkill)
			{
				// 特殊能力存在フラグ
				int tp = (int)param.ability;

				// An ability type missing from Constants.ABILITY_TYPE_ENUM_ARRAY gives a negative
				// index and sets no bit, so haveAbility reports false for it.
				int no = System.Array.BinarySearch<ABILITY_TYPE>(tp_array, (ABILITY_TYPE)tp, this);
				if (no >= 0 && no < tp_size)
				{
					_abilityHaveFlag.Set(no, true);
				}

				// スキルを聞いている攻撃系統の特殊能力
				// ステータスを上げる能力
				if (tp == (int)ABILITY_TYPE.HighHP ||
					tp == (int)ABILITY_TYPE.ManaAttack ||
					tp == (int)ABILITY_TYPE.BugManaAttack ||
					tp == (int)ABILITY_TYPE.LowHP ||
					tp == (int)ABILITY_TYPE.FullHP ||
					tp == (int)ABILITY_TYPE.BossBattle ||
					tp == (int)ABILITY_TYPE.TargetCID ||
					tp == (int)ABILITY_TYPE.TargetCategory ||
					tp == (int)ABILITY_TYPE.TargetEneset ||
					tp == (int)ABILITY_TYPE.FlagKiller ||
					tp == (int)ABILITY_TYPE.TargetStage ||
					tp == (int)ABILITY_TYPE.Always ||
					tp == (int)ABILITY_TYPE.Hunt ||
					tp == (int)ABILITY_TYPE.FlagUp ||
					tp == (int)ABILITY_TYPE.TargetRaidID ||
					tp == (int)ABILITY_TYPE.HeroOne ||
					tp == (int)ABILITY_TYPE.HoldMana
					)
				{
					attacklist.Add(param);
				}
				// 移動関連
				if (tp == (int)ABILITY_TYPE.HighHP
					|| tp == (int)ABILITY_TYPE.LowHP
					|| tp == (int)ABILITY_TYPE.FullHP
					|| tp == (int)ABILITY_TYPE.BossBattle
					|| tp == (int)ABILITY_TYPE.TargetStage
					|| tp == (int)ABILITY_TYPE.Always
					|| tp == (int)ABILITY_TYPE.FlagUp
					|| tp == (int)ABILITY_TYPE.TargetEneset
					|| tp == (int)ABILITY_TYPE.TargetRaidID
					|| tp == (int)ABILITY_TYPE.HeroOne
					|| tp == (int)ABILITY_TYPE.HoldMana
					)
				{
					movelist.Add(param);
				}
				// 防御系
				if (tp == (int)ABILITY_TYPE.HighHP
					|| tp == (int)ABILITY_TYPE.LowHP
					|| tp == (int)ABILITY_TYPE.FullHP
					|| tp == (int)ABILITY_TYPE.BossBattle
					|| tp == (int)ABILITY_TYPE.TargetCID
					|| tp == (int)ABILITY_TYPE.TargetCategory
					|| tp == (int)ABILITY_TYPE.TargetEneset
					|| tp == (int)ABILITY_TYPE.FlagKiller
					|| tp == (int)ABILITY_TYPE.TargetStage
					|| tp == (int)ABILITY_TYPE.Always
					|| tp == (int)ABILITY_TYPE.FlagUp
					|| tp == (int)ABILITY_TYPE.TargetRaidID
					|| tp == (int)ABILITY_TYPE.HeroOne
					|| tp == (int)ABILITY_TYPE.HoldMana
					)
				{
					defencelist.Add(param);
				}
			}
		}

		if (attacklist.Count > 0)
		{
			_listSkill_AbilityAttackUp = attacklist.ToArray();
		}

		if (attacklist.Count > 0)
		{
			_listSkill_AbilityMoveUp = movelist.ToArray();
		}

		if (attacklist.Count > 0)
		{
			_listSkill_AbilityDefenceUp = defencelist.ToArray();
		}

		#region setup positionUp
		// Each ability family is reset to neutral factors and empty work lists before works are
		// recreated from the skills.
		_abilityPositionData.init();
		_abilityPositionList.Clear();
		#endregion

		#region setup hitnormalUp
		_abilityHitNormalData.init();
		_nAttackNum = 0;
		_abilityHitNormalList.Clear();
		#endregion

		#region setup hitnormalPlusUp
		_abilityHitNormalPlusData.init();
		_abilityHitNormalPlusList.Clear();
		#endregion

		#region setup guardUp
		_nGuardNum = 0;
		_abilityGuardUpData.init();
		_abilityGuardUpList.Clear();
		#endregion

		#region setup charaCountUp
		_abilityCharaCountData.init();
		_abilityCharaCountList.Clear();
		#endregion

		#region setup strengthWeaponUp
		if (_abilityStrengthWeaponList != null) _abilityStrengthWeaponList.Clear();
		#endregion

		#region setup StateCount
		_abilityStateCountData.init();
		if (_abilityStateCountList != null) _abilityStateCountList.Clear();
		#endregion

		#region setup StateCountHeal
		if (_abilityStateCountHealList != null) _abilityStateCountHealList.Clear();
		#endregion

		#region setup ChargeAttack
		_abilityChargeAttackData.init();
		_abilityChargeAttackDataTemp.init();
		// init does not touch _bAttack, so it is cleared explicitly on both charge structs.
		_abilityChargeAttackData._bAttack = false;
		_abilityChargeAttackDataTemp._bAttack = false;
		if (_abilityChargeAttackList != null) _abilityChargeAttackList.Clear();
		#endregion

		// Work objects are built only when at least one work-based ability bit is set; each
		// matching skill gets its own work, so duplicated skills stack.
		if (bSet)
		{
			if (haveAbility(ABILITY_TYPE.Position) ||
				haveAbility(ABILITY_TYPE.HitNormal) ||
				haveAbility(ABILITY_TYPE.HitNormalPlus) ||
				haveAbility(ABILITY_TYPE.GuardUp) ||
				haveAbility(ABILITY_TYPE.CharaCount) ||
				haveAbility(ABILITY_TYPE.StrengthWeapon) ||
				haveAbility(ABILITY_TYPE.StateCount) ||
				haveAbility(ABILITY_TYPE.StateCountHeal) ||
				haveAbility(ABILITY_TYPE.ChargeAttack))
			{
				foreach (skillParameter skill in _listSkill)
				{
					ABILITY_TYPE type = skill.ability;

					switch (type)
					{
					case ABILITY_TYPE.Position:
						cAbilityPositionWork posObj = new cAbilityPositionWork(skill);
						_abilityPositionList.Add(posObj);
						break;

					case ABILITY_TYPE.HitNormal:
						cAbilityHitNormalWork hitObj = new cAbilityHitNormalWork(skill, _nAttackNum);
						_abilityHitNormalList.Add(hitObj);
						break;

					case ABILITY_TYPE.HitNormalPlus:
						// The starting baseline follows param0: 1 uses normal hits, 2 uses skill
						// hits, and any other value uses the total.
						int hitNum = _nAttackNum;
						int param0 = (int)(skill.param0);
						if (param0 == 1)
						{
							hitNum = _nNomalAttackNum;
						}
						else if (param0 == 2)
						{
							hitNum = _nSkillAttackNum;
						}
						else
						{
							hitNum = _nAttackNum;
						}

						cAbilityHitNormalPlusWork hitPlusObj = new cAbilityHitNormalPlusWork(skill, hitNum);
						_abilityHitNormalPlusList.Add(hitPlusObj);
						break;

					case ABILITY_TYPE.GuardUp:
						cAbilityGuardUpWork guardObj = new cAbilityGuardUpWork(skill, _nGuardNum);
						_abilityGuardUpList.Add(guardObj);
						break;

					case ABILITY_TYPE.CharaCount:
						cAbilityCharaCountWork charaObj = new cAbilityCharaCountWork(skill);
						_abilityCharaCountList.Add(charaObj);
						break;

					case ABILITY_TYPE.StrengthWeapon:
						// Only a positive heal amount creates a work. Its timer starts at param6,
						// so the first pulse comes after one full interval.
						int param5 = (int)(skill.param5);
						if (param5 > 0)
						{
							cAbilityStrengthWeaponWork strengthWeaponObj = new cAbilityStrengthWeaponWork();
							strengthWeaponObj._ability = skill;
							strengthWeaponObj._timer = skill.param6;
							if (_abilityStrengthWeaponList == null)
							{
								_abilityStrengthWeaponList = new List<cAbilityStrengthWeaponWork>();
							}
							_abilityStrengthWeaponList.Add(strengthWeaponObj);
						}
						break;

					case ABILITY_TYPE.StateCount:
						if (skill != null)
						{
							cAbilityStateCountWork stateObj = new cAbilityStateCountWork(skill, _CharaType);
							if (_abilityStateCountList == null)
							{
								_abilityStateCountList = new List<cAbilityStateCountWork>();
							}
							_abilityStateCountList.Add(stateObj);
						}
						break;

					case ABILITY_TYPE.StateCountHeal:
						if (skill != null)
						{
							cAbilityStateCountHealWork stateHealObj = new cAbilityStateCountHealWork(skill, _CharaType);
							if (_abilityStateCountHealList == null)
							{
								_abilityStateCountHealList = new List<cAbilityStateCountHealWork>();
							}
							_abilityStateCountHealList.Add(stateHealObj);
						}
						break;

					case ABILITY_TYPE.ChargeAttack:
						if (skill != null)
						{
							cAbilityChargeAttackWork chargeObj = new cAbilityChargeAttackWork(skill);
							if (_abilityChargeAttackList == null)
							{
								_abilityChargeAttackList = new List<cAbilityChargeAttackWork>();
							}
							_abilityChargeAttackList.Add(chargeObj);
						}
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// サブスキルを追加する
	/// </summary>
	/// <param name="list"></param>
	private static void addSubAbility(ref List<skillParameter> list)
	{
		// Null or empty input is left as is. Otherwise the list is replaced by a new one in which
		// each base skill is followed by its sub-skills looked up by id; missing sub-skills and
		// those with ability NONE are skipped, base skills are kept unchanged, and duplicates are
		// not removed.
		if (list == null || list.Count <= 0)
		{
			return;
		}

		// 最大数はとりあえず計算しない
		List<skillParameter> sub_skill_list = new List<skillParameter>();

		for (int i = 0; i < list.Count; i++)
		{
			skillParameter base_skill = list[i];

			// 基本スキル
			sub_skill_list.Add(base_skill);
			// 特殊スキル
			MemShuffle.ParamS_int[] sub = base_skill.sub;

			// サブスキルが存在するかチェックしてから登録する
			if (sub != null)
			{
				for (int j = 0; j < sub.Length; j++)
				{
					skillParameter sub_skill = DataManager.skill.get(sub[j].Value);
					if (sub_skill != null)
					{
						// 能力無しはスキップ
						if (sub_skill.ability != ABILITY_TYPE.NONE)
						{
							sub_skill_list.Add(sub_skill);
						}
					}
				}
			}
		}

		list = sub_skill_list;
	}

	internal void CreatePlayer(CardInfo info, bool bHelper, bool bFriend, bool bNPC, FriendInfo friend_info)
	{
		DebugUtils.Assert(info != null, "CardInfo is null");
		// CreateByID also resets isHelper, isFriend and isSPHelper, so those flags are assigned
		// after it. It runs with bInitSkill false because this method builds the skill list
		// itself.
		CreateByID(info.ID, false, eCharaType.PLAYER);
		this.isHelper = bHelper;
		this.isFriend = bFriend;
		this.isSPHelper = bNPC;
		this.cardIndex = info.idx;
		if (this.cardIndex == 0L)
		{
			DebugUtils.Assert(this.cardIndex != 0L, "無効なCardIndexが指定されました:" + this.cardIndex);
		}

		#region ストーリークエスト
		bool bStory = true;
		// Raid-boss battles get no story bonus, and neither do helpers that are not friends.
		bool bHelp = DataManager.battle.getBattleMode() == BattleMode.RaidBoss;
		if (bHelp)
		{
			bStory = false;
		}
		//ストーリークエストじゃない場合、ヘルパーはパラメータ補正無し
		if (bStory && this.isHelper && !this.isFriend)
		{
			bStory = false;
		}
		if (bStory)
		{
			//ストーリークエスト
			daQuest quest = DataManager.quest;
			if (quest != null)
			{
				if (quest.lastPlayedQuest != null)
				{
					QuestDigest digest = quest.findDigest(quest.lastPlayedQuest.quest_id);
					if (digest != null)
					{
						int[] relation_ids = digest.relation_id;
						if (relation_ids != null && relation_ids.Length > 0)
						{
							for (int i = 0; i < relation_ids.Length; i++)
							{
								if (this.cid == relation_ids[i])
								{
									// Attack is multiplied by 1.5 later when this character's cid
									// appears in the last played quest's relation ids; the first
									// match ends the search.
									chainStoryAtk = 1.5f;
									break;
								}
							}
						}
					}
				}
			}
		}
		#endregion

		#region バトルコンデション
		daBattleCondition battle_cond = DataManager.battle.condition;
		if (battle_cond != null)
		{
			bool bCheck = false;
			long param_card_idx = this.cardIndex;
			// Condition factors apply only when this card index appears in the battle condition's
			// index list.
			for (int i = 0; i < battle_cond.idx.Count; i++)
			{
				MemShuffle.ParamS_long card_idx = battle_cond.idx[i];
				if (param_card_idx == card_idx.Value)
				{
					bCheck = true;
					break;
				}
			}

			if (bCheck)
			{
				_condition_attack = battle_cond.attack;
				_condition_defphysics = battle_cond.defphysics;
				_condition_defmagic = battle_cond.defmagic;
				_condition_critical = battle_cond.critical;
				_condition_movspeed = battle_cond.movspeed;
				_condition_hp = battle_cond.hp;

				// UI flag: true when any factor favours the character, which means attack, move or
				// hp above 1, a defence factor below 1, or added critical above 0.
				_bBattleConditionPowerup = (_condition_attack > 1f ||
											_condition_defphysics < 1f || _condition_defmagic < 1f ||
											_condition_critical > 0f ||
											_condition_movspeed > 1f ||
											_condition_hp > 1f);
			}
		}
		#endregion

		_conquest_attack = 1f;

		// Condition factors scale the defence and move values that CreateByID copied from master
		// data.
		defphysics *= _condition_defphysics;
		defmagic *= _condition_defmagic;
		moveSpeed *= _condition_movspeed;

		this.lv = info.lv;
		this.hp = (int)((float)info.HP);
		this.hpMax = this.hp;
		this.normalAtk = info.ATK;
		this.skillAtk = this.normalAtk;
		int weapon_id = info.weaponid;

		List<skillParameter> sup_addList = new List<skillParameter>();
		List<supAbilityParameter> supAbilityParamList = new List<supAbilityParameter>();

		int sup_chara_level = -1;
		int sup_chara_maxlevel = -1;
		charaParameter sup_charaParam = null;
		// A friend helper takes its supporter from the friend info; every other card uses its own
		// linked supporter card when its index is positive.
		if (bHelper && bFriend && friend_info != null)
		{
			sup_chara_level = friend_info.sup_lv;
			int sup_chara_cid = friend_info.sup_cid;
			this.supporterCID = sup_chara_cid;
			sup_charaParam = DataManager.chara.get(sup_chara_cid);
			if (sup_charaParam != null)
			{
				// Supporter level cap is maxlv plus 5 per limit break; for example, 50 + 2 × 5 =
				// 60.
				sup_chara_maxlevel = sup_charaParam.maxlv + sup_charaParam.limit_break * 5;

				List<MemShuffle.ParamS_int> sup_ability_list = new List<MemShuffle.ParamS_int>();
				sup_ability_list.Add(new MemShuffle.ParamS_int(sup_charaParam.sup1));
				sup_ability_list.Add(new MemShuffle.ParamS_int(sup_charaParam.sup2));

				for (int i = 0; i < sup_ability_list.Count; i++)
				{
					MemShuffle.ParamS_int sup_ability = sup_ability_list[i];
					int sup_ability_id = sup_ability.Value;

					supAbilityParameter supAbilityParam = DataManager.superterAbility.get(sup_ability_id);
					if (supAbilityParam != null)
					{
						supAbilityParamList.Add(supAbilityParam);
					}
				}
			}
		}
		else
		{
			long supporter_card_idx = info.supporterIdx;

			if (supporter_card_idx > 0)
			{
				CardInfo supporter = DataManager.user.player.GetCardInfoByIndex(supporter_card_idx);
				if (supporter != null)
				{
					sup_chara_level = supporter.lv;
					int sup_chara_cid = supporter.ID;
					this.supporterCID = sup_chara_cid;
					sup_charaParam = DataManager.chara.get(sup_chara_cid);
					if (sup_charaParam != null)
					{
						sup_chara_maxlevel = sup_charaParam.maxlv + sup_charaParam.limit_break * 5;

						List<MemShuffle.ParamS_int> sup_ability_list = new List<MemShuffle.ParamS_int>();
						sup_ability_list.Add(new MemShuffle.ParamS_int(sup_charaParam.sup1));
						sup_ability_list.Add(new MemShuffle.ParamS_int(sup_charaParam.sup2));

						for (int i = 0; i < sup_ability_list.Count; i++)
						{
							MemShuffle.ParamS_int sup_ability = sup_ability_list[i];
							int sup_ability_id = sup_ability.Value;

							supAbilityParameter supAbilityParam = DataManager.superterAbility.get(sup_ability_id);
							if (supAbilityParam != null)
							{
								supAbilityParamList.Add(supAbilityParam);
							}
						}
					}
				}
			}
		}

		if (sup_charaParam != null)
		{
			if (supAbilityParamList.Count > 0)
			{
				// Supporter bonuses run only when the supporter's master data and at least one
				// supporter ability were found; added skills collect in sup_addList.
				supporterUpdate(sup_chara_level, sup_chara_maxlevel, sup_charaParam, supAbilityParamList, sup_addList);
			}
		}

		float hp_raid_rate = 1.0f;
		float atk_raid_rate = 1.0f;
		// The raid rule's rates apply when usingSoul is 3 and the character is not a non-friend
		// helper; a rate of 0 is treated as 1.
		if (DataManager.raid != null && DataManager.raid.usingSoul == 3)
		{
			if (!this.isHelper || (this.isHelper && this.isFriend))
			{
				daBattleRule battle_rule = DataManager.battle.rule;
				atk_raid_rate = battle_rule.atk_up;
				hp_raid_rate = battle_rule.hp_up;

				if (Mathf.Abs(atk_raid_rate) <= float.Epsilon)
				{
					atk_raid_rate = 1.0f;
				}

				if (Mathf.Abs(hp_raid_rate) <= float.Epsilon)
				{
					hp_raid_rate = 1.0f;
				}
			}
		}

		float atk_conquest_rate = 1.0f;
		float hp_conquest_rate = 1.0f;
		if (DataManager.battle.getBattleMode() == BattleMode.Conquest)
		{
			if (!this.isHelper || (this.isHelper && this.isFriend))
			{
				daBattleRule battle_rule = DataManager.battle.rule;
				atk_conquest_rate = battle_rule.atk_up;
				hp_conquest_rate = battle_rule.hp_up;

				if (Mathf.Abs(atk_conquest_rate) <= float.Epsilon)
				{
					atk_conquest_rate = 1.0f;
				}

				if (Mathf.Abs(hp_conquest_rate) <= float.Epsilon)
				{
					hp_conquest_rate = 1.0f;
				}
			}
		}


		// HP and attack combine all the multipliers. For example, hp 3000 with condition 1.2 and
		// other rates 1 gives 3600, and ATK 5000 scaled by 0.1 and a story bonus of 1.5 gives
		// about 750.
		this.hp = (int)(this.hp * _condition_hp * hp_raid_rate * hp_conquest_rate);
		this.hpMax = this.hp;
		this.normalAtk = (int)(this.normalAtk * 0.1f * chainStoryAtk * _condition_attack * atk_raid_rate * _conquest_attack * atk_conquest_rate);
		this.skillAtk = this.normalAtk;

		int weapon_skill_id = 0;
		weaponParameter wparam = DataManager.weapon.get(weapon_id);
		WeaponParam = wparam;
		// An NPC party uses the weapon's master skill; other cards use the skill stored in their
		// current weapon reserve slot.
		if (bNPC)
		{
			weapon_skill_id = (wparam != null) ? wparam.skill : 0;
		}
		else
		{
			weapon_skill_id = (wparam != null) ? info.weaponReserve[info.currentWeapon].skillid : 0;
		}

		List<skillParameter> set_listSkill = new List<skillParameter>();
		// Forces the card's skill id array to length 3 and writes the weapon skill into slot 2,
		// which changes the CardInfo passed in.
		Array.Resize(ref info.skillid, 3);

		if (bNPC) 
		{
			info.skillid[2] = weapon_skill_id;
		}
		else
		{
			// A reserve slot skill id of 0 falls back to the weapon's master skill.
			if (info.weaponReserve[info.currentWeapon].skillid == 0)
			{
				info.skillid[2] = DataManager.weapon.get(info.weaponReserve[info.currentWeapon].weaponid).skill;
			}
			else
			{
				info.skillid[2] = info.weaponReserve[info.currentWeapon].skillid;
			}
		}

		// Id 0 and skills with ability NONE are skipped.
		foreach (int id in info.skillid)
		{
			if (id == 0)
				continue;

			skillParameter s = DataManager.skill.get(id);
			if (s != null && s.ability != ABILITY_TYPE.NONE)
			{
				set_listSkill.Add(s);
			}
		}

		if (sup_addList != null)
		{
			set_listSkill.AddRange(sup_addList);
		}

		// The weapon skill is added only if the same object is not already in the list, since slot
		// 2 usually holds it already.
		skillParameter ws = DataManager.skill.get(weapon_skill_id);
		if (ws != null && ws.ability != ABILITY_TYPE.NONE)
		{
			WeaponSkillParam = ws;
			if (!set_listSkill.Contains(ws))
			{
				set_listSkill.Add(ws);
			}
		}

		addSubAbility(ref set_listSkill);

		if (set_listSkill.Count > 0)
		{
			this._listSkill = set_listSkill.ToArray();
		}
		else
		{
			this._listSkill = new skillParameter[0];
		}

		weaponID = weapon_id;
		weaponLV = info.weaponlv;

		// setupAbilityFlag must run before ability_upskilling and the GetAbilityList calls below,
		// because they consult the ability bits it sets.
		setupAbilityFlag();
		ability_upskilling();

		// weapon skillの設定
		skillParameter weaponskillParam = DataManager.skill.get(weapon_skill_id);
		if (weaponskillParam != null)
		{
			List<skillParameter> list = new List<skillParameter>();
			list.Add(weaponskillParam);

			addSubAbility(ref list);

			for (int i = 0; i < list.Count; i++)
			{
				skillParameter skillParam = list[i];

				if (skillParam == null)
				{
					return;
				}
				// 攻撃ぽいスキル
				if (skillParam.ability == ABILITY_TYPE.Bullet ||
					skillParam.ability == ABILITY_TYPE.HighCritical ||
					skillParam.ability == ABILITY_TYPE.CriticalFlag ||
					skillParam.ability == ABILITY_TYPE.ArtsFlag ||
					skillParam.ability == ABILITY_TYPE.ExtraFlag ||
					skillParam.ability == ABILITY_TYPE.CriticalRate)
				{
					this.weaponFlag = this.weaponFlag | skillParam.flag;
				}
			}
		}

		// Weapon upgrade stats are computed, then the weapon guard bonus and the weapon and
		// condition critical rates are added.
		calc_weaponPowerup(WeaponParam, info);

		this.guardBonus += this.weaponGuardBonus;
		this.criticalRate += this.weaponCriticalRate + this._condition_critical;

		// Each enabled TargetStage, TargetEneset, TargetRaidID or Always skill multiplies hpMax by
		// its param4, and hp is refilled to the new max; for example, hpMax 4000 with one Always
		// skill at 1.1 becomes 4400.
		List<skillParameter> stageAbility = this.GetAbilityList(ABILITY_TYPE.TargetStage);
		List<skillParameter> energeAbility = this.GetAbilityList(ABILITY_TYPE.TargetEneset);
		List<skillParameter> raidAbility = this.GetAbilityList(ABILITY_TYPE.TargetRaidID);
		List<skillParameter> alwaysAbility = this.GetAbilityList(ABILITY_TYPE.Always);
		if (stageAbility.Count > 0)
		{
			stageAbility.ForEach((skillParameter skillStage) =>
			{
				this.hpMax = (int)((float)this.hpMax * skillStage.param4);
			});

			this.hp = this.hpMax;
		}

		if (energeAbility.Count > 0)
		{
			energeAbility.ForEach((skillParameter skillEneset) =>
			{
				this.hpMax = (int)((float)this.hpMax * skillEneset.param4);
			});

			this.hp = this.hpMax;
		}

		if (raidAbility.Count > 0)
		{
			raidAbility.ForEach((skillParameter skillRaid) =>
			{
				this.hpMax = (int)((float)this.hpMax * skillRaid.param4);
			});

			this.hp = this.hpMax;
		}

		if (alwaysAbility.Count > 0)
		{
			alwaysAbility.ForEach((skillParameter skillAlways) =>
			{
				this.hpMax = (int)((float)this.hpMax * skillAlways.param4);
			});

			this.hp = this.hpMax;
		}

		// Weapon HP is added after those multipliers, so it is not scaled by them.
		if (this.weaponHP != 0)
		{
			this.hpMax += this.weaponHP;
			this.hp = this.hpMax;
		}

		if (this.hpMax != 0)
		{
			// Recomputed because hpMax changed. IsEnableAbility's LowHP and HighHP tests read hp ×
			// inv_hpMax.
			this.inv_hpMax = 1.0f / this.hpMax;
		}

		makeExAttackPatternList();
		initHealerParam();
	}

	/// <summary>
	/// Zeroes every weapon stat first, so a null weapon leaves them all at 0. The calc methods read
	/// WeaponParam, which CreatePlayer sets to the same object before calling.
	/// </summary>
	private void calc_weaponPowerup(weaponParameter wparam, CardInfo info)
	{
		weaponAtk = 0;
		weaponGuardBonus = 0;
		weaponCriticalRate = 0f;
		weaponHeal = 0;
		weaponHealArea = 0f;
		weaponHP = 0;
		weaponContAtk = 0f;
		weaponSkillAtk = 0f;
		weaponMove = 0f;
		weaponWeight = 0f;
		weaponPhysical = 0f;
		weaponMagical = 0f;
		weaponBadStatus = 0f;

		if (wparam == null)
		{
			return;
		}

		weaponAtk = calc_weaponAtk(WeaponParam, info);
		weaponGuardBonus = calc_weaponGuard(WeaponParam, info);
		weaponCriticalRate = calc_weaponCritical(WeaponParam, info);
		weaponHeal = calc_weaponHeal(WeaponParam, info);
		weaponHealArea = calc_weaponHealArea(WeaponParam, info);
		weaponHP = calc_weaponHP(WeaponParam, info);
		weaponContAtk = calc_weaponContAtk(WeaponParam, info);
		weaponSkillAtk = calc_weaponSkillAtk(WeaponParam, info);
		weaponMove = calc_weaponMove(WeaponParam, info);
		weaponWeight = calc_weaponWeight(WeaponParam, info);
		weaponPhysical = calc_weaponPhysical(WeaponParam, info);
		weaponMagical = calc_weaponMagical(WeaponParam, info);
		weaponBadStatus = calc_weaponBadStatus(WeaponParam, info);
	}

	/// <summary>
	/// Each of the three upgrade slots (attack, critical, guard) adds its level scaled by a
	/// per-code rate when its type code matches. Code 1 gives 10 per level and code 4 gives 20; for
	/// example, an attack slot at code 1 level 5 plus a critical slot at code 4 level 3 gives 50 +
	/// 60 = 110.
	/// </summary>
	private int calc_weaponAtk(weaponParameter wparam, CardInfo info)
	{
		int wpower = 0;

		if (wparam.type_atk == 1)
		{
			wpower += (10 * info.weaponAttack);
		}

		if (wparam.type_cri == 1)
		{
			wpower += (10 * info.weaponCritical);
		}

		if (wparam.type_grd == 1)
		{
			wpower += (10 * info.weaponGuard);
		}

		if (wparam.type_atk == 4)
		{
			wpower += (20 * info.weaponAttack);
		}

		if (wparam.type_cri == 4)
		{
			wpower += (20 * info.weaponCritical);
		}

		if (wparam.type_grd == 4)
		{
			wpower += (20 * info.weaponGuard);
		}

		return wpower;
	}

	/// <summary>
	/// Code 2 adds 0.005 per level and code 5 adds 0.01; for example, a guard slot at code 5 level
	/// 10 adds 0.1.
	/// </summary>
	private float calc_weaponCritical(weaponParameter wparam, CardInfo info)
	{
		float w = 0f;

		if (wparam.type_atk == 2)
		{
			w += 0.005f * info.weaponAttack;
		}

		if (wparam.type_cri == 2)
		{
			w += 0.005f * info.weaponCritical;
		}

		if (wparam.type_grd == 2)
		{
			w += 0.005f * info.weaponGuard;
		}

		if (wparam.type_atk == 5)
		{
			w += 0.01f * info.weaponAttack;
		}

		if (wparam.type_cri == 5)
		{
			w += 0.01f * info.weaponCritical;
		}

		if (wparam.type_grd == 5)
		{
			w += 0.01f * info.weaponGuard;
		}

		return w;
	}

	/// <summary>
	/// Code 3 adds 10 guard bonus per level and code 6 adds 20.
	/// </summary>
	private int calc_weaponGuard(weaponParameter wparam, CardInfo info)
	{
		int gbonus = 0;

		if (wparam.type_atk == 3)
		{
			gbonus += (10 * info.weaponAttack);
		}

		if (wparam.type_cri == 3)
		{
			gbonus += (10 * info.weaponCritical);
		}

		if (wparam.type_grd == 3)
		{
			gbonus += (10 * info.weaponGuard);
		}


		if (wparam.type_atk == 6)
		{
			gbonus += (20 * info.weaponAttack);
		}

		if (wparam.type_cri == 6)
		{
			gbonus += (20 * info.weaponCritical);
		}

		if (wparam.type_grd == 6)
		{
			gbonus += (20 * info.weaponGuard);
		}


		return gbonus;
	}

	/// <summary>
	/// Code 7 adds 3 heal per level in each matching slot.
	/// </summary>
	private int calc_weaponHeal(weaponParameter wparam, CardInfo info)
	{

		int heal = 0;

		if (wparam.type_atk == 7)
		{
			heal += (3 * info.weaponAttack);
		}

		if (wparam.type_cri == 7)
		{
			heal += (3 * info.weaponCritical);
		}

		if (wparam.type_grd == 7)
		{
			heal += (3 * info.weaponGuard);
		}

		return heal;

	}

	/// <summary>
	/// Code 8 adds 0.05 heal radius per level; initHealerParam adds the total to the heal radius.
	/// </summary>
	private float calc_weaponHealArea(weaponParameter wparam, CardInfo info)
	{
		float w = 0;

		if (wparam.type_atk == 8)
		{
			w += 0.05f * info.weaponAttack;
		}

		if (wparam.type_cri == 8)
		{
			w += 0.05f * info.weaponCritical;
		}

		if (wparam.type_grd == 8)
		{
			w += 0.05f * info.weaponGuard;
		}

		return w;
	}

	/// <summary>
	/// Code 9 adds 100 HP per level, for SHIELD-job characters only. This relies on jobType already
	/// being set by CreateByID.
	/// </summary>
	private int calc_weaponHP(weaponParameter wparam, CardInfo info)
	{
		int hp = 0;
		if (jobType == JOB_TYPE.SHIELD)
		{
			if (wparam.type_atk == 9)
			{
				hp += (100 * info.weaponAttack);
			}

			if (wparam.type_cri == 9)
			{
				hp += (100 * info.weaponCritical);
			}

			if (wparam.type_grd == 9)
			{
				hp += (100 * info.weaponGuard);
			}
		}

		return hp;
	}

	/// <summary>
	/// Code 10 adds 0.025 per level, for WIZARD and ARCHERY jobs only.
	/// </summary>
	private float calc_weaponContAtk(weaponParameter wparam, CardInfo info)
	{
		float atk = 0;
		if (jobType == JOB_TYPE.WIZARD || jobType == JOB_TYPE.ARCHERY)
		{
			if (wparam.type_atk == 10)
			{
				atk += 0.025f * info.weaponAttack;
			}

			if (wparam.type_cri == 10)
			{
				atk += 0.025f * info.weaponCritical;
			}

			if (wparam.type_grd == 10)
			{
				atk += 0.025f * info.weaponGuard;
			}
		}
		return atk;
	}

	/// <summary>
	/// Code 11 adds 0.015 per level in each matching slot.
	/// </summary>
	private float calc_weaponSkillAtk(weaponParameter wparam, CardInfo info)
	{
		float atk = 0;
		if (wparam.type_atk == 11)
		{
			atk += 0.015f * info.weaponAttack;
		}

		if (wparam.type_cri == 11)
		{
			atk += 0.015f * info.weaponCritical;
		}

		if (wparam.type_grd == 11)
		{
			atk += 0.015f * info.weaponGuard;
		}
		return atk;
	}

	/// <summary>
	/// Code 12 adds 0.015 per level in each matching slot.
	/// </summary>
	private float calc_weaponMove(weaponParameter wparam, CardInfo info)
	{
		float move = 0;
		if (wparam.type_atk == 12)
		{
			move += 0.015f * info.weaponAttack;
		}

		if (wparam.type_cri == 12)
		{
			move += 0.015f * info.weaponCritical;
		}

		if (wparam.type_grd == 12)
		{
			move += 0.015f * info.weaponGuard;
		}
		return move;
	}

	/// <summary>
	/// Code 13 adds 0.05 per level in each matching slot.
	/// </summary>
	private float calc_weaponWeight(weaponParameter wparam, CardInfo info)
	{
		float weight = 0;
		if (wparam.type_atk == 13)
		{
			weight += 0.05f * info.weaponAttack;
		}

		if (wparam.type_cri == 13)
		{
			weight += 0.05f * info.weaponCritical;
		}

		if (wparam.type_grd == 13)
		{
			weight += 0.05f * info.weaponGuard;
		}
		return weight;
	}

	/// <summary>
	/// Code 14 adds 0.01 per level in each matching slot.
	/// </summary>
	private float calc_weaponPhysical(weaponParameter wparam, CardInfo info)
	{
		float physical = 0;
		if (wparam.type_atk == 14)
		{
			physical += 0.01f * info.weaponAttack;
		}

		if (wparam.type_cri == 14)
		{
			physical += 0.01f * info.weaponCritical;
		}

		if (wparam.type_grd == 14)
		{
			physical += 0.01f * info.weaponGuard;
		}

		return physical;
	}

	/// <summary>
	/// Code 15 adds 0.01 per level in each matching slot.
	/// </summary>
	private float calc_weaponMagical(weaponParameter wparam, CardInfo info)
	{
		float magical = 0;
		if (wparam.type_atk == 15)
		{
			magical += 0.01f * info.weaponAttack;
		}

		if (wparam.type_cri == 15)
		{
			magical += 0.01f * info.weaponCritical;
		}

		if (wparam.type_grd == 15)
		{
			magical += 0.01f * info.weaponGuard;
		}

		return magical;
	}

	/// <summary>
	/// Code 16 adds 0.015 per level in each matching slot.
	/// </summary>
	private float calc_weaponBadStatus(weaponParameter wparam, CardInfo info)
	{
		float badstatus = 0;
		if (wparam.type_atk == 16)
		{
			badstatus += 0.015f * info.weaponAttack;
		}

		if (wparam.type_cri == 16)
		{
			badstatus += 0.015f * info.weaponCritical;
		}

		if (wparam.type_grd == 16)
		{
			badstatus += 0.015f * info.weaponGuard;
		}
		return badstatus;
	}

	/// <summary>
	/// Reads the bit set built by setupAbilityFlag; a type missing from the sorted array returns
	/// false.
	/// </summary>
	internal bool haveAbility(ABILITY_TYPE ab)
	{
		ABILITY_TYPE[] ab_array = Constants.ABILITY_TYPE_ENUM_ARRAY;
		int ab_array_no = System.Array.BinarySearch<ABILITY_TYPE>(ab_array, ab, this);
		if (ab_array_no >= 0 && ab_array_no < ab_array.Length)
		{
			return _abilityHaveFlag.Get(ab_array_no);
		}
		return false;
	}

	/// <summary>
	/// Builds a new list from pattern0 to pattern8 in order, skipping id 0 and ids with no boss
	/// pattern data; every entry starts with a use count of 0.
	/// </summary>
	private void makeExAttackPatternList()
	{
		_listPattern = new List<BossPatternCtrl>();
		int[] patterns = new int[] { pattern0, pattern1, pattern2, pattern3, pattern4, pattern5, pattern6, pattern7, pattern8 };
		foreach (int pattern in patterns)
		{
			if (pattern != 0)
			{
				BattleBossPattern p = DataManager.bossparameter.getBossPattern(pattern);
				if (p != null)
				{
					BossPatternCtrl ctrl = new BossPatternCtrl();
					ctrl._pattern = p;
					ctrl._useNum = 0;
					_listPattern.Add(ctrl);
				}
			}
		}
	}

	/// <summary>
	/// CreateByID runs with bInitSkill true, so master skill slots from index 1 are already in
	/// _listSkill before the weapon skill is appended here.
	/// </summary>
	internal void CreateEnemy(EnemyInfo info)
	{
		DebugUtils.Assert(info != null, "EnemyInfo is null");
		this.CreateByID(info.eneid, true, eCharaType.ENEMY);

		if (info.attack <= 0)
		{
			// マスターデータはあんまり信用できないようです
			DebugUtils.Assert(info.attack > 0, "[EnemyID:" + cid + "] Attack割合設定が無効！ =>" + info.attack + "%");
		}

		// info.attack is a percentage; for example, normalAtk 800 at 150 gives 1200. The assertion
		// does not stop execution, so a value of 0 leaves attack at 0.
		this.normalAtk = (int)(this.normalAtk * ((float)info.attack / 100f));

		if (info.hp <= 0)
		{
			// マスターデータはあんまり信用できないようです
			DebugUtils.Assert(info.hp > 0, "[EnemyID:" + cid + "] ＨＰ割合設定が無効！ =>" + info.hp + "%");
		}

		this.hp = (int)(hp * ((float)info.hp / 100f));
		this.hpMax = this.hp;

		// Rule strength, or 1 when no rule is set, scales attack, hp and guard bonus after the
		// percentage step.
		float enesetRate = DataManager.battle.rule != null ? DataManager.battle.rule.strength : 1.0f;
		this.EnesetRate = enesetRate;
		this.normalAtk = (int)(this.normalAtk * enesetRate);
		this.skillAtk = this.normalAtk;
		this.hp = (int)(this.hp * enesetRate);
		this.hpMax = this.hp;
		this.guardBonus = (int)(this.guardBonus * enesetRate);

		List<skillParameter> list = new List<skillParameter>(_listSkill);
		// Reads _CharaParameter, which CreateByID just set.
		weaponParameter wparam = DataManager.weapon.get(_CharaParameter.weaponid);
		WeaponParam = wparam;
		int skill_id = (wparam != null) ? wparam.skill : 0;
		if (skill_id != 0)
		{
			skillParameter s = DataManager.skill.get(skill_id);
			if (s != null && s.ability != ABILITY_TYPE.NONE)
			{
				WeaponSkillParam = s;
				list.Add(s);
			}
		}
		this.weaponGuardBonus = 0;
		this.weaponCriticalRate = 0f;

		if (list.Count > 0)
		{
			this._listSkill = list.ToArray();
		}
		else
		{
			this._listSkill = new skillParameter[0];
		}

		// A raid boss with stored current and max HP takes those values directly, replacing the
		// scaled ones.
		if (info.hpCrnt >= 0 && info.hpMax > 0)
		{
			// スケール調整済みのHPで上書き
			this.hp = info.hpCrnt;
			this.hpMax = info.hpMax;
			isRaidBoss = true;
		}

		if (this.hpMax != 0)
		{
			this.inv_hpMax = 1.0f / this.hpMax;
		}

		// PostCharaCreate expands sub-skills and rebuilds ability bits, skill effects, healer
		// settings and patterns from the final list.
		PostCharaCreate();
	}

	// Jobスキルなどによるパラメータ変化
	private void ability_upskilling()
	{
		// FastAttack, chosen by highest param1, sets attackSpeed to param0 and scales normalAtk by
		// param1. With equal param1 values the later skill wins.
		skillParameter a = GetAbility_Param1(ABILITY_TYPE.FastAttack, null, true);
		if (a != null)
		{
			this.attackSpeed = a.param0;
			this.normalAtk = (int)((float)this.normalAtk * a.param1);
		}

		// A Bullet skill overrides shotSpeed only when its param1 is non-zero.
		skillParameter b = GetAbility_Param1(ABILITY_TYPE.Bullet, null, true);
		if (b != null && Math.Abs(b.param1) > float.Epsilon)
		{
			this.shotSpeed = b.param1;
		}

		// Every enabled CriticalRate skill adds its param0 to the critical rate and ORs its flag
		// into attackFlag.
		List<skillParameter> c = GetAbilityList(ABILITY_TYPE.CriticalRate);
		if (c.Count > 0)
		{
			float pow = criticalRate;
			long j = 0L;
			for (int i = 0; i < c.Count; ++i)
			{
				skillParameter p = c[i];
				long flag = p.flag;
				float add = p.param0;
				j |= flag;
				pow += add;
			}
			this.attackFlag |= j;
			this.criticalRate = pow;
		}

		// SpCostdown subtracts param0 from the SP cost with a floor of 1; for example, cost 3
		// minus 5 becomes 1.
		skillParameter e = GetAbility_Param1(ABILITY_TYPE.SpCostdown, null, true);
		if (e != null)
		{
			int cost = (int)e.param0;
			int np = this.skillCost - cost;
			if (np <= 0)
			{
				np = 1;
			}
			skillCost = np;
		}
	}

	/// <summary>
	/// Resets healer settings to defaults, adds the weapon heal area, and for HEALER-job characters
	/// folds in StrengthHealer and RengeHealer skills.
	/// </summary>
	private void initHealerParam()
	{
		_healerParam._healRadius = Constants.HEALER_RADIUS;
		_healerParam._healSpeed = 1.0f;
		_healerParam._healRate = 1.0f;
		_healerParam._healFlag = 0L;
		_healerParam._healNearRate = 1.0f;
		_healerParam._healFarRate = 1.0f;
		_healerParam._healLengthFlag = 0;

		_healerParam._healRadius += this.weaponHealArea;

		if (jobType == JOB_TYPE.HEALER)
		{
			List<skillParameter> list = GetAbilityList(ABILITY_TYPE.StrengthHealer);
			for (int i = 0; i < list.Count; i++)
			{
				skillParameter p = list[i];
				// param0 is an absolute radius, so only its difference from the default is added;
				// two skills whose param0 is 1 above Constants.HEALER_RADIUS widen the radius by 2
				// in total.
				float val = p.param0 - Constants.HEALER_RADIUS;

				_healerParam._healRadius += val;
				_healerParam._healRate *= p.param1;
				_healerParam._healSpeed *= p.param2;
				_healerParam._healFlag = _healerParam._healFlag | p.flag;
			}

			// RengeHealer uses param2 as its absolute radius, multiplies the near and far rates by
			// param0 and param1, and switches on the distance-based flag.
			List<skillParameter> list2 = GetAbilityList(ABILITY_TYPE.RengeHealer);
			for (int i = 0; i < list2.Count; i++)
			{
				skillParameter p = list2[i];
				float val = p.param2 - Constants.HEALER_RADIUS;

				_healerParam._healRadius += val;
				_healerParam._healNearRate *= p.param0;
				_healerParam._healFarRate *= p.param1;
				_healerParam._healLengthFlag = 1;
			}
		}
	}

	/// <summary>
	/// Copies master data into this object and resets every weapon, shield and flag field. Callers
	/// then apply their own scaling on top.
	/// </summary>
	internal void CreateByID(int chara_id, bool bInitSkill, eCharaType chara_type)
	{
		charaParameter charaParam = DataManager.chara.get(chara_id);
		if (charaParam == null)
		{
			DebugUtils.Assert(charaParam != null, "charaParameter not found! ID:" + chara_id);
		}

		_CharaType = chara_type;

		this._CharaParameter = charaParam;
		this.cardIndex = -1;
		this.isHelper = false;
		this.isFriend = false;
		this.isSPHelper = false;
		this.dispName = charaParam.name;
		this.cid = charaParam.cid;
		this.hpflag = charaParam.hpflag;
		this.jobType = (JOB_TYPE)charaParam.jobtype;
		this.moveType = (MOVE_TYPE)charaParam.movetype;
		this.battleType = (BATTLE_TYPE)charaParam.battletype;
		this.genderType = (GENDER_TYPE)charaParam.gender;
		this.attackSpeed = charaParam.atkspeed;
		this.moveSpeed = charaParam.movspeed;
		this.shotSpeed = charaParam.shotspeed;
		this.firstautoSkill = charaParam.firstautoskill;
		this.autoSkill = charaParam.autoskill;
		this.firstdamageautoSkill = charaParam.fd_autoskill;
		this.damageautoSkill = charaParam.d_autoskill;
		this.criticalRate = charaParam.critical;
		this.guardRate = charaParam.guard;
		this.guardBonus = charaParam.defbonus;
		this.bodyRadius = charaParam.bodyrange;
		this.attackRadius = charaParam.atkrange;
		this.attackFlag = charaParam.attackflag;
		this.weakFlag = charaParam.weakflag;
		this.defphysics = charaParam.defphysics;
		this.defmagic = charaParam.defmagic;
		this.atvSkillID = charaParam.skillid[0];
		this.skillCost = charaParam.skill_cost;
		this.skillparam0 = charaParam.skillparam0;
		this.skillparam1 = charaParam.skillparam1;
		this.skillparam2 = charaParam.skillparam2;
		this.skillparam3 = charaParam.skillparam3;
		this.skillparam4 = charaParam.skillparam4;
		this.skillparam5 = charaParam.skillparam5;
		this.skillparam6 = charaParam.skillparam6;
		this.skillflag = charaParam.skillflag;
		this.iparam0 = charaParam.iparam0;
		this.skillText = charaParam.sptext;

		this.pattern0 = charaParam.pattern0;
		this.pattern1 = charaParam.pattern1;
		this.pattern2 = charaParam.pattern2;
		this.pattern3 = charaParam.pattern3;
		this.pattern4 = charaParam.pattern4;
		this.pattern5 = charaParam.pattern5;
		this.pattern6 = charaParam.pattern6;
		this.pattern7 = charaParam.pattern7;
		this.pattern8 = charaParam.pattern8;

		this.modelName = charaParam.model_name;
		this.motionID = charaParam.motionid;
		this.effectFlag = charaParam.effectid;
		this.SPMotionName = charaParam.spmotname;
		this.SPChargeMotionName = charaParam.chargemotion;
		this.SPChargeTime = charaParam.charge;
		// Base attack is iniap scaled by 0.1 and truncated; for example, 1234 becomes 123. Skill
		// attack starts equal to it.
		this.normalAtk = (int)(charaParam.iniap * 0.1f);
		this.skillAtk = this.normalAtk;
		this.weaponFlag = 0L;
		this.hp = charaParam.inihp;
		this.hpMax = charaParam.inihp;
		this.inv_hpMax = 0.0f;
		if (this.hpMax != 0)
		{
			this.inv_hpMax = 1.0f / this.hpMax;
		}
		this.weaponID = charaParam.weaponid;
		this.weaponLV = 1;
		this.lv = 1;
		this.WeaponSkillParam = null;
		this.WeaponParam = null;
		this.weaponAtk = 0;
		this.weaponGuardBonus = 0;
		this.weaponCriticalRate = 0f;
		this.weaponHeal = 0;
		this.weaponHealArea = 0f;
		this.weaponHP = 0;
		this.weaponContAtk = 0f;
		this.weaponSkillAtk = 0f;
		this.weaponMove = 0f;
		this.weaponWeight = 0f;
		this.weaponPhysical = 0f;
		this.weaponMagical = 0f;
		this.weaponBadStatus = 0f;
		this.Aparam = charaParam.Aparam;
		this.revision = charaParam.revision;
		this.CRIrevision = charaParam.CRIrevision;
		this.atknumber = charaParam.atknumber;
		this.CRInumber = charaParam.CRInumber;
		this.gaugeoffset = charaParam.hp_offset;
		// A zero revision or particle count in master data falls back to 1.
		if (Mathf.Abs(this.revision) <= float.Epsilon)
		{
			this.revision = 1.0f;
		}
		if (Mathf.Abs(this.CRIrevision) <= float.Epsilon)
		{
			this.CRIrevision = 1.0f;
		}
		if (this.atknumber == 0)
		{
			this.atknumber = 1;
		}
		if (this.CRInumber == 0)
		{
			this.CRInumber = 1;
		}

		if (bInitSkill && charaParam.skillid != null)
		{
			int weapon_skill_id = 0;
			if (charaParam.skillid.Length >= 3 && charaParam.IsPlayer())
			{
				//バトル時の武器スキル（３番目を取得する）
				weapon_skill_id = charaParam.skillid[2];
			}

			// Slot 0 is the auto-skill id kept in atvSkillID; slots from index 1 are appended to
			// the current list when they exist and have an ability.
			int num_skill = charaParam.skillid.Length - 1;
			List<skillParameter> list = new List<skillParameter>(_listSkill);
			for (int i = 0; i < num_skill; i++)
			{
				int skill_id = charaParam.skillid[i + 1];
				if (skill_id != 0)
				{
					skillParameter param = DataManager.skill.get(skill_id);
					if (param != null)
					{
						if (param.ability != ABILITY_TYPE.NONE)
						{
							list.Add(param);
						}
					}
				}
			}

			if (list.Count > 0)
			{
				this._listSkill = list.ToArray();
			}
			else
			{
				this._listSkill = new skillParameter[0];
			}
			setupAbilityFlag();
		}

		// Shield is cleared first. For SHIELD-job characters, a shield in weapon slot 2 takes
		// priority (node index 2), and a shield main weapon is the fallback (node index 1).
		UseShield = false;
		HaveShield = false;
		ShieldLife = 0;
		ShieldNodeIndex = -1;
		{
			int weaponid = charaParam.weaponid;
			weaponParameter wparam = DataManager.weapon.get(weaponid);
			if (jobType == JOB_TYPE.SHIELD)
			{
				int weaponid2 = charaParam.weaponid2;
				weaponParameter wparam2 = DataManager.weapon.get(weaponid2);
				if (wparam2 != null)
				{
					WeaponKind wtype = wparam2.type;
					if (wtype == WeaponKind.SHIELD)
					{
						UseShield = true;
						HaveShield = true;
						ShieldLife = 1;
						ShieldNodeIndex = 2; //武器２にシールド指定がある場合
					}
				}
				if (UseShield == false && wparam != null)
				{
					WeaponKind wtype = wparam.type;
					if (wtype == WeaponKind.SHIELD)
					{
						UseShield = true;
						HaveShield = true;
						ShieldLife = 1;
						ShieldNodeIndex = 1; //武器のシールド指定がある場合はこっち
					}
				}
			}
			// Attack flag derived from the main weapon's kind; StrengthWeapon heals test it
			// against their skill flag.
			this.weaponTypeAttackFlag = 0;
			if (wparam != null)
			{
				WeaponKind wtype = wparam.type;
				this.weaponTypeAttackFlag = Constants.WeaponKind2AttackFlag(wtype);
			}
		}
		
		this.fieldMoveSpeed = 1.0f;
	}

	/// <summary>
	/// Expands sub-skills and then rebuilds, in order: ability bits, skill-based stat changes,
	/// healer settings and boss patterns.
	/// </summary>
	public void PostCharaCreate()
	{
		List<skillParameter> list = new List<skillParameter>(this._listSkill);
		addSubAbility(ref list);

		if (list.Count > 0)
		{
			this._listSkill = list.ToArray();
		}
		else
		{
			this._listSkill = new skillParameter[0];
		}

		setupAbilityFlag();
		ability_upskilling();
		initHealerParam();
		makeExAttackPatternList();
	}
	
	// 特殊能力のままパラメータに反映されないものを、選別して代入
	internal void UpdateParam()
	{
		// 自身のbehaviorに関することを代入しているので
		if (this._nUpdateCount == 0 || (this._nUpdateCount + this.myCharaBehavior._index) % 9 == 0)
		{
			// The cached attack and defence values refresh on the first update and whenever
			// (_nUpdateCount + _index) % 9 == 0, spreading the work across characters; for
			// example, index 4 refreshes at counts 5, 14 and 23.
			eCharaType self_type = this.myCharaBehavior._type;
			this._AbilityAttackValue = this.GetAbilityAttack(self_type, null, true, eDamageType.Normal);
			this._AbilityDefenceValue = this.GetAbilityDefence(self_type, null, true, eDamageType.Normal);
		}

		// Ability state advances on every call, and the update count rises afterwards, so count 0
		// marks the first pass.
		update_ability();
		this._nUpdateCount++;
	}

	private void update_ability()
	{
		// Outside the Battle sequence nothing advances: no timers, heals or mana cycle.
		BattleManager.eBattleSeq seq = BattleManager.Get().GetBattleSequence();
		if (seq != BattleManager.eBattleSeq.Battle) return;

		float f = Time.deltaTime;

		// Every timer here uses the frame's Time.deltaTime.
		update_ManaCycle(Time.deltaTime);

		if (_abilityPositionList.Count > 0)
		{
			_abilityPositionData.init();

			for (int i = 0; i < _abilityPositionList.Count; i++)
			{
				cAbilityPositionWork work = _abilityPositionList[i];
				skillParameter p = work._abilityPosition;

				bool bArea = false;
				float param6 = p.param6;
				float myPos_x = _myCharaBehavior.cachedTransform.position.x;
				// With param0 0, the area is x at or beyond groundWidth × boxWidth − param6. With
				// any other value, it is x at or below param6 × areaRange.
				if ((int)p.param0 == 0)
				{
					// 自陣から一定距離奥
					float playerEnemyBorder = GroundManager.groundWidth * GroundManager.boxWidth;
					if (myPos_x >= playerEnemyBorder - param6) bArea = true;
				}
				else
				{
					// フィールドの位置から見て、自陣から一定距離手前
					float areaRange = 1.0f;
					// areaRange is a third of the width left after the player area; for example,
					// groundWidth 10 and playerAreaWidth 4 give 2. A difference of exactly 3 keeps
					// 1, which is the same result.
					int areaDifWidth = GroundManager.groundWidth - GroundManager.playerAreaWidth;
					if (areaDifWidth != 3)
					{
						areaRange = areaDifWidth * (1.0f / 3.0f);
					}

					if (myPos_x <= param6 * areaRange) bArea = true;
				}

				// Only transitions change state: entry zeroes the heal countdown and exit loads
				// param5.
				if (bArea == true && work._bArea == false)
				{
					// 範囲内に入った
					work._bArea = true;
					work._areaWaitTime = 0f;
				}
				else if (bArea == false && work._bArea == true)
				{
					// 範囲外に出た
					work._bArea = false;
					work._areaWaitTime = p.param5;
				}

				if (work._bArea == true)
				{
					// While inside the area with a non-zero param4, the character heals param4 ×
					// hpMax every param5 seconds; for example, 0.05 × 4000 gives 200.
					if (Mathf.Abs(p.param4) > float.Epsilon)
					{
						work._areaWaitTime -= f;
						if (work._areaWaitTime <= 0f)
						{
							work._areaWaitTime = p.param5;
							int heal_num = (int)(p.param4 * hpMax);
							_myCharaBehavior.Heal(heal_num, 0L, false, _myCharaBehavior, eDamageType.Normal);
						}
					}

					// Factors from every in-area work multiply together, so two works at 1.2 give
					// 1.44.
					_abilityPositionData._attack *= p.param1;
					_abilityPositionData._move *= p.param2;
					_abilityPositionData._guard *= p.param3;
				}
			}
		}

		if (_abilityHitNormalList.Count > 0)
		{
			_abilityHitNormalData.init();
			for (int i = 0; i < _abilityHitNormalList.Count; i++)
			{
				cAbilityHitNormalWork work = _abilityHitNormalList[i];
				skillParameter p = work._ability;


				#region 現在稼働中の能力効果の処理
				// While active, any new hit refreshes the duration to param5 and moves the
				// baseline. With no new hit the duration counts down, and at zero the effect stops
				// with the baseline set to the current count.
				if (work._bUse == true)
				{
					int hitNum = _nAttackNum;
					if (hitNum > work._attackCount)
					{
						// 続いて攻撃が当たった場合は延命
						work._attackWaitTime = p.param5;
						work._attackCount = hitNum;
					}
					else
					{
						// 稼働時間をみる
						work._attackWaitTime -= f;

						if (work._attackWaitTime <= 0f)
						{
							work._bUse = false;
							work._attackCount = hitNum;
						}
					}
				}
				#endregion

				#region 効果時間が切れた場合、以下のチェックを行う
				else
				{
					// 攻撃回数確認
					int prev_hitNum = work._attackCount;
					// Activates once hits since the baseline reach param0; for example, param0 3
					// with baseline 10 activates at total 13. A param0 of 0 or less activates on
					// the next update without a new hit.
					int hitNum = _nAttackNum;
					int check_num = hitNum - prev_hitNum;
					if (check_num >= (int)p.param0)
					{
						work._bUse = true;
						work._attackWaitTime = p.param5;
						work._attackCount = hitNum;
					}
				}
				#endregion

				// Active works multiply their factors together and mark the combined data as
				// powered up.
				if (work._bUse)
				{
					// 使用中
					_abilityHitNormalData._bPowerup = true;
					_abilityHitNormalData._attackNormal *= p.param1;
					_abilityHitNormalData._attackSkill *= p.param2;
					_abilityHitNormalData._move *= p.param3;
					_abilityHitNormalData._guard *= p.param4;

					long flag = p.flag;
					int jsskindex = (int)p.param6;
					switch (jsskindex)
					{
					case 1:
						_abilityHitNormalData._attackFlagSkill |= flag;
						break;
					case 2:
						_abilityHitNormalData._attackFlagNormal |= flag;
						_abilityHitNormalData._attackFlagSkill |= flag;
						break;
					default:
						_abilityHitNormalData._attackFlagNormal |= flag;
						break;
					}

					// Keeps the longest remaining duration among active works;
					// getHitNormalLongestTime reports it.
					if (_abilityHitNormalData._longTime < work._attackWaitTime)
					{
						_abilityHitNormalData._longTime = work._attackWaitTime;
					}
				}
			}
		}

		if (_abilityHitNormalPlusList.Count > 0)
		{
			_abilityHitNormalPlusData.init();
			for (int i = 0; i < _abilityHitNormalPlusList.Count; i++)
			{
				cAbilityHitNormalPlusWork work = _abilityHitNormalPlusList[i];
				skillParameter p = work._ability;

				//param0(0:両方カウント　1:攻撃　2:スキル　3:-)
				int hitNum = _nAttackNum;
				// Counter choice must match the one used when the work was created, or the first
				// comparison would mix counters.
				int check_param0 = (int)p.param0;
				if (check_param0 == 1)
				{
					hitNum = _nNomalAttackNum;
				}
				else if (check_param0 == 2)
				{
					hitNum = _nSkillAttackNum;
				}
				else
				{
					hitNum = _nAttackNum;
				}

				#region 現在稼働中の能力効果の処理
				if (work._bUse)
				{
					// While active, each new hit adds the params times the number of new hits; for
					// example, param1 0.1 and three new hits add 0.3 to the attack sum.
					if (hitNum > work._attackCount)
					{
						//攻撃した場合
						int check_num = hitNum - work._attackCount;
						work._attackWaitTime = p.param5; //継続時間
						work._attackCount = hitNum;
						work._sum_attackNormal += p.param1 * (float)check_num;
						work._sum_attackSkill += p.param2 * (float)check_num;
						work._sum_move += p.param3 * (float)check_num;
						work._sum_guard += p.param4 * (float)check_num;
					}
					else
					{
						//攻撃していない場合
						// 稼働時間
						work._attackWaitTime -= f;

						if (work._attackWaitTime <= 0f)
						{
							work._bUse = false;
							work._attackCount = hitNum;
							work.initSumValue();
						}
					}
				}
				#endregion

				#region 効果時間が切れた場合、以下のチェックを行う
				else
				{
					// 攻撃回数確認
					int check_num = hitNum - work._attackCount;

					// When inactive, any new hit activates the effect with a single step of each
					// param, however many hits occurred.
					if (check_num > 0)       //攻撃した
					{
						work._bUse = true;
						work._attackWaitTime = p.param5; //継続時間
						work._attackCount = hitNum;

						work.initSumValue();
						work._sum_attackNormal += p.param1;
						work._sum_attackSkill += p.param2;
						work._sum_move += p.param3;
						work._sum_guard += p.param4;
					}
				}
				#endregion

				if (work._bUse)
				{
					_abilityHitNormalPlusData._bPowerup = true;
					// Unlike HitNormal, sums add to the base 1, and guard subtracts because lower
					// guard means less damage taken; for example, a guard sum of 0.2 gives 0.8.
					_abilityHitNormalPlusData._attackNormal += work._sum_attackNormal;
					_abilityHitNormalPlusData._attackSkill += work._sum_attackSkill;
					_abilityHitNormalPlusData._move += work._sum_move;
					_abilityHitNormalPlusData._guard -= work._sum_guard;//ガード率のため

					if (_abilityHitNormalPlusData._longTime < work._attackWaitTime)
					{
						_abilityHitNormalPlusData._longTime = work._attackWaitTime;
					}
				}

				// Clamped after each work's contribution, so later works add to an already clipped
				// total.
				_abilityHitNormalPlusData.clipSumValue();
			}
		}

		if (_abilityGuardUpList.Count > 0)
		{
			_abilityGuardUpData.init();
			for (int i = 0; i < _abilityGuardUpList.Count; i++)
			{
				cAbilityGuardUpWork work = _abilityGuardUpList[i];
				skillParameter p = work._ability;
				#region 現在稼働中の能力効果の処理
				if (work._bUse == true)
				{
					// Uses the work's own counter, which incGuardNum raises only for qualifying
					// guards.
					int guardNum = work._nGuardNum;

					if (guardNum > work._guardCount)
					{
						// 続いてガードしたら継続
						work._guardWaitTime = p.param5;
						work._guardCount = guardNum;
					}
					else
					{
						// 稼働時間をみる
						work._guardWaitTime -= f;

						if (work._guardWaitTime <= 0f)
						{
							work._bUse = false;
							work._guardCount = guardNum;
						}
					}
				}
				#endregion

				#region 効果時間が切れた場合、以下のチェックを行う
				else
				{
					// ガード回数確認
					int prev_guardNum = work._guardCount;
					int guardNum = work._nGuardNum;
					int check_num = guardNum - prev_guardNum;
					// Activation needs param0 qualifying guards since the baseline, and it shows
					// attack-up or guard-up status when the params would raise attack or lower
					// damage taken.
					if (check_num >= (int)p.param0)
					{
						work._bUse = true;
						work._guardWaitTime = p.param5;
						work._guardCount = guardNum;

						if (p.param1 > 1f || p.param2 > 1f)
						{
							//バフ(攻撃力up)
							_myCharaBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.AttackUp, false);
						}
						if (p.param4 < 1f)
						{
							//バフ(防御力up)
							_myCharaBehavior._statusGage.SetResultStatus(StatusMessage.eStatusType.GuardUp, false);
						}
					}
				}
				#endregion

				if (work._bUse)
				{
					// 使用中
					_abilityGuardUpData._attackNormal *= p.param1;
					_abilityGuardUpData._attackSkill *= p.param2;
					_abilityGuardUpData._move *= p.param3;
					_abilityGuardUpData._guard *= p.param4;
				}
			}
		}

		if (_abilityCharaCountList.Count > 0)
		{
			// Recounts on the first update and on every third update, offset by index. Factors
			// hold their values between recounts.
			if (this._nUpdateCount == 0 || (this._nUpdateCount + this.myCharaBehavior._index) % 3 == 0)
			{
				this._listMemberListBuf.Clear();
				BattleManager.Get().GetMemberList(this._listMemberListBuf, this.myCharaBehavior._type, true, false, true, true);
				List<CharaBehavior> listCharaFront = this._listMemberListBuf;

				_abilityCharaCountData.init();
				for (int i = 0; i < _abilityCharaCountList.Count; i++)
				{
					cAbilityCharaCountWork work = _abilityCharaCountList[i];
					skillParameter p = work._ability;

					int countNum = 0;
					Vector3 pos = myCharaBehavior.cachedTransform.position;
					// Only members passing the job filter count, compared by x position against
					// this character.
					for (int j = 0; j < listCharaFront.Count; j++)
					{
						CharaBehavior listChara = listCharaFront[j];
						Vector3 pos2 = listChara.cachedTransform.position;
						bool jobCheck = false;
						if (work._CountJob == 0)
						{
							jobCheck = true;
						}
						else
						{
							if (Constants.GetJobFlag(work._CountJob, listChara._param.jobType) == true)
							{
								jobCheck = true;
							}
						}

						if (jobCheck == true)
						{
							//ジョブOK
							if (work._bCountFront == true)
							{
								//味方側が前方チェック
								if (pos.x > pos2.x)
								{
									countNum++;
								}
							}
							else
							{
								//敵側が前方チェック
								if (pos.x < pos2.x)
								{
									countNum++;
								}
							}
						}
					}

					// Unlisted comparison modes fall into the at-least test.
					bool bIfOk = false;
					switch (work._kIf)
					{
					default:
					case cAbilityCharaCountWork.eIfEnum.kUp:
						if (countNum >= (int)p.param0) bIfOk = true;
						break;

					case cAbilityCharaCountWork.eIfEnum.kEq:
						if (countNum == (int)p.param0) bIfOk = true;
						break;

					case cAbilityCharaCountWork.eIfEnum.kDn:
						if (countNum <= (int)p.param0) bIfOk = true;
						break;
					}

					if (bIfOk)
					{
						// On activation with healing enabled, the heal timer loads param5, so the
						// first heal comes one interval later.
						if ((work._bUse == false) && work._bHeal) work._healTime = p.param5;
						// 使用OK
						work._bUse = true;
					}
					else
					{
						work._bUse = false;
					}

					if (work._bUse == true)
					{
						// 使用中
						_abilityCharaCountData._attackNormal *= p.param1;
						_abilityCharaCountData._move *= p.param2;
						_abilityCharaCountData._guard *= p.param3;
					}
				}
				this._listMemberListBuf.Clear();
			}


			// Healing runs every frame for active healing works, independent of the staggered
			// recount; each heal restores param4 × hpMax.
			for (int i = 0; i < _abilityCharaCountList.Count; i++)
			{
				cAbilityCharaCountWork work = _abilityCharaCountList[i];
				if (work._bUse == false || work._bHeal == false) continue;

				work._healTime -= f;
				if (work._healTime <= 0)
				{
					// 回復
					work._healTime = work._ability.param5;

					int heal_num = (int)(hpMax * work._ability.param4);
					myCharaBehavior.Heal(heal_num, 0L, false, myCharaBehavior, eDamageType.Normal);
				}
			}
		}

		// Every param6 seconds each work heals param5 HP, a flat amount, to same-side members
		// whose weapon attack flag shares a bit with the skill flag.
		if (_abilityStrengthWeaponList != null && _abilityStrengthWeaponList.Count > 0)
		{
			this._listMemberListBuf.Clear();
			BattleManager.Get().GetMemberList(this._listMemberListBuf, this.myCharaBehavior._type, true, false, true, false);
			for (int i = 0; i < _abilityStrengthWeaponList.Count; ++i)
			{
				cAbilityStrengthWeaponWork work = _abilityStrengthWeaponList[i];
				work._timer -= f;

				if (work._timer <= 0)
				{
					work._timer = work._ability.param6;

					int heal_num = (int)work._ability.param5;

					long attackFlag = work._ability.flag;

					// The owner is included only when param0 is 1; other members only need a
					// matching flag.
					bool caster = ((int)work._ability.param0 == 1);

					for (int j = 0; j < this._listMemberListBuf.Count; ++j)
					{
						CharaBehavior behavior = this._listMemberListBuf[j];

						bool bCheck = false;

						//キャスターかどうか
						if (this.myCharaBehavior != behavior ||
							(caster == true && this.myCharaBehavior == behavior))
						{
							bCheck = true;
						}

						//アタックフラグ
						if (bCheck)
						{
							long chara_attackFlag = behavior._param.weaponTypeAttackFlag;
							if ((chara_attackFlag & attackFlag) == 0L)
							{
								//合致するアタックフラグが無い
								bCheck = false;
							}
						}

						if (bCheck)
						{
							//回復効果
							behavior.Heal(heal_num, 0L, false, this.myCharaBehavior, eDamageType.Normal);
						}
					}
				}
			}
			this._listMemberListBuf.Clear();
		}

		if (_abilityStateCountList != null && _abilityStateCountList.Count > 0)
		{
			// Offset by one from the CharaCount schedule so the two recounts fall on different
			// updates; for index 0, CharaCount runs at counts 3, 6, 9 and StateCount at 2, 5, 8.
			if (this._nUpdateCount == 0 || (this._nUpdateCount + this.myCharaBehavior._index + 1) % 3 == 0)
			{
				_abilityStateCountData.init();

				for (int i = 0; i < _abilityStateCountList.Count; ++i)
				{
					cAbilityStateCountWork work = _abilityStateCountList[i];

					int badstateCount = 0;

					this._listMemberListBuf.Clear();
					BattleManager.Get().GetMemberList(this._listMemberListBuf, work._Charatype, true, false, true, false);
					for (int j = 0; j < this._listMemberListBuf.Count; ++j)
					{
						CharaBehavior behavior = this._listMemberListBuf[j];

						CharaStatus stat = behavior._charaStatus;

						if (stat.isBadState(work._ability.flag))
						{
							badstateCount++;
						}
					}
					this._listMemberListBuf.Clear();

					// Only skills that find at least one afflicted character change the factors;
					// otherwise they stay at 1.
					if (badstateCount > 0)
					{
						//実行
						_abilityStateCountData._attackNormal *= work._ability.param1 + work._ability.param4 * (float)badstateCount;
						_abilityStateCountData._move *= work._ability.param2 + work._ability.param5 * (float)badstateCount;
						_abilityStateCountData._guard *= work._ability.param3 - work._ability.param6 * (float)badstateCount;
					}
				}

				_abilityStateCountData.clipValue();
			}
		}

		if (_abilityStateCountHealList != null && _abilityStateCountHealList.Count > 0)
		{
			for (int i = 0; i < _abilityStateCountHealList.Count; ++i)
			{
				cAbilityStateCountHealWork work = _abilityStateCountHealList[i];

				work._timer -= f;
				// The timer starts at 0, so the first battle update checks immediately; later
				// checks come every param2 seconds.
				if (work._timer <= 0)
				{
					work._timer = work._ability.param2;

					int badstateCount = 0;

					this._listMemberListBuf.Clear();
					BattleManager.Get().GetMemberList(this._listMemberListBuf, work._Charatype, true, false, true, false);
					for (int j = 0; j < this._listMemberListBuf.Count; ++j)
					{
						CharaBehavior behavior = this._listMemberListBuf[j];

						CharaStatus stat = behavior._charaStatus;

						if (stat.isBadState(work._ability.flag))
						{
							badstateCount++;
						}
					}
					this._listMemberListBuf.Clear();

					if (badstateCount > 0)
					{
						//回復
						float heal_param = work._ability.param1 + work._ability.param3 * (float)badstateCount;
						// Heal share grows with afflicted count; for example, hpMax 5000 with
						// param1 0.02, param3 0.01 and two afflicted gives 0.04 × 5000 = 200.
						int heal_num = (int)(hpMax * heal_param);

						myCharaBehavior.Heal(heal_num, 0L, false, myCharaBehavior, eDamageType.Normal);
					}
				}
			}
		}

		if (_abilityChargeAttackList != null && _abilityChargeAttackList.Count > 0)
		{
			bool bAttack = false;

			// Charging happens only outside the listed attack modes; during an attack the Temp
			// totals stay at 1 for that frame.
			eBehaviorMode mode = myCharaBehavior.GetBehaviorMode();

			if (mode == eBehaviorMode.AttackLine ||
				mode == eBehaviorMode.AttackNear ||
				mode == eBehaviorMode.ExAttack ||
				mode == eBehaviorMode.JumpAttack ||
				mode == eBehaviorMode.Skill ||
				mode == eBehaviorMode.AttackDragon)
			{
				//攻撃のモード
				bAttack = true;
			}

			bool bChargeAttack = false;
			bool bChargeMaxAttack = false;

			_abilityChargeAttackDataTemp.init();

			if (!bAttack)
			{
				for (int i = 0; i < _abilityChargeAttackList.Count; i++)
				{
					cAbilityChargeAttackWork work = _abilityChargeAttackList[i];
					// Each full param3 cycle adds one step and keeps the remainder, so a long
					// frame is not lost.
					work._timer += f;

					float maxMaxTime = work._ability.param3;

					if (work._timer >= maxMaxTime)
					{
						work._timer -= maxMaxTime; //サイクル

						bool bNormalUP = false;
						bool bSkillUP = false;

						float sattack = work._ability.param0;
						float skattack = work._ability.param1;
						// A zero step means that bonus does not take part in the max check below.
						if (Mathf.Abs(sattack) > float.Epsilon)
						{
							bNormalUP = true;
							work._attackNormal += sattack;
						}

						if (Mathf.Abs(skattack) > float.Epsilon)
						{
							bSkillUP = true;
							work._attackSkill += skattack;
						}

						if (work._attackNormal < 0.0f)
						{
							work._attackNormal = 0.0f;
						}

						if (work._attackSkill < 0.0f)
						{
							work._attackSkill = 0.0f;
						}

						// Both bonuses are limited to 0 and param2; for example, step 0.2 with cap
						// 1.0 reaches the cap after five cycles.
						float maxAttack = work._ability.param2;
						if (work._attackNormal > maxAttack)
						{
							work._attackNormal = maxAttack;
						}

						if (work._attackSkill > maxAttack)
						{
							work._attackSkill = maxAttack;
						}

						// Max charge is reached when every non-zero bonus has hit the cap;
						// otherwise this cycle counts as normal charging.
						if ((bNormalUP == false || (bNormalUP == true && work._attackNormal >= maxAttack)) &&
							(bSkillUP == false || (bSkillUP == true && work._attackSkill >= maxAttack)))
						{
							//ＭＡＸ
							bChargeMaxAttack = true;
						}
						else
						{
							//ＭＡＸでない
							bChargeAttack = true;
						}
					}

					// Temp totals are 1 plus every work's bonus; isAbilityAttackPowerUp reads them
					// as in-progress charge.
					_abilityChargeAttackDataTemp._attackNormal += work._attackNormal;
					_abilityChargeAttackDataTemp._attackSkill += work._attackSkill;
				}
			}

			// The charging aura is created once; because init does not clear effect references, it
			// persists across frames.
			if (bChargeAttack && _abilityChargeAttackDataTemp._chargeEff == null)
			{ 
				GameObject core = Resources.Load("Effect/Prefab/BtEffect_OT_Aura_L_02") as GameObject;

				if (core != null)
				{
					_abilityChargeAttackDataTemp._chargeEff = GameObject.Instantiate(core) as GameObject;

					Vector3 offsetPos = _myCharaBehavior.cachedTransform.position + GroundManager.GetOffsetEffectBack();
					Transform tr = _abilityChargeAttackDataTemp._chargeEff.transform;
					tr.parent = _myCharaBehavior.cachedTransform;
					tr.position = offsetPos;
				}
			}
			else if (!bChargeAttack && bChargeMaxAttack && _abilityChargeAttackDataTemp._chargeMaxEff == null)
			{
				// On reaching max, the charging aura is removed after 0.5 seconds and replaced by
				// the max aura.
				if (_abilityChargeAttackDataTemp._chargeEff != null)
				{
					UnityEngine.Object.Destroy(_abilityChargeAttackDataTemp._chargeEff, 0.5f);
					_abilityChargeAttackDataTemp._chargeEff = null;
				}

				GameObject core = Resources.Load("Effect/Prefab/BtEffect_OT_Aura_S_02") as GameObject;

				if (core != null)
				{
					_abilityChargeAttackDataTemp._chargeMaxEff = GameObject.Instantiate(core) as GameObject;

					Vector3 offsetPos = _myCharaBehavior.cachedTransform.position + GroundManager.GetOffsetEffectBack();
					Transform tr = _abilityChargeAttackDataTemp._chargeMaxEff.transform;
					tr.parent = _myCharaBehavior.cachedTransform;
					tr.position = offsetPos;
				}
			}
		}
	}

	/// <summary>
	/// Called when a charged attack is released. It destroys the auras and moves the totals into
	/// the applied data as 1 plus the sum; for example, bonuses 0.4 and 0.6 give 2.0. Every work
	/// then restarts from zero.
	/// </summary>
	internal void calcAbilityChargeAttack()
	{
		if (_abilityChargeAttackList != null && _abilityChargeAttackList.Count > 0)
		{
			//溜め攻撃の合算をここで行う
			if (_abilityChargeAttackDataTemp._chargeEff != null)
			{
				UnityEngine.Object.Destroy(_abilityChargeAttackDataTemp._chargeEff);
				_abilityChargeAttackDataTemp._chargeEff = null;
			}
			if (_abilityChargeAttackDataTemp._chargeMaxEff != null)
			{
				UnityEngine.Object.Destroy(_abilityChargeAttackDataTemp._chargeMaxEff);
				_abilityChargeAttackDataTemp._chargeMaxEff = null;
			}


			_abilityChargeAttackData.init();

			for (int i = 0; i < _abilityChargeAttackList.Count; i++)
			{
				cAbilityChargeAttackWork work = _abilityChargeAttackList[i];
				_abilityChargeAttackData._attackNormal += work._attackNormal;
				_abilityChargeAttackData._attackSkill += work._attackSkill;

				work._timer = 0.0f;
				work._attackNormal = 0.0f;
				work._attackSkill = 0.0f;
			}
		}
	}

	/// <summary>
	/// Returns the applied charge rates to 1 after they have been used.
	/// </summary>
	internal void resetAbilityChargeAttack()
	{
		_abilityChargeAttackData.init();
		_abilityChargeAttackData._bAttack = false;
	}

	/// <summary>
	/// Product of every family's move factor, times the mana-cycle move factor while a cycle runs.
	/// </summary>
	internal float getAbilityMoveRate()
	{
		float mov = this._abilityPositionData._move *
						this._abilityHitNormalData._move *
						this._abilityHitNormalPlusData._move *
						this._abilityGuardUpData._move *
						this._abilityCharaCountData._move *
						this._abilityStateCountData._move;

		if (_skillManaCycle != null)
		{
			mov *= _skillManaCycle._mov;
		}

		return mov;
	}

	/// <summary>
	/// Skill-attack factors from hit, guard and charge. Position, chara-count and state-count
	/// factors enter skill damage through GetAbilityAttack instead.
	/// </summary>
	internal float getAbilitySkillAttackRate()
	{
		float atk = this._abilityHitNormalData._attackSkill *
						this._abilityHitNormalPlusData._attackSkill *
						this._abilityGuardUpData._attackSkill *
						this._abilityChargeAttackData._attackSkill;
		return atk;
	}

	/// <summary>
	/// Returns only the applied charge factor for normal attacks; the other normal-attack factors
	/// are in GetAbilityAttack.
	/// </summary>
	internal float getAbilityNormalAttackRate()
	{
		float atk = this._abilityChargeAttackData._attackNormal;
		return atk;
	}

	/// <summary>
	/// True when any attack factor exceeds 1, including the in-progress charge totals and an active
	/// mana cycle.
	/// </summary>
	internal bool isAbilityAttackPowerUp()
	{
		bool bRet = this._AbilityAttackValue > 1f ||
					this._abilityPositionData._attack > 1f ||
					this._abilityHitNormalData._attackNormal > 1f ||
					this._abilityHitNormalData._attackSkill > 1f ||
					this._abilityHitNormalPlusData._attackNormal > 1f ||
					this._abilityHitNormalPlusData._attackSkill > 1f ||
					this._abilityGuardUpData._attackNormal > 1f ||
					this._abilityGuardUpData._attackSkill > 1f ||
					this._abilityCharaCountData._attackNormal > 1f ||
					this._abilityStateCountData._attackNormal > 1f ||
					this._abilityChargeAttackDataTemp._attackNormal > 1f ||
					this._abilityChargeAttackDataTemp._attackSkill > 1f;
					
		if (_skillManaCycle != null)
		{
			bRet = bRet || _skillManaCycle._atk > 1f;
		}

		return bRet;
	}

	/// <summary>
	/// Defence values multiply damage taken, so values below 1 count as buffs.
	/// </summary>
	internal bool isAbilityDefencePowerUp()
	{
		bool bRet = this._AbilityDefenceValue < 1f ||
					this._abilityPositionData._guard < 1f ||
					this._abilityHitNormalData._guard < 1f ||
					this._abilityHitNormalPlusData._guard < 1f ||
					this._abilityGuardUpData._guard < 1f ||
					this._abilityCharaCountData._guard < 1f ||
					this._abilityStateCountData._guard < 1f;

		if (_skillManaCycle != null)
		{
			bRet = bRet || _skillManaCycle._def < 1f;
		}

		return bRet;
	}

	/// <summary>
	/// Narrower check covering only the cached value and the hit and guard families, without
	/// position, chara-count, state-count, charge or mana.
	/// </summary>
	internal bool isAbilityAttackPowerUp_First()
	{
		bool bRet = this._AbilityAttackValue > 1f ||
					this._abilityHitNormalData._attackNormal > 1f ||
					this._abilityHitNormalData._attackSkill > 1f ||
					this._abilityHitNormalPlusData._attackNormal > 1f ||
					this._abilityHitNormalPlusData._attackSkill > 1f ||
					this._abilityGuardUpData._attackNormal > 1f ||
					this._abilityGuardUpData._attackSkill > 1f;
		return bRet;
	}

	internal bool isAbilityDefencePowerUp_First()
	{
		// As in isAbilityDefencePowerUp, a damage-taken rate below 1 is the buff.
		bool bRet = this._AbilityDefenceValue < 1f ||
					this._abilityHitNormalData._guard < 1f ||
					this._abilityHitNormalPlusData._guard < 1f ||
					this._abilityGuardUpData._guard < 1f;
		return bRet;
	}

	internal bool isBattleConditionUp()
	{
		return this._bBattleConditionPowerup;
	}

	/// <summary>
	/// Returns the first skill in list order with this ability whose condition holds for the
	/// target.
	/// </summary>
	internal skillParameter GetAbility(ABILITY_TYPE type, CharaBehavior target)
	{
		if (haveAbility(type) == false)
		{
			return null;
		}

		// The same non-friend-helper rule as setupAbilityFlag; with bits already cleared for them,
		// this check is redundant but consistent.
		bool bSet = (!isHelper || isFriend);
		if (bSet && _listSkill.Length > 0)
		{
			foreach (skillParameter param in _listSkill)
			{
				if (param.ability == type && IsEnableAbility(param, target))
				{
					return param;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Same as GetAbility but scans from the end, so the last matching skill wins.
	/// </summary>
	internal skillParameter GetAbilityLast(ABILITY_TYPE type, CharaBehavior target)
	{
		if (haveAbility(type) == false)
		{
			return null;
		}

		bool bSet = (!isHelper || isFriend);
		if (bSet && _listSkill.Length > 0)
		{
			for (int i = _listSkill.Length - 1; i >= 0; i--)
			{
				skillParameter param = _listSkill[i];

				if (param.ability == type && IsEnableAbility(param, target))
				{
					return param;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// The flag variants check conditions with a null target, so TargetCID, TargetCategory and
	/// FlagKiller skills never match through them.
	/// </summary>
	internal skillParameter GetAbility(ABILITY_TYPE type, ATTACK_FLAG flag)
	{
		if (haveAbility(type) == false)
		{
			return null;
		}

		bool bSet = (!isHelper || isFriend);
		if (bSet && _listSkill.Length > 0)
		{
			foreach (skillParameter param in _listSkill)
			{

				if (param.ability == type && Constants.GetAttackFlag(param.flag, flag) && IsEnableAbility(param, null))
				{
					return param;
				}
			}
		}

		return null;
	}

	internal skillParameter GetAbilityLast(ABILITY_TYPE type, ATTACK_FLAG flag)
	{
		if (haveAbility(type) == false)
		{
			return null;
		}

		bool bSet = (!isHelper || isFriend);
		if (bSet && _listSkill.Length > 0)
		{
			for (int i = _listSkill.Length - 1; i >= 0; i--)
			{
				skillParameter param = _listSkill[i];

				if (param.ability == type && Constants.GetAttackFlag(param.flag, flag) && IsEnableAbility(param, null))
				{
					return param;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// With bHigh true, a later skill with param0 greater than or equal to the current one replaces
	/// it, so the maximum wins and ties go to the later skill. With bHigh false, the minimum wins
	/// and ties keep the earlier skill; for example, values 2, 5, 5 with bHigh true pick the third.
	/// </summary>
	internal skillParameter GetAbility_Param0(ABILITY_TYPE type, CharaBehavior target, bool bHigh)
	{
		if (haveAbility(type) == false)
		{
			return null;
		}

		bool bSet = (!isHelper || isFriend);

		skillParameter p = null;

		if (bSet && _listSkill.Length > 0)
		{
			foreach (skillParameter param in _listSkill)
			{
				if (param.ability == type && IsEnableAbility(param, target))
				{
					if (p == null)
					{
						p = param;
					}
					else
					{
						if ((param.param0 >= p.param0) == bHigh)
						{
							p = param;
						}
					}
				}
			}
		}

		return p;
	}

	/// <summary>
	/// Same selection as the target version, restricted to skills whose flag matches and checked
	/// with no target.
	/// </summary>
	internal skillParameter GetAbility_Param0(ABILITY_TYPE type, ATTACK_FLAG flag, bool bHigh)
	{
		if (haveAbility(type) == false)
		{
			return null;
		}

		bool bSet = (!isHelper || isFriend);

		skillParameter p = null;


		if (bSet && _listSkill.Length > 0)
		{
			foreach (skillParameter param in _listSkill)
			{

				if (param.ability == type && Constants.GetAttackFlag(param.flag, flag) && IsEnableAbility(param, null))
				{
					if (p == null)
					{
						p = param;
					}
					else
					{
						if ((param.param0 >= p.param0) == bHigh)
						{
							p = param;
						}
					}
				}
			}
		}

		return p;
	}

	/// <summary>
	/// Same max or min selection rule, compared on param1.
	/// </summary>
	internal skillParameter GetAbility_Param1(ABILITY_TYPE type, CharaBehavior target, bool bHigh)
	{
		if (haveAbility(type) == false)
		{
			return null;
		}

		bool bSet = (!isHelper || isFriend);

		skillParameter p = null;

		if (bSet && _listSkill.Length > 0)
		{
			foreach (skillParameter param in _listSkill)
			{
				if (param.ability == type && IsEnableAbility(param, target))
				{
					if (p == null)
					{
						p = param;
					}
					else
					{
						if ((param.param1 >= p.param1) == bHigh)
						{
							p = param;
						}
					}
				}
			}
		}

		return p;
	}

	internal skillParameter GetAbility_Param1(ABILITY_TYPE type, ATTACK_FLAG flag, bool bHigh)
	{
		if (haveAbility(type) == false)
		{
			return null;
		}

		bool bSet = (!isHelper || isFriend);

		skillParameter p = null;

		if (bSet && _listSkill.Length > 0)
		{
			foreach (skillParameter param in _listSkill)
			{

				if (param.ability == type && Constants.GetAttackFlag(param.flag, flag) && IsEnableAbility(param, null))
				{
					if (p == null)
					{
						p = param;
					}
					else
					{
						if ((param.param1 >= p.param1) == bHigh)
						{
							p = param;
						}
					}
				}
			}
		}

		return p;
	}

	/// <summary>
	/// Same max or min selection rule, compared on param2.
	/// </summary>
	internal skillParameter GetAbility_Param2(ABILITY_TYPE type, CharaBehavior target, bool bHigh)
	{
		if (haveAbility(type) == false)
		{
			return null;
		}

		bool bSet = (!isHelper || isFriend);

		skillParameter p = null;

		if (bSet && _listSkill.Length > 0)
		{
			foreach (skillParameter param in _listSkill)
			{
				if (param.ability == type && IsEnableAbility(param, target))
				{
					if (p == null)
					{
						p = param;
					}
					else
					{
						if ((param.param2 >= p.param2) == bHigh)
						{
							p = param;
						}
					}
				}
			}
		}

		return p;
	}

	internal skillParameter GetAbility_Param2(ABILITY_TYPE type, ATTACK_FLAG flag, bool bHigh)
	{
		if (haveAbility(type) == false)
		{
			return null;
		}

		bool bSet = (!isHelper || isFriend);

		skillParameter p = null;

		if (bSet && _listSkill.Length > 0)
		{
			foreach (skillParameter param in _listSkill)
			{

				if (param.ability == type && Constants.GetAttackFlag(param.flag, flag) && IsEnableAbility(param, null))
				{
					if (p == null)
					{
						p = param;
					}
					else
					{
						if ((param.param2 >= p.param2) == bHigh)
						{
							p = param;
						}
					}
				}
			}
		}

		return p;
	}

	/// <summary>
	/// Same max or min selection rule, compared on param3.
	/// </summary>
	internal skillParameter GetAbility_Param3(ABILITY_TYPE type, CharaBehavior target, bool bHigh)
	{
		if (haveAbility(type) == false)
		{
			return null;
		}

		bool bSet = (!isHelper || isFriend);

		skillParameter p = null;

		if (bSet && _listSkill.Length > 0)
		{
			foreach (skillParameter param in _listSkill)
			{
				if (param.ability == type && IsEnableAbility(param, target))
				{
					if (p == null)
					{
						p = param;
					}
					else
					{
						if ((param.param3 >= p.param3) == bHigh)
						{
							p = param;
						}
					}
				}
			}
		}

		return p;
	}

	internal skillParameter GetAbility_Param3(ABILITY_TYPE type, ATTACK_FLAG flag, bool bHigh)
	{
		if (haveAbility(type) == false)
		{
			return null;
		}

		bool bSet = (!isHelper || isFriend);

		skillParameter p = null;

		if (bSet && _listSkill.Length > 0)
		{
			foreach (skillParameter param in _listSkill)
			{

				if (param.ability == type && Constants.GetAttackFlag(param.flag, flag) && IsEnableAbility(param, null))
				{
					if (p == null)
					{
						p = param;
					}
					else
					{
						if ((param.param3 >= p.param3) == bHigh)
						{
							p = param;
						}
					}
				}
			}
		}

		return p;
	}

	/// <summary>
	/// Same max or min selection rule, compared on param4.
	/// </summary>
	internal skillParameter GetAbility_Param4(ABILITY_TYPE type, CharaBehavior target, bool bHigh)
	{
		if (haveAbility(type) == false)
		{
			return null;
		}

		bool bSet = (!isHelper || isFriend);

		skillParameter p = null;

		if (bSet && _listSkill.Length > 0)
		{
			foreach (skillParameter param in _listSkill)
			{
				if (param.ability == type && IsEnableAbility(param, target))
				{
					if (p == null)
					{
						p = param;
					}
					else
					{
						if ((param.param4 >= p.param4) == bHigh)
						{
							p = param;
						}
					}
				}
			}
		}

		return p;
	}

	internal skillParameter GetAbility_Param4(ABILITY_TYPE type, ATTACK_FLAG flag, bool bHigh)
	{
		if (haveAbility(type) == false)
		{
			return null;
		}

		bool bSet = (!isHelper || isFriend);

		skillParameter p = null;

		if (bSet && _listSkill.Length > 0)
		{
			foreach (skillParameter param in _listSkill)
			{

				if (param.ability == type && Constants.GetAttackFlag(param.flag, flag) && IsEnableAbility(param, null))
				{
					if (p == null)
					{
						p = param;
					}
					else
					{
						if ((param.param4 >= p.param4) == bHigh)
						{
							p = param;
						}
					}
				}
			}
		}

		return p;
	}

	/// <summary>
	/// Allocates a new list on every call; the overload below lets callers reuse one.
	/// </summary>
	internal List<skillParameter> GetAbilityList(ABILITY_TYPE type)
	{
		List<skillParameter> retObj = new List<skillParameter>(4);

		GetAbilityList(retObj, type);

		return retObj;
	}

	/// <summary>
	/// Appends without clearing ret and checks conditions with a null target, so target-dependent
	/// abilities are never added.
	/// </summary>
	internal void GetAbilityList(List<skillParameter> ret, ABILITY_TYPE type)
	{
		if (haveAbility(type) == false)
		{
			return;
		}

		bool bSet = (!isHelper || isFriend);

		if (bSet && _listSkill.Length > 0)
		{
			foreach (skillParameter param in _listSkill)
			{
				if (param.ability == type && IsEnableAbility(param, null))
				{
					ret.Add(param);
				}
			}
		}

		return;
	}

	/// <summary>
	/// Returns whether a skill's condition currently holds; every type without a case counts as
	/// enabled.
	/// </summary>
	private bool IsEnableAbility(skillParameter skill, CharaBehavior target)
	{
		bool bEnable = false;

		switch (skill.ability)
		{
		case ABILITY_TYPE.LowHP:
			// HP ratio test; for example, 1200 of 4000 gives 0.3, which passes with param0 0.3.
			// With inv_hpMax 0 the ratio reads 0.
			if ((float)this.hp * this.inv_hpMax <= skill.param0)
				bEnable = true;
			break;
		case ABILITY_TYPE.HighHP:
			if ((float)this.hp * this.inv_hpMax >= skill.param0)
				bEnable = true;
			break;
		case ABILITY_TYPE.FullHP:
			// FullHP holds when hp has reached hpMax.
			if (this.hp >= this.hpMax)
				bEnable = true;
			break;
		case ABILITY_TYPE.BossBattle:
			if (EnemyManager.Get().IsBossMode())
				bEnable = true;
			break;
		case ABILITY_TYPE.TargetCID:
			if (target != null && target._param.cid == (int)skill.param0)
				bEnable = true;
			break;
		case ABILITY_TYPE.TargetCategory:
			if (target != null && (int)target._param.genderType == (int)skill.param0)
				bEnable = true;
			break;
		case ABILITY_TYPE.TargetStage:
			// Enabled when bit param0 of the current stage's background flag is set.
			int stage = GroundManager.Get().GetStageNo();
			int flag = DataManager.battleinfo.GetBgFlag(stage);
			int num = (int)skill.param0;

			if ((flag & (1 << num)) != 0)
			{
				bEnable = true;
			}
			break;
		case ABILITY_TYPE.TargetEneset:
			// Enabled only in the battle whose id equals param0.
			if (DataManager.battle.id == (int)skill.param0)
			{
				bEnable = true;
			}
			break;
		case ABILITY_TYPE.TargetRaidID:
			// Requires raid info, a matching raid id and raid-boss battle mode.
			if (DataManager.gameinfo.raid != null &&
				DataManager.gameinfo.raid.raid_id == (int)skill.param0 &&
				DataManager.battle.getBattleMode() == BattleMode.RaidBoss)
			{
				bEnable = true;
			}
			break;
		case ABILITY_TYPE.FlagKiller:
			// Enabled when the target has any bad state named in the skill flag; the first match
			// ends the checks.
			if (target != null)
			{
				long skill_flag = skill.flag;
				if (Constants.GetAttackFlag(skill_flag, ATTACK_FLAG.FREEZE) && target._charaStatus.isStop())
				{
					bEnable = true;
				}
				else if (Constants.GetAttackFlag(skill_flag, ATTACK_FLAG.POISON) && target._charaStatus.isPoison())
				{
					bEnable = true;
				}
				else if (Constants.GetAttackFlag(skill_flag, ATTACK_FLAG.SLOW) && target._charaStatus.isSlow())
				{
					bEnable = true;
				}
				else if (Constants.GetAttackFlag(skill_flag, ATTACK_FLAG.BONE) && target._charaStatus.isBone())
				{
					bEnable = true;
				}
				else if (Constants.GetAttackFlag(skill_flag, ATTACK_FLAG.BLIND) && target._charaStatus.isBlind())
				{
					bEnable = true;
				}
				else if (Constants.GetAttackFlag(skill_flag, ATTACK_FLAG.SILENT) && target._charaStatus.isSilent())
				{
					bEnable = true;
				}
				else if (Constants.GetAttackFlag(skill_flag, ATTACK_FLAG.CURSE) && target._charaStatus.isCurse())
				{
					bEnable = true;
				}
				else if (Constants.GetAttackFlag(skill_flag, ATTACK_FLAG.CRACKUP) && target._charaStatus.isCrackup())
				{
					bEnable = true;
				}
				else if (Constants.GetAttackFlag(skill_flag, ATTACK_FLAG.DOWN) && target._charaStatus.isDown())
				{
					bEnable = true;
				}
				else if (Constants.GetAttackFlag(skill_flag, ATTACK_FLAG.MINIMUM) && target._charaStatus.isMinimum())
				{
					bEnable = true;
				}
				else if (Constants.GetAttackFlag(skill_flag, ATTACK_FLAG.MAXIMUM) && target._charaStatus.isMaximum())
				{
					bEnable = true;
				}
			}
			break;
		case ABILITY_TYPE.FlagUp:
			// Same checks as FlagKiller, but against this character's own status, which needs
			// charaStat to be set.
			if (this.charaStat != null)
			{
				long skill_flag = skill.flag;
				if (Constants.GetAttackFlag(skill_flag, ATTACK_FLAG.FREEZE) && charaStat.isStop())
				{
					bEnable = true;
				}
				else if (Constants.GetAttackFlag(skill_flag, ATTACK_FLAG.POISON) && charaStat.isPoison())
				{
					bEnable = true;
				}
				else if (Constants.GetAttackFlag(skill_flag, ATTACK_FLAG.SLOW) && charaStat.isSlow())
				{
					bEnable = true;
				}
				else if (Constants.GetAttackFlag(skill_flag, ATTACK_FLAG.BONE) && charaStat.isBone())
				{
					bEnable = true;
				}
				else if (Constants.GetAttackFlag(skill_flag, ATTACK_FLAG.BLIND) && charaStat.isBlind())
				{
					bEnable = true;
				}
				else if (Constants.GetAttackFlag(skill_flag, ATTACK_FLAG.SILENT) && charaStat.isSilent())
				{
					bEnable = true;
				}
				else if (Constants.GetAttackFlag(skill_flag, ATTACK_FLAG.CURSE) && charaStat.isCurse())
				{
					bEnable = true;
				}
				else if (Constants.GetAttackFlag(skill_flag, ATTACK_FLAG.CRACKUP) && charaStat.isCrackup())
				{
					bEnable = true;
				}
				else if (Constants.GetAttackFlag(skill_flag, ATTACK_FLAG.DOWN) && charaStat.isDown())
				{
					bEnable = true;
				}
				else if (Constants.GetAttackFlag(skill_flag, ATTACK_FLAG.MINIMUM) && charaStat.isMinimum())
				{
					bEnable = true;
				}
				else if (Constants.GetAttackFlag(skill_flag, ATTACK_FLAG.MAXIMUM) && charaStat.isMaximum())
				{
					bEnable = true;
				}
			}
			break;
		default:
			bEnable = true;
			break;
		}
		
		return bEnable;
	}

	/// <summary>
	/// With notCalc false, the previous hunt target is saved and cleared, and only the Hunt case
	/// sets it again; cached or preview calls pass true to leave it alone.
	/// </summary>
	internal float GetAbilityAttack(eCharaType ctype, CharaBehavior target, bool notCalc, eDamageType damageType)
	{
		// ハンターフラグ関連
		if (!notCalc)
		{
			this.myCharaBehavior._PreAbilityHuntTarget = this.myCharaBehavior._AbilityHuntTarget;
			this.myCharaBehavior._AbilityHuntTarget = null;   // 一旦消して、取得できたらGetAbilityのほうで入れる
		}

		float value = 1f;
		if (damageType != eDamageType.Skill)
		{
			// Non-skill damage multiplies the skill rate, status attack and every family's
			// normal-attack factor. Skill damage uses only the skill rate and the position,
			// chara-count and state-count factors.
			value = this.skillAtkRate * statusAtk * _abilityPositionData._attack * _abilityHitNormalData._attackNormal * _abilityHitNormalPlusData._attackNormal * _abilityGuardUpData._attackNormal * _abilityCharaCountData._attackNormal * _abilityStateCountData._attackNormal;

			if (_skillManaCycle != null)
			{
				value *= _skillManaCycle._atk;
			}
		}
		else
		{
			value = this.skillAtkRate * _abilityPositionData._attack * _abilityCharaCountData._attackNormal * _abilityStateCountData._attackNormal;

			if (_skillManaCycle != null)
			{
				value *= _skillManaCycle._atk;
			}
		}

		// Only the pre-filtered attack subset is scanned, and the scan is skipped for non-friend
		// helpers.
		bool bSet = (!isHelper || isFriend);
		if (bSet && _listSkill_AbilityAttackUp.Length > 0)
		{
			List<CharaBehavior> listMember = null;
			foreach (skillParameter param in _listSkill_AbilityAttackUp)
			{
				switch (param.ability)
				{
				case ABILITY_TYPE.LowHP:
				case ABILITY_TYPE.FullHP:
				case ABILITY_TYPE.BossBattle:
				case ABILITY_TYPE.TargetCID:
				case ABILITY_TYPE.TargetCategory:
				case ABILITY_TYPE.TargetStage:
				case ABILITY_TYPE.Always:
				case ABILITY_TYPE.FlagKiller:
				case ABILITY_TYPE.FlagUp:
				case ABILITY_TYPE.HighHP:
				case ABILITY_TYPE.TargetEneset:
				case ABILITY_TYPE.TargetRaidID:
					{
						if (IsEnableAbility(param, target))
						{
							value *= param.param1;
						}
					}
					break;

				case ABILITY_TYPE.BugManaAttack:
					{
						// Attack interpolates from param0 to param1 as the current mana count over
						// 8; for example, 1.0 to 1.5 with 4 mana gives 1.25. This variant also
						// applies to skill damage.
						float param0 = param.param0;
						float param1 = param.param1;

						PanelManaGage mana = InterfaceManager.Get().GetManaGagePanel();
						float num_mana = mana.GetCurrentManaNum() * 0.125f;
						float AttackRate = param0 + (param1 - param0) * num_mana;
						value *= AttackRate;
					}
					break;

				case ABILITY_TYPE.ManaAttack:
					{
						// Same interpolation, but skill damage is skipped.
						if (damageType != eDamageType.Skill)
						{
							float param0 = param.param0;
							float param1 = param.param1;

							PanelManaGage mana = InterfaceManager.Get().GetManaGagePanel();
							float num_mana = mana.GetCurrentManaNum() * 0.125f;
							float AttackRate = param0 + (param1 - param0) * num_mana;
							value *= AttackRate;
						}
					}
					break;

				case ABILITY_TYPE.Hunt:
					{
						if (target != null)
						{
							// Applies once the target has been attacked at least param0 times,
							// counted with iParam0. Normal damage uses param1, critical param2 and
							// skill param3; other damage types keep rate 1.
							int iparam = param.iParam0;
							int nparam = (int)param.param0;

							int attackedNum = target.countHuntAttacked(iparam);
							if (attackedNum >= nparam)
							{
								float rate = 1.0f;

								if (damageType == eDamageType.Normal)
								{
									rate = param.param1;
									if (!notCalc)
									{
										this.myCharaBehavior._AbilityHuntTarget = target;
										this.myCharaBehavior._AbilityHuntStatusType = (int)param.param4 == 0 ? StatusMessage.eStatusType.StrengthHunt : StatusMessage.eStatusType.StrongHunt;
									}
								}
								else if (damageType == eDamageType.Critical)
								{
									rate = param.param2;
									if (!notCalc)
									{
										this.myCharaBehavior._AbilityHuntTarget = target;
										this.myCharaBehavior._AbilityHuntStatusType = (int)param.param4 == 0 ? StatusMessage.eStatusType.StrengthHunt : StatusMessage.eStatusType.StrongHunt;
									}
								}
								else if (damageType == eDamageType.Skill)
								{
									rate = param.param3;
									if (!notCalc)
									{
										this.myCharaBehavior._AbilityHuntTarget = target;
										this.myCharaBehavior._AbilityHuntStatusType = (int)param.param4 == 0 ? StatusMessage.eStatusType.StrengthHunt : StatusMessage.eStatusType.StrongHunt;
									}
								}

								value *= rate;
							}
						}
					}
					break;

				case ABILITY_TYPE.HeroOne:
					{
						// The scratch member list is filled once per call and reused by every
						// HeroOne skill in the loop.
						if (listMember == null)
						{
							this._listMemberListBuf.Clear();
							BattleManager.Get().GetMemberList(this._listMemberListBuf, ctype, false, false, true, false);

							listMember = this._listMemberListBuf;
						}

						int field_jobFlag = (ctype == eCharaType.PLAYER) ?
										(PlayerManager.Get().FieldJobType) :
										(EnemyManager.Get().FieldJobType);

						// Every job bit of iParam0 must be present on the field, and at least
						// param0 active members must have one of those jobs.
						int jobFlag = param.iParam0;
						if ((field_jobFlag & jobFlag) == jobFlag)
						{
							int num = (int)(param.param0);
							int onCount = 0;
							for (int i = 0; i < listMember.Count; ++i)
							{
								CharaBehavior listChara = listMember[i];

								if (listChara._isActive && ((1 << (int)listChara._param.jobType) & (jobFlag)) != 0)
								{
									onCount++;
								}
							}

							if (onCount >= num)
							{
								float atk = param.param1;
								value *= atk;
							}
						}
					}
					break;

				case ABILITY_TYPE.HoldMana:
					{
						int jobFlag = param.iParam0;
						int num = (int)(param.param0);
						// param6 0 uses the any-match mana check; any other value uses the
						// all-match check, both with iParam0 jobs and param0 count.
						bool mode_or = ((int)param.param6 == 0) ? true : false;

						PanelManaGage mana = InterfaceManager.Get().GetManaGagePanel();
						bool bCheck = (mode_or) ? mana.isCurrentManaJob_or(jobFlag, num) : mana.isCurrentManaJob_and(jobFlag, num);

						if (bCheck)
						{
							float atk = param.param1;
							value *= atk;
						}
					}
					break;

				default:
					break;
				}
			}
			this._listMemberListBuf.Clear();
		}

		// Players also multiply in a party-wide factor from PlayerManager.
		if (ctype == eCharaType.PLAYER)
		{
			value *= PlayerManager.Get().GetAbilityAttack(this, target, notCalc, damageType);
		}

		return value;
	}

	internal float GetAbilityWalkSpeed(eCharaType ctype)
	{
		// Starts from the skill move rate times the field move speed and multiplies each
		// applicable skill's param2.
		float value = skillMovRate * fieldMoveSpeed;
		bool bSet = (!isHelper || isFriend);
		if (bSet && _listSkill_AbilityMoveUp.Length > 0)
		{
			List<CharaBehavior> listMember = null;
			foreach (skillParameter param in _listSkill_AbilityMoveUp)
			{
				switch (param.ability)
				{
				case ABILITY_TYPE.LowHP:
				case ABILITY_TYPE.FullHP:
				case ABILITY_TYPE.BossBattle:
				case ABILITY_TYPE.TargetStage:
				case ABILITY_TYPE.Always:
				case ABILITY_TYPE.FlagUp:
				case ABILITY_TYPE.HighHP:
				case ABILITY_TYPE.TargetEneset:
				case ABILITY_TYPE.TargetRaidID:
					{
						// No target is passed, so only conditions about this character and the
						// battle decide.
						if (IsEnableAbility(param, null))
						{
							float v = param.param2;
							value *= v;
						}
					}
					break;

				case ABILITY_TYPE.HeroOne:
					{
						if (listMember == null)
						{
							this._listMemberListBuf.Clear();
							BattleManager.Get().GetMemberList(this._listMemberListBuf, ctype, false, false, true, false);

							listMember = this._listMemberListBuf;
						}

						int field_jobFlag = (ctype == eCharaType.PLAYER) ? 
										(PlayerManager.Get().FieldJobType) : 
										(EnemyManager.Get().FieldJobType);

						int jobFlag = param.iParam0;
						if ((field_jobFlag & jobFlag) == jobFlag)
						{
							int num = (int)(param.param0);
							int onCount = 0;
							for (int i = 0; i < listMember.Count; ++i)
							{
								CharaBehavior listChara = listMember[i];

								if (listChara._isActive && ((1 << (int)listChara._param.jobType) & (jobFlag)) != 0)
								{
									onCount++;
								}
							}

							if (onCount >= num)
							{
								float value2 = param.param2;
								value *= value2;
							}
						}
					}
					break;

				case ABILITY_TYPE.HoldMana:
					{
						int jobFlag = param.iParam0;
						int num = (int)(param.param0);
						bool mode_or = ((int)param.param6 == 0) ? true : false;

						PanelManaGage mana = InterfaceManager.Get().GetManaGagePanel();
						bool bCheck = (mode_or) ? mana.isCurrentManaJob_or(jobFlag, num) : mana.isCurrentManaJob_and(jobFlag, num);

						if (bCheck)
						{
							float value2 = param.param2;
							value *= value2;
						}
					}
					break;

				default:
					break;
				}
			}
			this._listMemberListBuf.Clear();
		}

		if (ctype == eCharaType.PLAYER)
		{
			value *= PlayerManager.Get().GetAbilityWalkSpeed(this);
		}

		return value;
	}

	internal float GetAbilityDefence(eCharaType ctype, CharaBehavior target, bool notCalc, eDamageType damageType)
	{
		// Multiplies every family's guard factor, the status defence and the skill rate; lower
		// results mean less damage taken.
		float value = this.skillDefRate * statusDef * _abilityPositionData._guard * _abilityHitNormalData._guard * _abilityHitNormalPlusData._guard * _abilityGuardUpData._guard * _abilityCharaCountData._guard * _abilityStateCountData._guard;

		if (_skillManaCycle != null)
		{
			value *= _skillManaCycle._def;
		}

		bool bSet = (!isHelper || isFriend);
		if (bSet && _listSkill_AbilityDefenceUp.Length > 0)
		{
			List<CharaBehavior> listMember = null;
			foreach (skillParameter param in _listSkill_AbilityDefenceUp)
			{
				switch (param.ability)
				{
				case ABILITY_TYPE.LowHP:
				case ABILITY_TYPE.FullHP:
				case ABILITY_TYPE.BossBattle:
				case ABILITY_TYPE.TargetCID:
				case ABILITY_TYPE.TargetCategory:
				case ABILITY_TYPE.TargetStage:
				case ABILITY_TYPE.Always:
				case ABILITY_TYPE.FlagKiller:
				case ABILITY_TYPE.FlagUp:
				case ABILITY_TYPE.HighHP:
				case ABILITY_TYPE.TargetEneset:
				case ABILITY_TYPE.TargetRaidID:
					{
						if (IsEnableAbility(param, target))
						{
							float v = param.param3;
							value *= v;
						}
					}
					break;

				case ABILITY_TYPE.HeroOne:
					{
						if (listMember == null)
						{
							this._listMemberListBuf.Clear();
							BattleManager.Get().GetMemberList(this._listMemberListBuf, ctype, false, false, true, false);

							listMember = this._listMemberListBuf;
						}

						int field_jobFlag = (ctype == eCharaType.PLAYER) ?
										(PlayerManager.Get().FieldJobType) :
										(EnemyManager.Get().FieldJobType);

						int jobFlag = param.iParam0;
						if ((field_jobFlag & jobFlag) == jobFlag)
						{
							int num = (int)(param.param0);
							int onCount = 0;
							for (int i = 0; i < listMember.Count; ++i)
							{
								CharaBehavior listChara = listMember[i];

								if (listChara._isActive && ((1 << (int)listChara._param.jobType) & (jobFlag)) != 0)
								{
									onCount++;
								}
							}

							if (onCount >= num)
							{
								float def = param.param3;
								value *= def;
							}
						}
					}
					break;

				case ABILITY_TYPE.HoldMana:
					{
						int jobFlag = param.iParam0;
						int num = (int)(param.param0);
						bool mode_or = ((int)param.param6 == 0) ? true : false;

						PanelManaGage mana = InterfaceManager.Get().GetManaGagePanel();
						bool bCheck = (mode_or) ? mana.isCurrentManaJob_or(jobFlag, num) : mana.isCurrentManaJob_and(jobFlag, num);

						if (bCheck)
						{
							float def = param.param3;
							value *= def;
						}
					}
					break;

				default:
					break;
				}
			}
			this._listMemberListBuf.Clear();
		}

		// Players also multiply in a party-wide defence factor from PlayerManager.
		if (ctype == eCharaType.PLAYER)
		{
			value *= PlayerManager.Get().GetAbilityDefence(this, target, notCalc, damageType);
		}

		return value;
	}

	internal void AddSkillBonus(float atk, float mov, float def)
	{
		// Attack and move gain and defence loses, each clamped between 0.5 and 2; for example,
		// attack 1.8 + 0.5 gives 2.0, and defence 1.0 − 0.7 gives 0.3, raised to 0.5.
		this.skillAtkRate = Mathf.Min(this.skillAtkRate + atk, 2.0f);
		this.skillMovRate = Mathf.Min(this.skillMovRate + mov, 2.0f);
		this.skillDefRate = Mathf.Max(this.skillDefRate - def, 0.5f);

		this.skillAtkRate = Mathf.Max(this.skillAtkRate, 0.5f);
		this.skillMovRate = Mathf.Max(this.skillMovRate, 0.5f);
		this.skillDefRate = Mathf.Min(this.skillDefRate, 2.0f);
	}

	internal sHealerParam getHealerParam()
	{
		return _healerParam.toStruct();
	}

	/// <summary>
	/// Writes back through the setters, so values equal to their defaults release their wrappers.
	/// </summary>
	internal void setHealerParam(sHealerParam param)
	{
		_healerParam.fromStruct(param);
	}

	private void supporterUpdate(int sup_chara_level, int sup_chara_maxlevel, charaParameter sup_charaParam, List<supAbilityParameter> supAbilityParamList, List<skillParameter> sup_addList)
	{
		JOB_TYPE sup_job_id = (JOB_TYPE)sup_charaParam.jobtype;
		JOB_TYPE job_id = this.jobType;
		daSkill skillDa = DataManager.skill;
		for (int i = 0; i < supAbilityParamList.Count; i++)
		{
			supAbilityParameter supAbilityParam = supAbilityParamList[i];

			// SupNoJobAddAbility adds up to four skills regardless of job; SupAddAbility adds them
			// only when the supporter's job matches. Ids of 0 or less, and ids with no skill data,
			// are skipped.
			switch (supAbilityParam.ability)
			{
			case SUP_ABILITY_TYPE.NONE:
				break;
			case SUP_ABILITY_TYPE.MAX:
				break;

			case SUP_ABILITY_TYPE.SupNoJobAddAbility:
				{
					int[] abi_array = new int[] { supAbilityParam.abi0, supAbilityParam.abi1, supAbilityParam.abi2, supAbilityParam.abi3 };
					foreach (int abi_id in abi_array)
					{
						if (abi_id <= 0) continue;

						skillParameter add_skillParameter = skillDa.get(abi_id);
						if (add_skillParameter != null)
						{
							sup_addList.Add(add_skillParameter);
						}
					}
				}
				break;
			case SUP_ABILITY_TYPE.SupAddAbility:
				{
					if (sup_job_id == job_id)
					{
						int[] abi_array = new int[] { supAbilityParam.abi0, supAbilityParam.abi1, supAbilityParam.abi2, supAbilityParam.abi3 };
						foreach (int abi_id in abi_array)
						{
							if (abi_id <= 0) continue;

							skillParameter add_skillParameter = skillDa.get(abi_id);
							if (add_skillParameter != null)
							{
								sup_addList.Add(add_skillParameter);
							}
						}
					}
				}
				break;
			case SUP_ABILITY_TYPE.SupParamUp:
				{
					// Stat bonus needs the supporter level and level cap both at 40 or above.
					if (sup_chara_level >= 40 && sup_chara_maxlevel >= 40)
					{
						float up_atk_max_value = supAbilityParam.param0;
						float up_atk_min_value = supAbilityParam.param1;

						float up_hp_max_value = supAbilityParam.param2;
						float up_hp_min_value = supAbilityParam.param3;

						int main_atk = this.normalAtk;
						int main_skillAtk = this.skillAtk;
						int main_hp = this.hp;

						float sup_atk_uprate = 0f;
						float sup_hp_uprate = 0f;
						// At level 40, or with a cap of 40, param0 and param2 apply as they are;
						// otherwise the rate moves linearly toward param1 and param3 at the cap.
						if (sup_chara_maxlevel <= 40 || sup_chara_level == 40)
						{
							//LvMAXと40に差がない場合か、40が上限の時
							sup_atk_uprate = up_atk_max_value;
							sup_hp_uprate = up_hp_max_value;
						}
						else
						{
							// For example, cap 60, level 50, param0 10 and param1 20 give 10 +
							// 10/20 × 10 = 15 percent.
							sup_atk_uprate = (up_atk_max_value) + (up_atk_min_value - up_atk_max_value) / (sup_chara_maxlevel - 40) * (sup_chara_level - 40);
							sup_hp_uprate = (up_hp_max_value) + (up_hp_min_value - up_hp_max_value) / (sup_chara_maxlevel - 40) * (sup_chara_level - 40);
						}


						// A supporter from the same home as this character multiplies both rates
						// by param4.
						if (sup_charaParam.home == this._CharaParameter.home)
						{
							//同じ作品
							float r_value = supAbilityParam.param4;
							sup_atk_uprate *= r_value;
							sup_hp_uprate *= r_value;
						}


						//小数点第３位切り捨ての値を使用する。
						float sup_atk_ = PartyManager.ToRoundDown(sup_atk_uprate / 100f, 2) * main_atk;
						float sup_skillAtk_ = PartyManager.ToRoundDown(sup_atk_uprate / 100f, 2) * main_skillAtk;
						float sup_hp_ = PartyManager.ToRoundDown(sup_hp_uprate / 100f, 2) * main_hp;

						// Adds the truncated bonus to the current values, for example 15% of
						// attack 2000 gives +300, and sets hpMax to the new hp.
						this.normalAtk = main_atk + (int)sup_atk_;
						this.skillAtk = main_skillAtk + (int)sup_skillAtk_;
						this.hp = main_hp + (int)sup_hp_;
						this.hpMax = this.hp;
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// True when either hit family is active.
	/// </summary>
	internal bool isHitNormalPowerup()
	{
		bool bRet = this._abilityHitNormalData._bPowerup || this._abilityHitNormalPlusData._bPowerup;
		return bRet;
	}

	internal float getHitNormalLongestTime()
	{
		// Longer of the two families' remaining durations.
		float a = this._abilityHitNormalData._longTime;
		float b = this._abilityHitNormalPlusData._longTime;

		float ret = (a > b) ? a : b;
		return ret;
	}

	internal long getAbilityAttackFlagNormal()
	{
		// Flags come only from HitNormal works, and only while that family is active;
		// HitNormalPlus adds none.
		long flag = 0;

		if (this._abilityHitNormalData._bPowerup)
		{
			flag = this._abilityHitNormalData._attackFlagNormal;
		}

		return flag;
	}

	internal long getAbilityAttackFlagSkill()
	{
		long flag = 0;

		if (this._abilityHitNormalData._bPowerup)
		{
			flag = this._abilityHitNormalData._attackFlagSkill;
		}

		return flag;
	}
}
