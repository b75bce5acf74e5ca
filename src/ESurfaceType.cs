/*
 * Surface kinds used as keys in Surface's three sound tables.
 */
using UnityEngine;

public enum ESurfaceType
{
    CONCRETE,
    METAL,
}
