/*
 * Holds one character's stats, skill data, profile text and asset identifiers in `charaParameter`,
 * and keeps the loaded tables of those records in `daCharacter` for lookup by id. Each
 * `charaParameter` value sits inside a `MemShuffle.ParamS_*` wrapper and is read and written
 * through its `.Value`. Wrappers for commonly set fields are created when the object is built.
 * Optional fields keep a null wrapper while they hold their default of zero or an empty string.
 * `daCharacter` sorts its arrays by key with its own comparers, so `SortList` must run after the
 * arrays are assigned and before any lookup; the lookups then use binary search with reusable key
 * objects.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// One character record. Public properties hide the wrappers: callers read and write plain int,
/// long, float and string values.
/// </summary>
public class charaParameter
{
    /// <summary>
    /// Optional fields such as this one start as null. Their property getters return 0, 0f or
    /// string.Empty while the wrapper is null, and the setters drop the wrapper again when given
    /// that default.
    /// </summary>
    MemShuffle.ParamS_int _growth;
    MemShuffle.ParamS_int _rarity;
    MemShuffle.ParamS_int _cost;
    public int limit_break;
    MemShuffle.ParamS_int _maxlv;
    public int hpflag;
    public int master_flag;
    /// <summary>
    /// Plain array with no initializer; it stays null until some caller assigns it.
    /// </summary>
    public int[] skillid;
    MemShuffle.ParamS_int _skill_cost;
    MemShuffle.ParamS_string _skillname;
    MemShuffle.ParamS_string _skilltext;
    MemShuffle.ParamS_float _skillparam0;
    MemShuffle.ParamS_float _skillparam1;
    MemShuffle.ParamS_float _skillparam2;
    MemShuffle.ParamS_float _skillparam3;
    MemShuffle.ParamS_float _skillparam4;
    MemShuffle.ParamS_float _skillparam5;
    MemShuffle.ParamS_float _skillparam6;
    MemShuffle.ParamS_long _skillflag;
    MemShuffle.ParamS_int _iparam0;

    MemShuffle.ParamS_int _pattern0;
    MemShuffle.ParamS_int _pattern1;
    MemShuffle.ParamS_int _pattern2;
    MemShuffle.ParamS_int _pattern3;
    MemShuffle.ParamS_int _pattern4;
    MemShuffle.ParamS_int _pattern5;
    MemShuffle.ParamS_int _pattern6;
    MemShuffle.ParamS_int _pattern7;
    MemShuffle.ParamS_int _pattern8;
    MemShuffle.ParamS_float _firstautoskill;
    MemShuffle.ParamS_float _autoskill;
    MemShuffle.ParamS_int _fd_autoskill;
    MemShuffle.ParamS_int _d_autoskill;
    MemShuffle.ParamS_long _attackflag;
    MemShuffle.ParamS_int _weakflag;
    MemShuffle.ParamS_int _defbonus;
    /// <summary>
    /// Plain public field with no wrapper and no default, so it reads 0f until assigned.
    /// </summary>
    public float modelscale;
    MemShuffle.ParamS_string _chargemotion;
    MemShuffle.ParamS_float _charge;
    public bool is_enemy;
    MemShuffle.ParamS_string _illustrator;
    MemShuffle.ParamS_string _voice_artist;
    MemShuffle.ParamS_string _sptext;
    MemShuffle.ParamS_int _first_quest;
    MemShuffle.ParamS_int _place;

    public bool meet_chara = false;
    public bool disp_quest = false;

    /// <summary>
    /// These optional wrappers are set to null explicitly. They behave like the unassigned optional
    /// fields above, since a reference field defaults to null either way.
    /// </summary>
    MemShuffle.ParamS_string _profile = null;
    MemShuffle.ParamS_int _home = null;
    MemShuffle.ParamS_int _sup1 = null;
    MemShuffle.ParamS_int _sup2 = null;
    MemShuffle.ParamS_int _sup_cost = null;
    MemShuffle.ParamS_float _hp_offset = null;

    /// <summary>
    /// Fields from here down get a wrapper at construction. Their properties read and write
    /// `.Value` directly with no null check, because nothing in this class sets them to null.
    /// </summary>
    MemShuffle.ParamS_int _cid = new MemShuffle.ParamS_int(0);

    MemShuffle.ParamS_string _name = new MemShuffle.ParamS_string(string.Empty);

    MemShuffle.ParamS_int _gender = new MemShuffle.ParamS_int(0);
    MemShuffle.ParamS_int _jobtype = new MemShuffle.ParamS_int(0);
    MemShuffle.ParamS_int _movetype = new MemShuffle.ParamS_int(0);
    MemShuffle.ParamS_int _battletype = new MemShuffle.ParamS_int(0);
    MemShuffle.ParamS_int _inihp = new MemShuffle.ParamS_int(0);
    MemShuffle.ParamS_int _iniap = new MemShuffle.ParamS_int(0);
    MemShuffle.ParamS_float _atkspeed = new MemShuffle.ParamS_float(0f);
    MemShuffle.ParamS_float _movspeed = new MemShuffle.ParamS_float(0f);
    MemShuffle.ParamS_float _shotspeed = new MemShuffle.ParamS_float(0f);
    MemShuffle.ParamS_float _defphysics = new MemShuffle.ParamS_float(0f);
    MemShuffle.ParamS_float _defmagic = new MemShuffle.ParamS_float(0f);
    MemShuffle.ParamS_float _critical = new MemShuffle.ParamS_float(0f);
    MemShuffle.ParamS_float _guard = new MemShuffle.ParamS_float(0f);
    MemShuffle.ParamS_float _atkrange = new MemShuffle.ParamS_float(0f);
    MemShuffle.ParamS_float _bodyrange = new MemShuffle.ParamS_float(0f);
    MemShuffle.ParamS_string _modelname = new MemShuffle.ParamS_string(string.Empty);

    MemShuffle.ParamS_int _motionid = new MemShuffle.ParamS_int(0);
    MemShuffle.ParamS_int _effectid = new MemShuffle.ParamS_int(0);
    MemShuffle.ParamS_string _spmotname = new MemShuffle.ParamS_string(string.Empty);

    MemShuffle.ParamS_int _weaponid = new MemShuffle.ParamS_int(0);

    /// <summary>
    /// Starts at -1 rather than 0. A record whose `weaponid2` was never assigned reports -1.
    /// </summary>
    MemShuffle.ParamS_int _weaponid2 = new MemShuffle.ParamS_int(-1);

    MemShuffle.ParamS_long _Aparam = new MemShuffle.ParamS_long(0L);
    /// <summary>
    /// Both revision factors start at 1f, and `atknumber` and `CRInumber` below start at 1. A
    /// record that never sets them still carries these non-zero defaults.
    /// </summary>
    MemShuffle.ParamS_float _revision = new MemShuffle.ParamS_float(1f);
    MemShuffle.ParamS_float _CRIrevision = new MemShuffle.ParamS_float(1f);
    MemShuffle.ParamS_int _atknumber = new MemShuffle.ParamS_int(1);
    MemShuffle.ParamS_int _CRInumber = new MemShuffle.ParamS_int(1);

    /// <summary>
    /// Created with -1, although the `ring` property treats a null wrapper as 0. A fresh record
    /// therefore reports -1 until `ring` is assigned; after `ring = 0` it reports 0.
    /// </summary>
    MemShuffle.ParamS_int _ring = new MemShuffle.ParamS_int(-1);

    /// <summary>
    /// Fixed character ids exposed for comparison against `cid`; their meaning is not defined in
    /// this class.
    /// </summary>
    public static readonly int HERO_CID = 7015;
    public static readonly int HERO_CID_2 = 7024;
    public static readonly int FINA_CID = 7017;


    /// <summary>
    /// `_cid` is always constructed, so this never dereferences null. `daCharacter` sorts and
    /// binary-searches `charainfo` on this value.
    /// </summary>
    public int cid { get { return _cid.Value; } set { _cid.Value = value; } }
    public string name { get { return _name.Value;} set { _name.Value = value;} }
    
    /// <summary>
    /// Every optional-field property has this shape. Getting returns 0 when the wrapper is null.
    /// Setting 0 discards the wrapper, setting a non-zero value on an existing wrapper overwrites
    /// `.Value`, and otherwise a new wrapper is created. For example, setting 5 then 0 gives a null
    /// field that reads 0, and setting 3 afterwards creates a fresh wrapper.
    /// </summary>
    public int growth 
    { 
        get 
        { 
            // A null wrapper stands for "unset", which is reported as 0. A stored 0 and an absent
            // value cannot be told apart.
            return (_growth != null)?_growth.Value:0; 
        } 
        set 
        { 
            if( value == 0 ) 
                _growth = null; 
            else if( _growth != null )
                _growth.Value = value; 
            else if( _growth == null )
                _growth = new MemShuffle.ParamS_int(value);
        } 
    }
    /// <summary>
    /// Same null-as-zero scheme as `growth`. `GetRarityIndex` passes this value on, so an unset
    /// rarity reaches it as 0.
    /// </summary>
    public int rarity 
    { 
        get 
        { 
            return (_rarity != null)?_rarity.Value:0; 
        } 
        set 
        { 
            if( value == 0 ) _rarity = null; 
            else if( _rarity != null )
                _rarity.Value = value; 
            else if( _rarity == null )
                _rarity = new MemShuffle.ParamS_int(value);

        } 
    }   
    /// <summary>
    /// Same null-as-zero scheme. Only exactly 0 clears the field; negative costs are kept in a
    /// wrapper.
    /// </summary>
    public int cost { 
        get {
            return (_cost != null )?_cost.Value:0;
        } 
        set {           
            if( value == 0 ) _cost = null;
            else if( _cost != null )
                _cost.Value = value;
            else if( _cost == null )
                _cost = new MemShuffle.ParamS_int(value);
        }
    }

    /// <summary>
    /// Always-present wrappers, so these read and write `.Value` directly. Assigning 0 stores 0
    /// rather than dropping the wrapper.
    /// </summary>
    public int gender { get { return _gender.Value; } set {  _gender.Value = value; } }
    public int jobtype { get { return _jobtype.Value; } set { _jobtype.Value = value; } }
    public int movetype { get { return _movetype.Value; } set { _movetype.Value = value; } }
    public int battletype { get { return _battletype.Value; } set { _battletype.Value = value; } }
    /// <summary>
    /// Same null-as-zero scheme as `growth`.
    /// </summary>
    public int maxlv { 
        get { 
            return (_maxlv != null )?_maxlv.Value:0;
        } 
        set { 
            if( value == 0 ) 
                _maxlv = null; 
            else if( _maxlv != null )
                _maxlv.Value = value; 
            else if( _maxlv == null )
                _maxlv = new MemShuffle.ParamS_int(value);
        } 
    }
    public int inihp { get { return _inihp.Value; } set { _inihp.Value = value; } }
    public int iniap { get { return _iniap.Value; } set { _iniap.Value = value; } }

    /// <summary>
    /// Same null-as-zero scheme as `growth`.
    /// </summary>
    public int skill_cost { 
        get { 
            return (_skill_cost != null )?_skill_cost.Value:0;
        } 
        set { 
            if( value == 0 ) 
                _skill_cost = null;
            else if( _skill_cost != null )
                _skill_cost.Value = value; 
            else if( _skill_cost == null )
                _skill_cost = new MemShuffle.ParamS_int(value);
        }
    }

    /// <summary>
    /// String fields use the same scheme with the empty string as default. Both null and "" clear
    /// the wrapper, and the getter returns string.Empty, so callers never receive null from this
    /// property.
    /// </summary>
    public string skillname { 
        get { 
            return (_skillname != null)?_skillname.Value:string.Empty;
        } 
        set { 
            if( value == null || value.Length == 0 ) 
                _skillname = null; 
            else if( _skillname != null )
                _skillname.Value = value; 
            else if( _skillname == null )
                _skillname = new MemShuffle.ParamS_string(value);
        }
    }

    /// <summary>
    /// Same empty-string scheme as `skillname`. Setting null and setting "" have the same effect.
    /// </summary>
    public string skilltext { 
        get { 
            return (_skilltext != null)?_skilltext.Value:string.Empty;
        } 
        set { 
            if( value == null || value.Length == 0 ) 
                _skilltext = null; 
            else if( _skilltext != null )
                _skilltext.Value = value; 
            else if( _skilltext == null )
                _skilltext = new MemShuffle.ParamS_string(value);
        }
    }

    /// <summary>
    /// Float variant of the scheme. The test is an exact comparison with 0f, so -0f also clears the
    /// field (it compares equal). NaN compares unequal and is stored, and a tiny value such as
    /// 1e-7f is kept as non-zero.
    /// </summary>
    public float skillparam0 { 
        get { 
            return (_skillparam0 != null)?_skillparam0.Value:0f;
        } 
        set { 
            if( value == 0f ) 
                _skillparam0 = null; 
            else if( _skillparam0 != null )
                _skillparam0.Value = value; 
            else if( _skillparam0 == null )
                _skillparam0 = new MemShuffle.ParamS_float(value);
        }
    }
    /// <summary>
    /// Same float scheme as `skillparam0`.
    /// </summary>
    public float skillparam1 { 
        get { 
            return (_skillparam1 != null)?_skillparam1.Value:0f;
        } 
        set { 
            if( value == 0f) 
                _skillparam1 = null; 
            else if( _skillparam1 != null )
                _skillparam1.Value = value; 
            else if( _skillparam1 == null )
                _skillparam1 = new MemShuffle.ParamS_float(value);
        }
    }
    /// <summary>
    /// Same float scheme as `skillparam0`.
    /// </summary>
    public float skillparam2 { 
        get { 
            return (_skillparam2 != null)?_skillparam2.Value:0f;
        } 
        set { 
            if( value == 0f ) 
                _skillparam2 = null; 
            else if( _skillparam2 != null )
                _skillparam2.Value = value; 
            else if( _skillparam2 == null )
                _skillparam2 = new MemShuffle.ParamS_float(value);
        }
    }
    /// <summary>
    /// Same float scheme as `skillparam0`.
    /// </summary>
    public float skillparam3 { 
        get { 
            return (_skillparam3 != null)?_skillparam3.Value:0f;
        } 
        set { 
            if( value == 0f ) 
                _skillparam3 = null; 
            else if( _skillparam3 != null )
                _skillparam3.Value = value; 
            else if( _skillparam3 == null )
                _skillparam3 = new MemShuffle.ParamS_float(value);
        }
    }
    /// <summary>
    /// Same float scheme as `skillparam0`.
    /// </summary>
    public float skillparam4 { 
        get { 
            return (_skillparam4 != null)?_skillparam4.Value:0f;
        } 
        set { 
            if( value == 0f ) 
                _skillparam4 = null; 
            else if( _skillparam4 != null )
                _skillparam4.Value = value; 
            else if( _skillparam4 == null )
                _skillparam4 = new MemShuffle.ParamS_float(value);
        }
    }

    /// <summary>
    /// Same float scheme as `skillparam0`.
    /// </summary>
    public float skillparam5 { 
        get { 
            return (_skillparam5 != null)?_skillparam5.Value:0f;
        } 
        set {
            if( value == 0f ) 
                _skillparam5 = null; 
            else if( _skillparam5 != null )
                _skillparam5.Value = value; 
            else if( _skillparam5 == null )
                _skillparam5 = new MemShuffle.ParamS_float(value);
        }
    }
    /// <summary>
    /// Same float scheme as `skillparam0`.
    /// </summary>
    public float skillparam6 { 
        get { 
            return (_skillparam6 != null)?_skillparam6.Value:0f;
        } 
        set { 
            if( value == 0f ) 
                _skillparam6 = null; 
            else if( _skillparam6 != null )
                _skillparam6.Value = value; 
            else if( _skillparam6 == null )
                _skillparam6 = new MemShuffle.ParamS_float(value);
        }
    }

    /// <summary>
    /// Long variant. The int literal 0 in the getter is widened to long, so an unset flag reads 0L,
    /// and assigning 0 drops the wrapper.
    /// </summary>
    public long skillflag { 
        get { 
            return (_skillflag != null)?_skillflag.Value:0;
        } 
        set { 
            if( value == 0 ) 
                _skillflag = null; 
            else if( _skillflag != null )
                _skillflag.Value = value; 
            else if( _skillflag == null )
                _skillflag = new MemShuffle.ParamS_long(value);
        }
    }

    /// <summary>
    /// Same null-as-zero scheme as `growth`.
    /// </summary>
    public int iparam0 { 
        get { 
            return (_iparam0 != null )?_iparam0.Value:0;
        } 
        set { 
            if( value == 0 ) 
                _iparam0 = null; 
            else if( _iparam0 != null )
                _iparam0.Value = value; 
            else if( _iparam0 == null )
                _iparam0 = new MemShuffle.ParamS_int(value);
        }
    }

    /// <summary>
    /// `pattern0` through `pattern8` each use the null-as-zero scheme independently. Clearing one
    /// never affects the others.
    /// </summary>
    public int pattern0 { 
        get {
            return (_pattern0 != null ) ? _pattern0.Value : 0;
        } 
        set { 
            if( value == 0 )
                _pattern0 = null;
            else if( _pattern0 != null )
                _pattern0.Value = value; 
            else if( _pattern0 == null )
                _pattern0 = new MemShuffle.ParamS_int(value);
        }
    }
    public int pattern1 { 
        get { 
            return (_pattern1 != null )?_pattern1.Value:0;
        } 
        set { 
            if( value == 0 ) 
                _pattern1 = null;
            else if( _pattern1 != null )
                _pattern1.Value = value; 
            else if( _pattern1 == null )
                _pattern1 = new MemShuffle.ParamS_int(value);
        }
    }
    public int pattern2 { 
        get { 
            return (_pattern2 != null )?_pattern2.Value:0;
        } 
        set { 
            if( value == 0 ) 
                _pattern2 = null;
            else if( _pattern2 != null )
                _pattern2.Value = value; 
            else if( _pattern2 == null )
                _pattern2 = new MemShuffle.ParamS_int(value);
        }
    }
    public int pattern3 { 
        get { 
            return (_pattern3 != null )?_pattern3.Value:0;
        } 
        set { 
            if( value == 0 ) 
                _pattern3 = null; 
            else if( _pattern3 != null )
                _pattern3.Value = value; 
            else if( _pattern3 == null )
                _pattern3 = new MemShuffle.ParamS_int(value);
        }
    }
    public int pattern4 { 
        get { 
            return (_pattern4 != null )?_pattern4.Value:0;
        } 
        set { 
            if( value == 0 ) 
                _pattern4 = null; 
            else if( _pattern4 != null )
                _pattern4.Value = value; 
            else if( _pattern4 == null )
                _pattern4 = new MemShuffle.ParamS_int(value);
        }
    }
    public int pattern5 { 
        get { 
            return (_pattern5 != null )?_pattern5.Value:0;
        } 
        set { 
            if( value == 0 )
                _pattern5 = null;
            else if( _pattern5 != null )
                _pattern5.Value = value; 
            else if( _pattern5 == null )
                _pattern5 = new MemShuffle.ParamS_int(value);
        }
    }
    public int pattern6 { 
        get { 
            return (_pattern6 != null )?_pattern6.Value:0;
        } 
        set { 
            if( value == 0 ) 
                _pattern6 = null; 
            else if( _pattern6 != null )
                _pattern6.Value = value; 
            else if( _pattern6 == null )
                _pattern6 = new MemShuffle.ParamS_int(value);
        }
    }
    public int pattern7 { 
        get { 
            return (_pattern7 != null )?_pattern7.Value:0;
        } 
        set { 
            if( value == 0 ) 
                _pattern7 = null;
            else if( _pattern7 != null )
                _pattern7.Value = value; 
            else if( _pattern7 == null )
                _pattern7 = new MemShuffle.ParamS_int(value);
        }
    }
    public int pattern8 { 
        get { 
            return (_pattern8 != null )?_pattern8.Value:0;
        } 
        set { 
            if( value == 0 ) 
                _pattern8 = null; 
            else if( _pattern8 != null )
                _pattern8.Value = value; 
            else if( _pattern8 == null )
                _pattern8 = new MemShuffle.ParamS_int(value);
        }
    }
    /// <summary>
    /// Same float scheme as `skillparam0`. `autoskill` below behaves the same way.
    /// </summary>
    public float firstautoskill { 
        get { 
            return (_firstautoskill != null)?_firstautoskill.Value:0f;
        } 
        set { 
            if( value == 0f ) 
                _firstautoskill = null;      
            else if( _firstautoskill != null )
                _firstautoskill.Value = value; 
            else if( _firstautoskill == null )
                _firstautoskill = new MemShuffle.ParamS_float(value);
        }
    }
    public float autoskill { 
        get { 
            return (_autoskill != null)?_autoskill.Value:0f;           
        } 
        set { 
            if( value == 0f ) 
                _autoskill = null; 
            else if( _autoskill != null )
                _autoskill.Value = value; 
            else if( _autoskill == null )
                _autoskill = new MemShuffle.ParamS_float(value);
        }
    }
    /// <summary>
    /// Int counterparts of the auto-skill values, with the null-as-zero scheme. `d_autoskill` below
    /// is identical in form.
    /// </summary>
    public int fd_autoskill { 
        get { 
            return (_fd_autoskill != null )?_fd_autoskill.Value:0;
        } 
        set { 
            if( value == 0 ) 
                _fd_autoskill = null; 
            else if( _fd_autoskill != null )
                _fd_autoskill.Value = value; 
            else if( _fd_autoskill == null )
                _fd_autoskill = new MemShuffle.ParamS_int(value);
        }
    }
    public int d_autoskill { 
        get { 
            return (_d_autoskill != null )?_d_autoskill.Value:0;
        } 
        set { 
            if( value == 0 ) 
                _d_autoskill = null; 
            else if( _d_autoskill != null )
                _d_autoskill.Value = value; 
            else if( _d_autoskill == null )
                _d_autoskill = new MemShuffle.ParamS_int(value);
        }
    }
    /// <summary>
    /// Always-present float wrappers. They start at 0f and are never replaced.
    /// </summary>
    public float atkspeed { get { return _atkspeed.Value; } set { _atkspeed.Value = value; } }
    public float movspeed { get { return _movspeed.Value; } set { _movspeed.Value = value; } }
    public float shotspeed { get { return _shotspeed.Value; } set { _shotspeed.Value = value; } }

    /// <summary>
    /// Long flag field with the null-as-zero scheme, like `skillflag`.
    /// </summary>
    public long attackflag { 
        get { 
            return (_attackflag != null)?_attackflag.Value:0;
        } 
        set { 
            if( value == 0 ) 
                _attackflag = null; 
            else if( _attackflag != null )
                _attackflag.Value = value; 
            else if( _attackflag == null )
                _attackflag = new MemShuffle.ParamS_long(value);
        }
    }

    /// <summary>
    /// Same null-as-zero scheme as `growth`. `defbonus` below is the same.
    /// </summary>
    public int weakflag { 
        get { 
            return (_weakflag != null )?_weakflag.Value:0;
        } 
        set { 
            if( value == 0 ) 
                _weakflag = null; 
            else if( _weakflag != null )
                _weakflag.Value = value; 
            else if( _weakflag == null )
                _weakflag = new MemShuffle.ParamS_int(value);
        }
    }
    public int defbonus { 
        get { 
            return (_defbonus != null )?_defbonus.Value:0;
        }
        set { 
            if( value == 0 ) 
                _defbonus = null; 
            else if( _defbonus != null )
                _defbonus.Value = value; 
            else if( _defbonus == null )
                _defbonus = new MemShuffle.ParamS_int(value);
        }
    }

    /// <summary>
    /// Always-present float wrappers starting at 0f; assigning 0f keeps the wrapper.
    /// </summary>
    public float defphysics { get { return _defphysics.Value; } set { _defphysics.Value = value; } }
    public float defmagic { get { return _defmagic.Value; } set { _defmagic.Value = value; } }
    public float critical { get { return _critical.Value; } set { _critical.Value = value; } }
    public float guard { get { return _guard.Value; } set { _guard.Value = value; } }
    public float atkrange { get { return _atkrange.Value; } set { _atkrange.Value = value; } }
    public float bodyrange { get { return _bodyrange.Value; } set { _bodyrange.Value = value; } }
    /// <summary>
    /// Raw stored model name, which starts as string.Empty. `model_name` further down substitutes a
    /// generated name when this is empty.
    /// </summary>
    public string modelname { get { return _modelname.Value; } set { _modelname.Value = value; } }

    public int motionid { get { return _motionid.Value; } set { _motionid.Value = value; } }
    public int effectid { get { return _effectid.Value; } set { _effectid.Value = value; } }
    public string spmotname { get { return _spmotname.Value; } set { _spmotname.Value = value; } }

    /// <summary>
    /// Same empty-string scheme as `skillname`.
    /// </summary>
    public string chargemotion { 
        get { 
            return (_chargemotion != null)?_chargemotion.Value:string.Empty;
        } 
        set { 
            if( value == null || value.Length == 0 ) 
                _chargemotion = null; 
            else if( _chargemotion != null ) 
                _chargemotion.Value = value; 
            else if( _chargemotion == null )
                _chargemotion = new MemShuffle.ParamS_string(value);
        }
    }
    /// <summary>
    /// Same float scheme as `skillparam0`.
    /// </summary>
    public float charge { 
        get { 
            return (_charge != null )?_charge.Value:0f;            
        }      
        set { 
            if( value == 0f ) 
                _charge = null; 
            else if( _charge != null )
                _charge.Value= value; 
            else if( _charge == null )
                _charge = new MemShuffle.ParamS_float(value);
        }
    }

    /// <summary>
    /// Always-present wrapper starting at 0. `weaponid2` differs only in starting at -1.
    /// </summary>
    public int weaponid { get { return _weaponid.Value; } set { _weaponid.Value = value; } }

    public int weaponid2 { get { return _weaponid2.Value; } set { _weaponid2.Value = value; } }

    /// <summary>
    /// Same empty-string scheme as `skillname`. The `voice_artist`, `sptext` and `profile`
    /// properties below are identical in form.
    /// </summary>
    public string illustrator { 
        get { 
            return (_illustrator != null )?_illustrator.Value:string.Empty;
        } 
        set { 
            if( value == null || value.Length == 0 ) 
                _illustrator = null; 
            else if( _illustrator != null ) 
                _illustrator.Value = value; 
            else if( _illustrator == null )
                _illustrator = new MemShuffle.ParamS_string(value);
        }
    }

    public string voice_artist { 
        get { 
            return (_voice_artist != null )?_voice_artist.Value:string.Empty;
        } 
        set { 
            if( value == null || value.Length == 0 ) 
                _voice_artist = null; 
            else if( _voice_artist != null ) 
                _voice_artist.Value = value; 
            else if( _voice_artist == null )
                _voice_artist = new MemShuffle.ParamS_string(value);
        }
    }

    public string sptext { 
        get { 
            return (_sptext != null )?_sptext.Value:string.Empty;
        } 
        set { 
            if( value == null || value.Length == 0 ) 
                _sptext = null; 
            else if( _sptext != null ) 
                _sptext.Value = value; 
            else if( _sptext == null )
                _sptext = new MemShuffle.ParamS_string(value);
        }
    }

    /// <summary>
    /// Same null-as-zero scheme as `growth`. `place` below is the same.
    /// </summary>
    public int first_quest { 
        get { 
            return (_first_quest != null )?_first_quest.Value:0;
        } 
        set { 
            if( value == 0 ) 
                _first_quest = null; 
            else if( _first_quest != null ) 
                _first_quest.Value = value; 
            else if( _first_quest == null )
                _first_quest = new MemShuffle.ParamS_int(value);
        }
    }

    public int place { 
        get { 
            return (_place != null )?_place.Value:0;
        } 
        set { 
            if( value == 0 ) 
                _place = null; 
            else if( _place != null ) 
                _place.Value = value; 
            else if( _place == null )
                _place = new MemShuffle.ParamS_int(value);
        }
    }

    public string profile {
        get { return (_profile != null)?_profile.Value:string.Empty; }
        set {
            if( value == null || value.Length ==0 )
                _profile = null;
            else if( _profile != null )
                _profile.Value = value;
            else if( _profile == null )
                _profile = new MemShuffle.ParamS_string(value);
        }
    }

    /// <summary>
    /// Always-present wrappers. Unlike the optional fields, their defaults are not all zero:
    /// `revision` and `CRIrevision` start at 1f, and `atknumber` and `CRInumber` start at 1.
    /// </summary>
    public long Aparam { get { return _Aparam.Value; } set { _Aparam.Value = value; } }
    public float revision { get { return _revision.Value; } set { _revision.Value = value; } }
    public float CRIrevision { get { return _CRIrevision.Value; } set { _CRIrevision.Value = value; } }
    public int atknumber { get { return _atknumber.Value; } set { _atknumber.Value = value; } }
    public int CRInumber { get { return _CRInumber.Value; } set { _CRInumber.Value = value; } }
    /// <summary>
    /// Like the other optional ints, except that the final branch is a plain else, and the wrapper
    /// starts at -1 rather than null. The sequence set 7, then 0, then read therefore yields 7 and
    /// then 0, never -1 again.
    /// </summary>
    public int ring { get { return (_ring != null)?_ring.Value:0; } set { 
        if( value == 0 )
            _ring = null;
        else if( _ring != null )
            _ring.Value = value;
        else
            _ring = new MemShuffle.ParamS_int(value); 
    } }

    /// <summary>
    /// Null-as-zero scheme like `growth`; `sup1`, `sup2` and `sup_cost` below follow the same
    /// pattern.
    /// </summary>
    public int home { get { return (_home != null )?_home.Value:0; } set {
        if( value == 0 ) 
            _home = null;
        else if( _home != null )
            _home.Value = value;
        else if( _home == null )
            _home = new MemShuffle.ParamS_int(value); 
    } }

    public int sup1 { get { return(_sup1 != null )?_sup1.Value:0; } set { 
        if( value == 0 ) 
            _sup1 = null;
        else if( _sup1 != null )
            _sup1.Value = value;
        else if( _sup1 == null )
            _sup1 = new MemShuffle.ParamS_int(value); 
    } }
    public int sup2 { get { return (_sup2 != null)?_sup2.Value:0; } set { 
        if( value == 0 ) 
            _sup2 = null;
        else if( _sup2 != null )
            _sup2.Value = value;
        else if( _sup2 == null )
            _sup2 = new MemShuffle.ParamS_int(value); 
    } }
    public int sup_cost { get { return (_sup_cost != null)?_sup_cost.Value:0; } set { 
        if( value == 0 ) 
            _sup_cost = null;
        else if( _sup_cost != null )
            _sup_cost.Value = value;
        else if( _sup_cost == null )
            _sup_cost = new MemShuffle.ParamS_int(value); 
    } }

    /// <summary>
    /// The float value is compared with the int literal 0, which is promoted to 0f. Both 0f and -0f
    /// therefore clear the wrapper, as in the other float properties.
    /// </summary>
    public float hp_offset { get { return (_hp_offset != null)?_hp_offset.Value:0f; } set { 
        if( value == 0 ) 
            _hp_offset = null;
        else if( _hp_offset != null )
            _hp_offset.Value = value;
        else if( _hp_offset == null )
            _hp_offset = new MemShuffle.ParamS_float(value); 
        } }


    /// <summary>
    /// The result of `CharacterFactory.CheckValidate` is not used here.
    /// </summary>
    public bool validate()
    {
        CharacterFactory.CheckValidate(this);
        
        // Returns true unconditionally, so callers cannot learn from the return value whether the
        // record passed the check.
        return true;
    }

    /// <summary>
    /// `IsPlayer` and `IsEnemy` are exact complements of the single `is_enemy` flag; there is no
    /// third state.
    /// </summary>
    public bool IsPlayer() { return !is_enemy; }
    public bool IsEnemy() { return is_enemy; }

    /// <summary>
    /// Derived, read-only name. It uses `modelname` when that is non-empty and otherwise builds one
    /// from `cid`.
    /// </summary>
    public string model_name {
        get {
            string name_body = modelname;
            if( name_body == null || name_body.Length == 0 ) {
                // D5 zero-pads the id to at least five digits: cid 42 gives "char00042_body",
                // while cid 123456 gives "char123456_body" without truncation.
                name_body = string.Format("char{0:D5}_body", cid);
            }

            return name_body;
        }
    }

    /**
     * スキル呼称の音声
     */
    public string SkillVoice {
        // Builds the key from `cid` only for non-enemies; enemy records get null. Callers must
        // handle a null result.
        get {
            string voice = null;
            if( is_enemy == false ) {
                // Same padding rule as `model_name`: cid 42 gives "VOICE_00042_2".
                voice = string.Format("VOICE_{0:D5}_2", cid);
            }
            return voice;
        }
    }

    /**
     * 「任せて下さい」等の台詞の音声
     */
    public string FirstVoice {
        // Same rules as `SkillVoice`, with suffix 1: cid 42 gives "VOICE_00042_1" for a player
        // record and null for an enemy.
        get {
            string voice = null;
            if( is_enemy == false ) {
                voice = string.Format("VOICE_{0:D5}_1", cid);
            }
            return voice;
        }
    }

    /// <summary>
    /// Delegates to `CardInfo.GetRarityIndex`. An unset rarity reaches it as 0 because of the
    /// null-as-zero getter.
    /// </summary>
    public int GetRarityIndex() {
        return CardInfo.GetRarityIndex(rarity);
    }
}

/// <summary>
/// Holds the four loaded tables and doubles as their comparer. Each explicit `IComparer&lt;T&gt;`
/// implementation orders one element type, so `Array.Sort` and `Array.BinarySearch` pick the
/// matching comparison from the array's element type when passed `this`.
/// </summary>
public class daCharacter : IComparer<charaParameter>,IComparer<charaReinParam>,IComparer<charaLimitBreakParam>,IComparer<sameCharacter>
{
    public charaParameter[] charainfo;
    public charaReinParam[] chararein;
    public charaLimitBreakParam[] charalb;
    public sameCharacter[] samechara;
    /// <summary>
    /// Each table has one reusable key object. A lookup writes the requested id into it and then
    /// searches, so each key is locked during the write-then-search step. Without the lock, two
    /// threads searching the same table could overwrite each other's id between the write and the
    /// search.
    /// </summary>
    private charaParameter _SearchObject_charainfo = new charaParameter(); // 検索用のキーとして使用。
    private charaReinParam _SearchObject_chararein = new charaReinParam(); // 検索用のキーとして使用。
    private charaLimitBreakParam _SearchObject_charalb = new charaLimitBreakParam(); // 検索用のキーとして使用。
    private sameCharacter _SearchObject_samechara = new sameCharacter(); // 検索用のキーとして使用。

    /// <summary>
    /// `charaParameter` and `sameCharacter` are ordered by `cid`; `charaReinParam` and
    /// `charaLimitBreakParam` by `id`. The sort in `SortList` and the searches below must use the
    /// same key, or the binary search misses entries.
    /// </summary>
    int IComparer<charaParameter>.Compare(charaParameter x, charaParameter y)
    {	return x.cid.CompareTo(y.cid);	}

    int IComparer<charaReinParam>.Compare(charaReinParam x, charaReinParam y)
    {	return x.id.CompareTo(y.id);	}

    int IComparer<charaLimitBreakParam>.Compare(charaLimitBreakParam x, charaLimitBreakParam y)
    {	return x.id.CompareTo(y.id);	}

    int IComparer<sameCharacter>.Compare(sameCharacter x, sameCharacter y)
    {	return x.cid.CompareTo(y.cid);	}

    /*
     * ロードされているテーブルの削除
     */
    public void clear()
    {
        // Only these two arrays are reset. Afterwards `get` and `getReinforce` return null until
        // new arrays are assigned and sorted, while `charalb` and `samechara` keep their current
        // contents.
        charainfo = null;
        chararein = null;
    }
    /*
     * キャラクター情報の取得
     */
    public charaParameter get(int id)
    {
        // Null table means nothing is loaded, so the lookup reports "not found" as null rather
        // than throwing.
        if(charainfo == null) {
            return null;
        }

        // The lock is held only for the key write and the search. Returning from inside the lock
        // releases it.
        lock(_SearchObject_charainfo) {
            _SearchObject_charainfo.cid = id;
            // Binary search is only meaningful if `charainfo` was sorted by `cid` with this
            // comparer (`SortList`). On an unsorted array it can miss an existing id. A negative
            // result means "absent". With duplicate cids, any one of the matching entries may be
            // returned.
            int i = Array.BinarySearch(charainfo, this._SearchObject_charainfo, this);
            if(i >= 0) {
                return charainfo[i];
            }
        }
        return null;
    }

    /*
     * 限界突破情報の取得
     */
    public charaLimitBreakParam getLimitBreak(int id)
    {
        // Same null-table rule as `get`.
        if(charalb == null) {
            return null;
        }

        // Same key-reuse and locking scheme as `get`, keyed on `id`. It relies on `charalb` having
        // been sorted by `SortList`.
        lock(_SearchObject_charalb) {
            _SearchObject_charalb.id = id;
            int i = Array.BinarySearch(charalb, this._SearchObject_charalb, this);
            if(i >= 0) {
                return charalb[i];
            }
        }
        return null;
    }

    /*
     * レベルボーナスの検索
     */
    public charaReinParam getReinforce(int id)
    {
        // Same null-table rule as `get`.
        if(chararein == null) {
            return null;
        }

        charaReinParam key = new charaReinParam();
        key.id = id;

        // The search uses the shared `_SearchObject_chararein` under its lock, ordered by `id`,
        // and requires `chararein` to be sorted as in `SortList`.
        lock(_SearchObject_chararein) {
            _SearchObject_chararein.id = id;
            int i = Array.BinarySearch(chararein, this._SearchObject_chararein, this);
            if(i >= 0) {
                return chararein[i];
            }
        }
        return null;
    }

    public int getSrcCharaId(int cid)
    {
        // -1 is the "not found" value here, both when the table is absent and when no entry
        // matches `cid`.
        if(samechara == null) {
            return -1;
        }

        lock(_SearchObject_samechara) {
            _SearchObject_samechara.cid = cid;
            int i = Array.BinarySearch(samechara, this._SearchObject_samechara, this);
            if(i >= 0) {
                // On a match, returns the mapped `src_cid` rather than the entry itself. For
                // example, an entry with cid 5 and src_cid 3 makes `getSrcCharaId(5)` return 3.
                return samechara[i].src_cid;
            }
        }
        return -1;
    }

    /// <summary>
    /// Must be called after the tables are assigned and before any lookup, since every lookup uses
    /// binary search. Each non-null array is sorted in place with the comparer for its element
    /// type. Null arrays are skipped, so it can run on a partially loaded set.
    /// </summary>
    public void SortList() {
        if(charainfo != null) {
            Array.Sort(charainfo, this);
        }
        if(chararein != null) {
            Array.Sort(chararein, this);
        }
        if(charalb != null) {
            Array.Sort(charalb, this);
        }
        if(samechara != null) {
            Array.Sort(samechara, this);
        }
    }
}
