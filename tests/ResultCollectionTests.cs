/*
 * Tests the per-type result store: the cap on each type, the StandardWin fallback and weighted
 * picks. It also covers mapping a position number to reel stops, weights derived from the payout
 * multiple, and a write and read through a file across decimal-separator cultures. AddResult fills
 * a collection, ApplyWeights sets the weights from the multiples, and GetResult and GetWeightedRTP
 * read them back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace Engine.Tests
{
    public class ResultCollectionTests
    {
        [Fact]
        public void ATypeHoldsAtMostMaxOfATypeResults()
        {
            MachineResultCollection results = new MachineResultCollection();

            // MAX_OF_A_TYPE + 1 distinct results go in, yet the type ends at the cap.
            for (int i = 0; i <= MachineResultCollection.MAX_OF_A_TYPE; i++)
                results.AddResult(ResultType.BigWin, new List<int> { i, 0, 0 }, 20);

            Assert.Equal(MachineResultCollection.MAX_OF_A_TYPE, results.Results[ResultType.BigWin].Count);
        }

        [Fact]
        public void ATypeWithNoResultsGivesAStandardWin()
        {
            MachineResultCollection results = new MachineResultCollection();
            results.AddResult(ResultType.LossWin, new List<int> { 4, 5, 6 }, 0.5f);
            results.AddResult(ResultType.StandardWin, new List<int> { 1, 2, 3 }, 2);

            // MegaWin has no results, so the StandardWin list answers. With no StandardWin either,
            // GetResult throws a plain Exception.
            Assert.Equal(new[] { 1, 2, 3 }, results.GetResult(ResultType.MegaWin));
            Assert.Throws<Exception>(() => new MachineResultCollection().GetResult(ResultType.MegaWin));
        }

        [Fact]
        public void APositionCountsStopsReelByReel()
        {
            // Reel 0 has 3 stops (Cherry 1, Bell 2), reel 1 has 3 (Cherry 2, Gem 1), reel 2 has 1
            Workbooks.ResetGame();
            SlotMachine machine = new SlotMachine(Workbooks.Machine("", "1|1|Cherry|2|2|Cherry|1|1|Cherry\n2|2|Bell|1|1|Gem"));

            // A position reads as a mixed-radix number with reel 0 as the lowest digit: pos = r0 +
            // 3·r1 + 9·r2. All-Cherry needs r0 = 0, r1 of 0 or 1 and r2 = 0, giving 0 and 3. There
            // are 3·3·1 = 9 positions, so 9 is out of range.
            List<int> winners = Enumerable.Range(0, 9).Where(pos => machine.CalculateResultsForPosition(pos, new User()).Winnings.Count > 0).ToList();

            Assert.Equal(new[] { 0, 3 }, winners);
            Assert.Throws<Exception>(() => machine.CalculateResultsForPosition(9, new User()));

            // Five reels of 300 stops make 300^5 positions, more than an int holds
            string reel = "300|300|Cherry";
            machine = new SlotMachine(Workbooks.Machine("ReelCount|5", string.Join("|", Enumerable.Repeat(reel, 5)), "Cherry|Line|5|Credits|5"));
            // int.MaxValue is a valid position here, and every stop is Cherry, so the one payline
            // pays once.
            Assert.Single(machine.CalculateResultsForPosition(int.MaxValue, new User()).Winnings);
        }

        [Fact]
        public void WeightsFallWithTheMultipleAndAreSharedWithinABucket()
        {
            MachineResultCollection results = new MachineResultCollection();
            results.AddResult(ResultType.StandardWin, new List<int> { 1, 2 }, 2);
            // The repeat of 1,2 is dropped, and its first multiple, 2, is kept.
            results.AddResult(ResultType.StandardWin, new List<int> { 1, 2 }, 9);
            results.AddResult(ResultType.StandardWin, new List<int> { 3, 4 }, 2.4f);
            results.AddResult(ResultType.BigWin, new List<int> { 5, 6 }, 10);
            results.AddResult(ResultType.UtterLoss, new List<int> { 7, 8 }, 0);

            results.ApplyWeights();

            List<WeightedResultString> standard = results.Results[ResultType.StandardWin];
            Assert.Equal(new[] { "1,2", "3,4" }, standard.Select(r => r.ResultString));
            // StandardWin weights are exp(−0.6·m + 0.5) halved, because the two results share the
            // bucket: about 0.248 for m = 2 and 0.195 for m = 2.4. BigWin uses slope 0.2 with no
            // division (about 0.223), and a 0 multiple weighs 1.
            Assert.Equal(Math.Exp(-0.6 * 2 + 0.5) / 2, standard[0].Weight, 5);
            Assert.Equal(Math.Exp(-0.6 * 2.4 + 0.5) / 2, standard[1].Weight, 5);
            Assert.Equal(Math.Exp(-0.2 * 10 + 0.5), results.Results[ResultType.BigWin][0].Weight, 5);
            Assert.Equal(1, results.Results[ResultType.UtterLoss][0].Weight);

            // The weighted RTP is the weight-averaged multiple: (2·0.248 + 2.4·0.195) / 0.443 ≈
            // 2.18.
            double rtp = (2 * standard[0].Weight + 2.4 * standard[1].Weight) / (standard[0].Weight + standard[1].Weight);
            Assert.Equal(rtp, results.GetWeightedRTP(ResultType.StandardWin), 5);
        }

        [Fact]
        public void GetResultPicksByWeight()
        {
            MachineResultCollection results = new MachineResultCollection();
            results.Results[ResultType.BigWin].Add(new WeightedResultString { ResultString = "1,1", Weight = 0 });
            results.Results[ResultType.BigWin].Add(new WeightedResultString { ResultString = "2,2", Weight = 1 });

            // A zero weight is never drawn, so all twenty draws return 2,2.
            for (int i = 0; i < 20; i++)
                Assert.Equal(new[] { 2, 2 }, results.GetResult(ResultType.BigWin));
        }

        [Fact]
        public void AWrittenFileReadsBackItsPositionsAndWeightsAndAppendAddsACollection()
        {
            MachineResultCollection results = new MachineResultCollection();
            results.AddResult(ResultType.LossWin, new List<int> { 1, 2, 3 }, 0.5f);
            results.AddResult(ResultType.EpicWin, new List<int> { 4, 5, 6 }, 80);
            results.AddResult(ResultType.StandardWin, new List<int> { 7, 8, 9 }, 2);
            results.ApplyWeights();
            string path = Path.GetTempFileName();
            // The invariant culture is cloned because InvariantCulture itself is read-only and its
            // separator cannot be changed.
            CultureInfo culture = CultureInfo.CurrentCulture, comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";

            // Written where the decimal separator is a comma, read where it is a point
            MachineResultCollection read = new MachineResultCollection();
            try
            {
                // The current culture changes only around the write and the read. The finally
                // block restores it and deletes the temp file even when a step throws.
                CultureInfo.CurrentCulture = comma;
                results.WriteToFile(path);
                CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
                read.ReadFromFile(File.OpenRead(path));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                File.Delete(path);
            }

            Assert.Equal(new[] { 4, 5, 6 }, read.GetResult(ResultType.EpicWin));
            // LossWin reads back with weight 1, and StandardWin with exactly the weight written.
            Assert.Equal(1, read.Results[ResultType.LossWin].Single().Weight);
            Assert.Equal(results.Results[ResultType.StandardWin].Single().Weight, read.Results[ResultType.StandardWin].Single().Weight);

            // Append adds every result of the other collection and keeps the second copy of 1,2,3,
            // unlike the repeat AddResult dropped in the weight test.
            read.Append(results);
            Assert.Equal(new[] { "1,2,3", "1,2,3" }, read.Results[ResultType.LossWin].Select(r => r.ResultString));
            Assert.Equal(2, read.Results[ResultType.EpicWin].Count);
        }
    }
}
