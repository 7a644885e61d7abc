/*
 * Six named eye expressions, from Blink to Lenny, as enum values.
 */
using System;
using Random = UnityEngine.Random;

namespace CYDARIX
{
    public enum Eyes
    {
        Blink,
        Dot,
        Angry,
        Sad,
        Happy,
        Lenny
    }
}
