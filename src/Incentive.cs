/*
 * Base record for a collectable reward with creation, target and expiry times; Refresh and Clear
 * do nothing here and are virtual for subclasses.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
    public class Incentive
    {
        public bool Collected { get; set; }
        public List<Resource> Reward { get; set; }

        public DateTime CreationTime { get; set; }
        public DateTime TargetTime { get; set; }
        public DateTime ExpireTime { get; set; }

        public virtual void Refresh()
        {        }

        public virtual void Clear()
        {        }
    }
}
