/*
 * Keeps precomputed reel-position results grouped by ResultType, draws one at random by weight,
 * and saves or loads them as gzipped text. AddResult fills each type's list, ApplyWeights then
 * sets weights from each entry's multiple, and GetResult draws from those weights. Entries added
 * by AddResult carry weight 0 until ApplyWeights or ReadFromFile supplies one. Append merges
 * another collection's lists. ResourceEx adds summing and weighted picking over resource lists.
 */
using System.Collections.Generic;

using ICSharpCode.SharpZipLib.GZip;
using System.Globalization;
using System.IO;
using System.Text;

namespace Engine
{
    public static class ResourceEx
    {
        /// <summary>
        /// Sums the counts of all resources with the given name.
        /// </summary>
        /// <param name="resources"></param>
        /// <param name="name"></param>
        /// <returns>Resource sum.</returns>
        public static double SumResource(List<Resource> resources, string name)
        {
            double sum = 0;
            // Name matching uses exact, case-sensitive string equality; an empty list sums to 0.
            foreach (Resource res in resources)
            {
                if (res.Name == name)
                    sum += res.Count;
            }

            return sum;
        }

        /// <summary>
        /// Picks a random resource, based on weight.
        /// </summary>
        /// <param name="resources"></param>
        /// <param name="rand"></param>
        /// <returns></returns>
        public static WeightedResource PickRandom(this List<WeightedResource> resources, System.Random rand)
        {
            double totalWeight = 0;
            foreach (WeightedResource wr in resources)
            {
                totalWeight += wr.Weight;
            }

            // NextDouble is below 1, so r is below totalWeight. Each step subtracts a weight until
            // r falls inside one; with weights 1 and 3 and r = 2.5, the first test fails, r
            // becomes 1.5, and index 1 is picked.
            double r = rand.NextDouble() * totalWeight;
            int pickIndex = 0;
            for (int i = 0; i < resources.Count; ++i)
            {
                if (r < resources[i].Weight)
                {
                    pickIndex = i;
                    break;
                }
                r -= resources[i].Weight;
            }

            // If no weight caught r, as when every weight is 0, index 0 is returned; an empty list
            // throws here.
            return resources[pickIndex];
        }
    }

    /// <summary>
    /// ResultString holds the comma-joined reel positions and Multiple the result's payout
    /// multiple.
    /// </summary>
    public class WeightedResultString
    {
        public string ResultString;
        public float Weight;

        public float Multiple;
    }

    public class MachineResultCollection
    {
        public MachineResultCollection()
        {
            //Initializes the result dictionary
            for (int i = 0; i < System.Enum.GetValues(typeof(ResultType)).Length; i++)
            {
                // Keys are the casts of 0 to count-1, so a lookup by any other ResultType value
                // throws KeyNotFoundException.
                Results[(ResultType)i] = new List<WeightedResultString>();
            }
        }

        public Dictionary<ResultType, List<WeightedResultString>> Results = new Dictionary<ResultType, List<WeightedResultString>>();

        private System.Random Rand = new System.Random();

        /// <summary>
        /// Only AddResult applies this per-type cap; Append and ReadFromFile add entries past it.
        /// </summary>
        public static int MAX_OF_A_TYPE = 100;

        public void AddResult(ResultType type, List<int> pos, float multiple)
        {
            // A full type takes no more entries.
            if (Results[type].Count >= MAX_OF_A_TYPE)
                return;

            //converting to string
            string posString = "";
            // For positions [3, 0, 12] this builds "3,0,12"; an empty list gives "".
            foreach (int i in pos)
            {
                if (posString != "")
                    posString += ",";
                
                posString += i.ToString();
            }
                        
            // An entry whose position string is already stored is dropped, so the first multiple
            // seen for it is kept.
            if (Results[type].Find(r => { return r.ResultString == posString; }) == null)
                Results[type].Add(new WeightedResultString { ResultString = posString, Multiple = multiple });
        }

        public List<int> GetResult(ResultType type)
        {
            //Sum the weight
            if (Results[type].Count > 0)
            {
                float weightSum = 0;
                foreach (WeightedResultString result in Results[type])
                {
                    weightSum += result.Weight;
                }

                float random = (float)Rand.NextDouble() * weightSum;
                WeightedResultString selectedResult = null;

                // With weights 0.5 and 1.5, the sum is 2; a draw of 1.2 becomes 0.7, then -0.8, so
                // the second entry is picked. If all weights are 0, the draw is 0 and the first
                // entry is picked.
                foreach (WeightedResultString result in Results[type])
                {
                    random -= result.Weight;
                    if (random <= 0)
                    {
                        selectedResult = result;
                        break;
                    }
                }

                // Float rounding can leave the draw just above 0 after the last entry, which
                // reaches this throw.
                if (selectedResult == null)
                    throw new System.Exception("no selected result found");

                string resultString = selectedResult.ResultString;

                //convert string to list of ints
                string[] split = resultString.Split(',');
                List<int> output = new List<int>();
                for (int i = 0; i < split.Length; ++i)
                {
                    // An empty position string splits into one empty piece, which makes ToInt32
                    // throw a FormatException.
                    output.Add(System.Convert.ToInt32(split[i]));
                }

                return output;
            }
            else
            {
                //if the req type is empty return the standard win; with no standard win either
                //there is nothing to return
                if (type == ResultType.StandardWin)
                    throw new System.Exception("no result found");
                // An empty type falls back to StandardWin, so the recursion goes at most one level
                // deep.
                return GetResult(ResultType.StandardWin);
            }
        }

        public void Append(MachineResultCollection subCollection)
        {
            foreach (KeyValuePair<ResultType, List<WeightedResultString>> kvp in subCollection.Results)
            {
                // Entries are added without the duplicate check or the cap that AddResult applies.
                Results[kvp.Key].AddRange(kvp.Value);
            }
        }

        public void WriteToFile(string path)
        {
            var ascii = new ASCIIEncoding();
            // FileMode.Create replaces any existing file at the path.
            using (FileStream outStream = new FileStream(path, FileMode.Create))
            {
                using (var writer = new GZipOutputStream(outStream))
                {
                    // Types are written in index order, matching the integer that ReadFromFile
                    // casts back to a ResultType.
                    for (int i = 0; i < System.Enum.GetValues(typeof(ResultType)).Length; i++)
                    {
                        foreach (WeightedResultString result in Results[(ResultType)i])
                        {
                            // Line format is "typeIndex:weight:positions:multiple", with
                            // numbers in the invariant culture's format.
                            byte[] bytes = ascii.GetBytes(i + ":" + result.Weight.ToString(CultureInfo.InvariantCulture) + ":" + result.ResultString + ":" + result.Multiple.ToString(CultureInfo.InvariantCulture) + "\n");
                            writer.Write(bytes, 0, bytes.Length);
                        }
                    }
                }
            }
        }

        public void ReadFromFile(Stream fileStream)
        {
            using (var gzipStream = new GZipInputStream(fileStream))
            {
                StreamReader sr = new StreamReader(gzipStream);
                while (sr.Peek() >= 0)
                {
                    // Entries read here are appended to the current lists, with no duplicate
                    // check.
                    string line = sr.ReadLine();
                    string[] split = line.Split(':');
                    // A type index outside the range the constructor filled throws
                    // KeyNotFoundException at the Results lookup below.
                    ResultType type = (ResultType)System.Convert.ToInt32(split[0]);

                    // Any line that does not hold three ':'-separated fields throws here. A line
                    // without the fourth field, the multiple, reads it as 0.
                    Results[type].Add(new WeightedResultString { ResultString = split[2], Weight = (float)System.Convert.ToDouble(split[1], CultureInfo.InvariantCulture),
                        Multiple = split.Length > 3 ? (float)System.Convert.ToDouble(split[3], CultureInfo.InvariantCulture) : 0 });
                }
            }
        }

        /// <summary>
        /// The first pass counts entries per half-unit multiple bucket for each type; the second
        /// pass divides each entry's curve value by that count, so a crowded bucket gets no more
        /// total weight than a sparse one. Every weight is overwritten, including weights read from
        /// a file.
        /// </summary>
        public void ApplyWeights()
        {
            //Fetch the counts of buckets
            Dictionary<ResultType, Dictionary<float, float>> bucketCounts = new Dictionary<ResultType, Dictionary<float, float>>();
            for (int i = 0; i < System.Enum.GetValues(typeof(ResultType)).Length; i++)
            {
                ResultType type = (ResultType)i;
                bucketCounts[type] = new Dictionary<float, float>();

                Dictionary<float, float> buckets = bucketCounts[type];

                foreach (WeightedResultString result in Results[type])
                {
                    float bucket = CalcMultipleBucket(result.Multiple);

                    if (buckets.ContainsKey(bucket))
                        buckets[bucket]++;
                    else
                        buckets[bucket] = 1;
                }
            }

            //now apply scalars to all the results
            for (int i = 0; i < System.Enum.GetValues(typeof(ResultType)).Length; i++)
            {
                ResultType type = (ResultType)i;

                //apply a basic:
                foreach (WeightedResultString result in Results[type])
                {
                    // Types not named in either branch keep a flat weight of 1.
                    float weight = 1;

                    if (type == ResultType.StandardWin ||
                        type == ResultType.StandardWinWAnticipatedBonus ||
                        type == ResultType.StandardWinWAnticipatedFreespin ||
                        type == ResultType.StandardWinWithWilds)
                    {
                        float bucket = CalcMultipleBucket(result.Multiple);
                        // A StandardWin entry with multiple 1.0 gets exp(-0.1), about 0.905; if
                        // three entries share bucket 1.0, each gets about 0.302. The count is at
                        // least 1 because the first pass counted this entry.
                        weight = (float)System.Math.Exp(-0.6 * result.Multiple + 0.5) / bucketCounts[type][bucket];
                    }
                    else if (type == ResultType.BigWin ||
                        type == ResultType.BigWinWAnticipatedBonus ||
                        type == ResultType.BigWinWAnticipatedFreespin ||
                        type == ResultType.BigWinWithWilds ||
                        type == ResultType.StandardHighWin ||
                        type == ResultType.StandardHighWinWAnticipatedBonus ||
                        type == ResultType.StandardHighWinWAnticipatedFreespin ||
                        type == ResultType.StandardHighWinWithWilds)
                    {
                        float bucket = CalcMultipleBucket(result.Multiple);
                        // The gentler slope of -0.2 lets weight fall off more slowly for these
                        // higher-paying types.
                        weight = (float)System.Math.Exp(-0.2 * result.Multiple + 0.5) / bucketCounts[type][bucket];
                    }

                    result.Weight = weight;
                }
            }
        }

        public float CalcMultipleBucket(float multiple)
        {
            // Rounds down to a multiple of 0.5: 2.7 gives floor(5.4) / 2 = 2.5, and -0.3 gives
            // floor(-0.6) / 2 = -0.5.
            return (float)System.Math.Floor(multiple * 2) / 2;
        }

        public float GetWeightedRTP(ResultType type)
        {
            float rtpSum = 0;
            float rtpWeight = 0;
            foreach(WeightedResultString e in Results[type])
            {
                rtpSum += e.Multiple * e.Weight;
                rtpWeight += e.Weight;
            }
            // This is the weight-averaged multiple of the type; an empty type or all-zero weights
            // gives 0/0, which is NaN.
            float weightedRTP = rtpSum / rtpWeight;
            return weightedRTP;
        }
    }
}
