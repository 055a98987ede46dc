/*
 * Shared enums for screen transition state, player slot, nine-point alignment and which hand
 * performs an action.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cubicle
{
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }

    public enum PlayerType
    {
        Single,
        Top,
        Bottom,
    }

    /// <summary>
    /// Members run through a three-by-three grid row by row, top to bottom and left to right within
    /// each row.
    /// </summary>
    public enum Orientation
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
    }

    public enum ActionHand
    {
        Left,
        Right
    }
}
