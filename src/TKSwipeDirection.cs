/*
 * Swipe directions as bit flags; combined members are unions of bits.
 */
using System;

[Flags]
public enum TKSwipeDirection
{
    Left = 1,
    Right = 2,
    Up = 4,
    Down = 0x10,
    Horizontal = 3,
    Vertical = 0x14,
    /// <summary>
    /// 0x17 = 1 + 2 + 4 + 16, every single direction.
    /// </summary>
    All = 0x17
}
