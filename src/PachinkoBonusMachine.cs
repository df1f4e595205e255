/*
 * Turns pachinko ball landings into rewards using the configured buckets, looked up by name:
 * BigWin is the moving bucket, and Bottom followed by a number names each bottom one. A landing
 * scales the bucket's unscaled win by the bet and the multiplier. An expired ball pays the
 * smallest Credits bucket.
 */
using System;
using System.Linq;
using Engine;

namespace Engine
{
    public class PachinkoBonusMachine : BonusMachine
    {
        private static Random RandSeed = new Random();

        private PachinkoConfig config;

        public PachinkoBonusMachine(PachinkoConfig pickConfig)
        {
            config = pickConfig;
        }

        public PachinkoConfig Config { get { return config; } }

        public PachinkoBucket GetMovingBucket()
        {
            return config.Buckets.Find(b => b.BucketName == "BigWin");
        }
        public PachinkoBucket GetBottomBucket(int pos)
        {
            return config.Buckets.Find(b => b.BucketName == "Bottom" + pos);
        }
        public PachinkoReward LandInBucket(double betAmount, int multiplier, string bucketName, User user)
        {
            PachinkoBucket bucket = config.Buckets.Find(b => b.BucketName == bucketName);
            Resource win = bucket.UnscaledWin;
            Resource resource;
            // Exp rewards are also scaled by the user's level ExpSpinMultiplier; other resources
            // are scaled by bet and multiplier only.
            if (win.Name == "Exp")
                resource = new Resource { Count = win.Count * betAmount * user.Level.ExpSpinMultiplier * multiplier, Name = win.Name };
            else
                resource = new Resource { Count = win.Count * betAmount * multiplier, Name = win.Name };
            PachinkoReward reward = new PachinkoReward
            {
                Reward = resource,
                RewardMultiplied = multiplier,
            };
            return reward;
        }

        public PachinkoReward BallExpire(double betAmount, int multiplier)
        {
            PachinkoBucket lowestBucket = null;

            foreach(PachinkoBucket bucket in config.Buckets)
                if(bucket.UnscaledWin.Name == "Credits")
                {
                    // The strict comparison keeps the first of several equally low Credits
                    // buckets. The payout scales by the bet alone; the multiplier is only recorded
                    // in RewardMultiplied.
                    if (lowestBucket == null || lowestBucket.UnscaledWin.Count > bucket.UnscaledWin.Count)
                        lowestBucket = bucket;
                }

            PachinkoReward reward = new PachinkoReward
            {
                Reward = new Resource { Count = lowestBucket.UnscaledWin.Count * betAmount, Name = lowestBucket.UnscaledWin.Name },
                RewardMultiplied = multiplier,
            };
            return reward;
        }

        public int GetBallCount()
        {
            return config.BallCount;
        }
    }
    public class PachinkoReward
    {
        public Resource Reward;
        public int RewardMultiplied;
    }
}
