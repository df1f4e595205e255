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
    /// Choice when about to enter Hi or Lo engineering model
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
    /// Choice when to step into Death measurement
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
