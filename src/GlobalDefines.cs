//角色類型
public enum SpecifiedTypeA
{
    /// <summary>
    /// none is the default value of an unset field.
    /// </summary>
    none,
    thePlayer,
    submarine1,
    submarine2,
    airForce1,
    airForce2,
    airForce3,
    turret1,
    turret2,
    seaMine,
    iceShooter,
    miniBoss,
    mainBoss,
    iceBerg,
    seaFloor
}

//武器類型
public enum SpecifiedTypeB
{ 
    /// <summary>
    /// none is the default for units without a weapon.
    /// </summary>
    none,
    weapon_playerForward, 
    weapon_playerUpward1,
    weapon_playerUpward2,
    weapon_playerDropBomb,
    weapon_submarine1,
    weapon_submarine2,
    weapon_airForce1,
    weapon_airForce2,
    weapon_airForce3,
    weapon_airForce3b,
    weapon_turret1,
    weapon_turret2,
    weapon_seaMine,
    weapon_iceShooter,
    weapon_miniBoss_dropBomb,
    weapon_miniBoss_tracingMissle,
    weapon_mainBoss_missle,
    weapon_mainBoss_bullet,
    weapon_mainBoss_bigMine,
}

/// <summary>
/// Which side an object belongs to; neutral objects belong to neither player nor AI.
/// </summary>
public enum OwningPlayer
{
    player,   //玩家
    AI,       //AI
    neutral,  //中立物件
}

public enum SpawnType
{
    submarine,
    submarine2,
    helicopter,
    jet,
}

/// <summary>
/// Broad category used to tell sea, air and weapon objects apart.
/// </summary>
public enum UnitClass
{
    sea,     //*海上單位
    air,     //*空中單位
    weapon,  //*武器物件
}

//玩家武器類型
public enum PlayerMissleType
{
    Upward,    //*向上飛行短程攻擊
    Upward2,   //*短距離槍管大砲
    Forward,   //*向前飛行遠程攻擊
    Down,      //*投B彈
}
