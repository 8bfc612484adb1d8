/*
 * Draws 3000 times from a three-item list with the plain roulette and then with the reversed one,
 * and checks how often each item comes up.
 */
using System.Collections.Generic;
using MyLib;
using Xunit;

namespace Game.Tests;

public class MyLotteryTests
{
	// The gacha and drop rolls rest on this weighted roulette: item i (1-based) weighs i*i.
	[Fact]
	public void RouletteDrawsLaterItemsMoreOftenAndNeverOutsideTheList()
	{
		var list = new List<string> { "a", "b", "c" };
		var counts = new Dictionary<string, int> { ["a"] = 0, ["b"] = 0, ["c"] = 0 };
		var lottery = new MyLottery<string>();
		for (int i = 0; i < 3000; i++) {
			// The dictionary holds only the three keys, so a draw outside the list would throw
			// here.
			counts[lottery.Roulette(list)]++;
		}
		Assert.Equal(3000, counts["a"] + counts["b"] + counts["c"]);
		Assert.True(counts["a"] < counts["b"] && counts["b"] < counts["c"]);
		// weights 1:4:9 of 14
		Assert.InRange(counts["c"], 1600, 2250);

		var reversed = new Dictionary<string, int> { ["a"] = 0, ["b"] = 0, ["c"] = 0 };
		for (int i = 0; i < 3000; i++) {
			reversed[lottery.RouletteReverse(list)]++;
		}
		// The reversed draw must flip the order, so the first item comes up most.
		Assert.True(reversed["a"] > reversed["b"] && reversed["b"] > reversed["c"]);
	}
}
