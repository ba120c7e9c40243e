using System;

namespace Datasheet
{
    /// <summary>
    /// Een bereik van kolommen en rijen
    /// </summary>
    public class Range
    {
        /// <summary>
        /// Vanaf rij
        /// </summary>
        public int FromRow { get; set; } = 0;
        /// <summary>
        /// Vanaf kolom
        /// </summary>
        public int FromCol { get; set; } = 0;
        /// <summary>
        /// Tot rij
        /// </summary>
        public int ToRow { get; set; } = 0;
        /// <summary>
        /// Tot kolom
        /// </summary>
        public int ToCol { get; set; } = 0;
    }
}
