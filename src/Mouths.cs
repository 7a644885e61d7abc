/*
 * Six named mouth shapes, from Neutral to Laugh, as enum values.
 */
using System;
using Random = UnityEngine.Random;

namespace CYDARIX
{
    public enum Mouths
    {
        Neutral,
        Dot,
        Happy,
        Sad,
        Open,
        Laugh
    }
}
