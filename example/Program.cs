/*
 * Reads a slot workbook into a SlotConfig and gives the shared GameConfig three levels. It then
 * spins the machine five times at its minimum bet for a fresh User, printing each spin's stops and
 * wins with the user's credits and exp.
 */
using System;
using System.IO;
using System.Linq;
using Engine;

// Loads a slot workbook (the first argument, else the sample beside this program) and spins it.
string path = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "Slot.xls");
SlotConfig config;
// The stream is closed when this block ends, so SlotConfig must finish reading the workbook inside
// its constructor.
using (FileStream file = File.OpenRead(path))
    config = new SlotConfig(file);

// Levels go in ascending RequiredExp order, since GameConfig keeps them that way and HighestLevel
// takes the last one.
GameConfig.Instance.Levels.Add(new Level { LevelNum = 1, RequiredExp = 0, ExpSpinMultiplier = 1, CreditGrant = 100 });
GameConfig.Instance.Levels.Add(new Level { LevelNum = 2, RequiredExp = 20, ExpSpinMultiplier = 1.5, CreditGrant = 250 });
GameConfig.Instance.Levels.Add(new Level { LevelNum = 3, RequiredExp = 60, ExpSpinMultiplier = 2, CreditGrant = 500 });

User user = new User();
SlotMachine machine = new SlotMachine(config);
Console.WriteLine("Machine " + config.Name + ": " + config.ReelCount + " reels, " + config.Paylines.Count + " paylines");

for (int i = 1; i <= 5; i++)
{
    Spin spin = machine.Spin(config.MinBet, user);
    string wins = string.Join(", ", spin.AllWinnings().Select(w => w.Count + " " + w.Name));
    Console.WriteLine("Spin " + i + ": stops " + string.Join(" ", spin.Result.FinalPositions)
        + " | wins: " + (wins == "" ? "none" : wins)
        + " | Credits " + user.Credits + ", Exp " + user.Exp);
}
