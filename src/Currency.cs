/*
 * Holds plain data records: friend entries, named resource amounts with an optional graphic or
 * weight, and a trade pairing a paid resource with a received one. Only ResourceTrade has
 * behavior, turning that pair into signed amounts.
 */
#region Using Directives

using System.Collections.Generic;
using System;
using System.Xml.Serialization;

#endregion

namespace Engine
{
    public class FBFriend
    {
        public String ID { get; set; }

        public String Name { get; set; }

        public String FirstName { get; set; }

        public String LastName { get; set; }

        public String Gender { get; set; }

        public Boolean Installed { get; set; }

        public DateTime? LastGift { get; set; }

        public DateTime? LastInvite { get; set; }

        public String InstallBounty { get; set; }

        public Boolean CollectedInviteBounty { get; set; }

        public Boolean CollectedInstallBounty { get; set; }
    }

    public class Resource
    {
        public Resource() { }

        public String Name { get; set; }

        public double Count { get; set; }
    }

    public class GraphicAndResource : Resource
    {
        public GraphicAndResource() { }

        public String Graphic { get; set; }
    }


    public class WeightedResource : Resource
    {
        public WeightedResource() { }

        public double Weight { get; set; }
    }

    public class ResourceTrade
    {
        public ResourceTrade() { }

        public Resource SourceResource { get; set; }

        public Resource ResultResource { get; set; }

        /// <summary>
        /// Returns fresh copies, with the source negated as a cost and the result kept positive.
        /// Example: a source of 5 Gold and a result of 1 Gem give [Gold -5, Gem 1]. Both resources
        /// must be set.
        /// </summary>
        public List<Resource> GenerateTradeList()
        {
            return new List<Resource> { 
                new Resource { Name = SourceResource.Name, Count = -SourceResource.Count }, 
                new Resource { Name = ResultResource.Name, Count = ResultResource.Count} };
        }

    }
}
