/*
 * Holds one player's state around a name-keyed resource table that backs Credits, Exp and
 * counters. Credit changes through the Credits setter or UpdateResource raise OnCreditsChanged,
 * and Exp added through UpdateResource is capped at the top level's requirement. Level and
 * CheckLevelUp derive the level by scanning GameConfig's levels against Exp, and CheckLevelUp pays
 * each newly reached level once, tracked by HighestGrantedLevel.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
    public class User
    {
        public string UserID { get; set; }
        public Dictionary<string, Resource> Resources { get; set; }
        public Stats Stats { get; set; }
        public string CurrentVersion { get; set; }
        public int CurrentLobby { get; set; }
        public List<string> UserModHistory { get; set; }
        public BundleConfig LastBundleConfig { get; set; }
        public List<Incentive> PendingIncentives { get; set;}
        public BuffManager BuffManager { get; set;}
        public Dictionary<string, DateTime> Dates { get; set; }
        public Dictionary<string, FBFriend> FBFriends { get; set; }
        public int HighestGrantedLevel { get; set; }
        public DateTime? SaveDate { get; set; }
        public int SaveCycle { get; set; }
        public bool IsFBUser { get; set; }
        public bool MuteSound { get; set; }
        public bool MuteMusic { get; set; }
        public SpinResultMode ResultMode { get; set; }
        public DoubleOrNothingData DoubleOrNothingData { get; set; }

        public User()
        {
            // Credits and Exp entries are created here because the Credits and Exp properties
            // index the table directly and would throw KeyNotFoundException without them.
            Resources = new Dictionary<string, Resource>();
            Resources.Add("Credits", new Resource { Name = "Credits", Count = 100 });  
            Resources.Add("Exp", new Resource { Name = "Exp", Count = 0 });  

            BetAmount = 5;
            HighestGrantedLevel = 1;
            // MinValue makes the first CollectBonus call pay out, since any current time is more
            // than four hours later.
            LastCollection = DateTime.MinValue;
            Stats = new Stats();
            BuffManager = new BuffManager();
            IsFBUser = false;
        }

        /// <summary>
        /// Raised by the Credits setter and by UpdateResource for Credits, only when the value
        /// actually changes; other resources never raise it.
        /// </summary>
        public event CreditsChangedDelegate OnCreditsChanged;

        /// <summary>
        /// Keeps the last level whose RequiredExp is at most Exp and stops at the first one not
        /// reached, so levels must be in ascending order; with Exp 150 and requirements 0, 100, 300
        /// it returns the second level, and null if Exp is below the first.
        /// </summary>
        public Level Level {
            get {
                Level res = null;

                for (int i = 0; i < GameConfig.Instance.Levels.Count; i++)
                {
                    if (Exp >= GameConfig.Instance.Levels[i].RequiredExp)
                    {
                        res = GameConfig.Instance.Levels[i];
                    }
                    else
                    {
                        break;
                    }
                }

                return res;
            }
        }

        public DateTime LastCollection { get; set; }

        public void SetupNewUser()
        {
            GetResource("RatingSessionDays").Count = 0;
            ResultMode = SpinResultMode.Up;
            GetResource("SpinsSinceBonus").Count = 500;
            GetResource("SpinsSinceFreeSpin").Count = 400;
            GetResource("SpinsSinceBigWin").Count = 970;
        }

        /// <summary>
        /// Only null collections, a missing UserID (given a new GUID) and a lobby below 1 are
        /// changed, so repeated calls keep existing data apart from BuffManager.
        /// </summary>
        public void EnsureSetup() {
            if(UserModHistory == null) {
                UserModHistory = new List<string>();
            }

            if(UserID == null) {
                UserID = System.Guid.NewGuid().ToString();
            }

            if(PendingIncentives == null) {
                PendingIncentives = new List<Incentive>();
            }

            if(Dates == null) {
                Dates = new Dictionary<string, DateTime>();
            }

            if(CurrentLobby < 1) {
                CurrentLobby = 1;
            }

            if(FBFriends == null) {
                FBFriends = new Dictionary<string, FBFriend>();
            }

            if(DoubleOrNothingData == null) {
                DoubleOrNothingData = new DoubleOrNothingData();
            }

            // Runs unconditionally, so buffs held by the previous BuffManager are discarded on
            // every call.
            BuffManager = new BuffManager();
        }

        public double Credits { 
            get { 
                return Resources["Credits"].Count; 
            } 

            set { 
                double oldValue = Resources["Credits"].Count;
                Resources["Credits"].Count = value;
                InvokeCreditsChanged(oldValue, value);
            }
        }

        void InvokeCreditsChanged(double oldValue, double newValue)
        {
            if (oldValue == newValue)
                return;

            if (OnCreditsChanged != null)
                OnCreditsChanged(oldValue, newValue);
        }

        public double Exp { 
            get { 
                return Resources["Exp"].Count; 
            } 

            set { 
                Resources["Exp"].Count = value; 
            }
        }

        public double BetAmount { get; set; }

        public void UpdateResources(List<Resource> resources) {
            foreach(Resource resource in resources) {
                UpdateResource(resource);
            }
        }

        /// <summary>
        /// Adds res.Count to the named resource, creating it at zero first, so a negative Count
        /// subtracts; Credits 100 plus a Resource of -30 leaves 70 and raises OnCreditsChanged(100,
        /// 70).
        /// </summary>
        public void UpdateResource(Resource res)
        {
            if (!Resources.ContainsKey (res.Name)) 
            {
                Resources [res.Name] = new Resource () {
                    Name = res.Name, Count = 0
                };
            }

            double oldCredits = Resources[res.Name].Count;

            Resources [res.Name].Count = Resources [res.Name].Count + res.Count;

            if(res.Name == "Exp") {
                Level highest = GameConfig.Instance.HighestLevel();
                // Exp above the top level's RequiredExp is clamped to it through this path.
                if (Resources [res.Name].Count > highest.RequiredExp) {
                    Resources [res.Name].Count = highest.RequiredExp;
                }
            }
            else if(res.Name == "Credits") {
                InvokeCreditsChanged(oldCredits, Resources[res.Name].Count);
            }
        }

        /// <summary>
        /// Returns the stored instance, so callers that change its Count change the user's resource
        /// directly; a missing name gets a zero entry.
        /// </summary>
        public Resource GetResource(string name)
        {
            if (!Resources.ContainsKey (name)) 
            {
                Resources [name] = new Resource () {
                    Name = name, Count = 0
                };
            }

            return Resources[name];
        }

        public void PrepForSave() {
        }

        public void GrantWinPoints(double amount) {
            UpdateResource(new Resource {
                Name = "WinPoints",
                Count = amount
            });
        }

        /// <summary>
        /// Subtracts each positive Credits entry from WinPoints and floors the result at zero; with
        /// 50 WinPoints and Credits entries of 30 and 40 the balance reaches -20 and is reset to 0.
        /// </summary>
        public void DrainWinPoints(List<Resource> resources) {
            if(!Resources.ContainsKey("WinPoints")) {
                Resources["WinPoints"] = new Resource {
                    Name = "WinPoints",
                    Count = 0
                };
            }

            foreach(Resource resource in resources) {
                if(resource.Name == "Credits") {
                    if(resource.Count > 0) {
                        Resources["WinPoints"].Count -= resource.Count;
                    }
                }
            }

            if(Resources["WinPoints"].Count < 0) {
                Resources["WinPoints"].Count = 0;
            }
        }

        /// <summary>
        /// Repeats the Level scan; if the reached level is above HighestGrantedLevel, it pays that
        /// level's CreditGrant and WinPointsGrant and records it, so jumping from level 1 to 3 pays
        /// only level 3. With migrate true the level is recorded unpaid.
        /// </summary>
        public bool CheckLevelUp(bool migrate = false) {
            Level toLevel = null;

            for (int i = 0; i < GameConfig.Instance.Levels.Count; i++)
            {
                if (Exp >= GameConfig.Instance.Levels[i].RequiredExp)
                {
                    toLevel = GameConfig.Instance.Levels[i];
                }
                else
                {
                    break;
                }
            }

            if(toLevel != null && toLevel.LevelNum > HighestGrantedLevel) {
                if(!migrate) {
                    UpdateResource(new Resource { Name = "Credits", Count = Level.CreditGrant });
                    GrantWinPoints(Level.WinPointsGrant);
                }
                HighestGrantedLevel = Level.LevelNum;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Pays the current level's DailyBonus only when more than four hours of local time have
        /// passed since LastCollection, returning the granted Resource, or null when too early.
        /// </summary>
        public Resource CollectBonus()
        {
            if (DateTime.Now - LastCollection > TimeSpan.FromHours (4))
            {
                Resource res = new Resource ();
                res.Name = "Credits";
                res.Count = Level.DailyBonus;
                UpdateResource (res);

                LastCollection = DateTime.Now;
                return res;
            }
            return null;
        }

        /// <summary>
        /// Returns null for keys never set instead of throwing.
        /// </summary>
        public DateTime? GetDate(string key)
        {
            if(Dates.ContainsKey(key)) return Dates[key];
            return null;
        }

        public void SetDate(string key, DateTime date)
        {
            Dates[key] = date;
        }
    }
}
