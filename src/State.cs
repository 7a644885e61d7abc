/*
 * Game phases; CutsceneController registers itself once the state becomes Loaded.
 */
using System;
using UnityEngine;

namespace CYDARIX
{
    [Serializable]
    public enum State
    {
        Loading,
        Loaded,
        Intro,
        Game,
        End,
        Win,
        Loose
    }
}
