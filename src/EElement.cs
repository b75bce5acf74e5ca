/// <summary>
/// Identifies element, enemy, boss and character kinds, with classic variants and then the two
/// starting turtles last. Values are implicit from NONE at 0, so inserting a member renumbers all
/// later ones.
/// </summary>
public enum EElement
{
    NONE,
    ENEMY1,
    ENEMY2,
    ENEMY3,
    BOSS1,
    BOSS2,
    GRASS,
    FIRE,
    LIGHTNING,
    ICE,
    EARTH,
    SENSEI,
    GOLD,
    TURTLE_D,
    TURTLE_L,
    TURTLE_M,
    TURTLE_R,
    SPLINTER,
    FOOT_SOLDIER,
    DARK_NINJA,
    TURTLE_GOLD,
    BOSS,
    KRAANG_DROID,
    SHREDDER,
    SHREDDER_CLASSIC,
    TURTLE_D_CLASSIC,
    TURTLE_L_CLASSIC,
    TURTLE_M_CLASSIC,
    TURTLE_R_CLASSIC,
    SPLINTER_CLASSIC,
    FOOT_SOLDIER_CLASSIC,
    DARK_NINJA_CLASSIC,
    KRAANG_DROID_CLASSIC,
    TURTLE,
    TURTLE_CLASSIC
}
