using System;

namespace Engine
{
    public enum HiLoNextFilter
    {
        Random,
        LogicalOrRandom,
        LogicalOnlyCentered,
        Fail
    }
    /// <summary>
    /// The player's guess for the next hi-lo card: higher (Hi) or lower (Low).
    /// </summary>
    public enum HiLoChoice
    {
        /// <summary>
        /// Low is zero and thus the default, not None.
        /// </summary>
        Low,
        Hi,
        None
    }
    /// <summary>
    /// How a wheel move picks its slot: Standard an unused one, WithinDeath an unused one with a
    /// used one in reach, Death a used one.
    /// </summary>
    public enum StepType
    {
        Standard,
        WithinDeath,
        Death
    }

    public enum DoubleOrNothingColor
    {
        /// <summary>
        /// Red is zero and thus the default, not None.
        /// </summary>
        Red,
        Black,
        None
    }

    public enum SpinResultMode
    {
        /// <summary>
        /// Values are explicit, so reordering members keeps each number unchanged.
        /// </summary>
        Neutral = 0,
        Down = 1,
        Up = 2
    }
}
