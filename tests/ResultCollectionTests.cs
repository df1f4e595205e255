using System.Collections.Generic;
using Xunit;

namespace Engine.Tests
{
    public class ResultCollectionTests
    {
        [Fact]
        public void ATypeHoldsAtMostMaxOfATypeResults()
        {
            MachineResultCollection results = new MachineResultCollection();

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

            Assert.Equal(new[] { 1, 2, 3 }, results.GetResult(ResultType.MegaWin));
        }
    }
}
