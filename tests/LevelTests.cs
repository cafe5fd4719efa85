using System.Collections.Generic;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Level as LevelLogicController uses it.
public class LevelTests
{
    static Level NewLevel(int number)
    {
        // Seeding with the level number makes each level's board repeatable.
        UnityEngine.Random.InitState(number);
        // Must be set before the constructor runs, since the new Level takes its data from it.
        Level.currentLevelNumber = number;
        Level level = new Level();
        level.Shuffle();
        return level;
    }

    // Each pair of neighbouring animals once, the left or lower one first.
    internal static List<Swap> NeighbourSwaps(Level level)
    {
        List<Swap> swaps = new List<Swap>();
        for (int column = 0; column < 9; column++)
        {
            for (int row = 0; row < 9; row++)
            {
                Animal animal = level.AnimalForCell(column, row);
                if (animal == null) continue;
                // Only the right and upper neighbours are taken, so each pair appears once.
                if (column < 8 && level.AnimalForCell(column + 1, row) != null) swaps.Add(new Swap { firstAnimal = animal, secondAnimal = level.AnimalForCell(column + 1, row) });
                if (row < 8 && level.AnimalForCell(column, row + 1) != null) swaps.Add(new Swap { firstAnimal = animal, secondAnimal = level.AnimalForCell(column, row + 1) });
            }
        }
        return swaps;
    }

    static Swap Reversed(Swap swap)
    {
        return new Swap { firstAnimal = swap.secondAnimal, secondAnimal = swap.firstAnimal };
    }

    [Fact]
    public void EachLevelLoadsWithTilesATargetAndMovesAndShufflesWithoutChains()
    {
        for (int number = 1; number <= 30; number++)
        {
            Level level = NewLevel(number);
            int tiles = 0;
            for (int column = 0; column < 9; column++)
            {
                for (int row = 0; row < 9; row++)
                {
                    if (level.TileForCell(column, row) == null) continue;
                    tiles++;
                    Assert.NotNull(level.AnimalForCell(column, row));
                }
            }
            Assert.True(tiles > 0);
            // Each move that makes a chain scores at least 60.
            Assert.InRange(level.targetScore, 1, 60 * level.maximumMoves);
            // A fresh shuffle never leaves a ready-made chain.
            Assert.Empty(level.RemoveMatches());
            // At least one swap must make a chain.
            Assert.Contains(NeighbourSwaps(level), level.IsPossibleSwap);
        }
        // Target 330 depends only on the level number, not on a shuffle.
        Level.currentLevelNumber = 1;
        Assert.Equal(330, new Level().targetScore);
    }

    [Fact]
    public void OnlyASwapThatMakesAChainIsPossibleAndItsChainsLeaveTheBoard()
    {
        Level level = NewLevel(1);
        Swap impossible = NeighbourSwaps(level).First(swap => !level.IsPossibleSwap(swap));
        // Possibility does not depend on which animal of the pair moves first.
        Assert.False(level.IsPossibleSwap(Reversed(impossible)));
        level.PerformSwap(impossible);
        Assert.Empty(level.RemoveMatches());
        // Swapping the same pair again restores the board.
        level.PerformSwap(impossible);

        // With the combo reset, a chain scores 60 × (n − 2): three animals give 60, five give 180.
        level.ResetComboMultiplier();
        Swap possible = NeighbourSwaps(level).First(level.IsPossibleSwap);
        Assert.True(level.IsPossibleSwap(Reversed(possible)));
        level.PerformSwap(possible);
        HashSet<Chain> chains = level.RemoveMatches();
        Assert.NotEmpty(chains);
        foreach (Chain chain in chains)
        {
            List<Animal> animals = chain.Animals();
            Assert.True(animals.Count >= 3);
            Assert.Equal(60 * (animals.Count - 2), chain.score);
            Assert.All(animals, animal => Assert.Equal(animals[0].animalType, animal.animalType));
            Assert.All(animals, animal => Assert.Null(level.AnimalForCell(animal.column, animal.row)));
        }
    }

    [Fact]
    public void FillHolesAndTopAnimalsFillEveryTileAgain()
    {
        // Level 10 has a row with no tiles, which the animals fall through.
        Level level = NewLevel(10);
        Swap possible = NeighbourSwaps(level).First(level.IsPossibleSwap);
        level.PerformSwap(possible);
        level.RemoveMatches();

        List<List<Animal>> fallen = level.FillHoles();
        // Each fallen column lists its animals from the bottom up.
        Assert.All(fallen, column => Assert.Equal(column.OrderBy(animal => animal.row), column));
        foreach (List<Animal> column in fallen.Concat(level.TopAnimals()))
        {
            Assert.All(column, animal => Assert.Same(animal, level.AnimalForCell(animal.column, animal.row)));
        }
        for (int column = 0; column < 9; column++)
        {
            for (int row = 0; row < 9; row++)
            {
                // Afterwards every tile holds an animal, and no animal sits outside a tile.
                Assert.Equal(level.TileForCell(column, row) != null, level.AnimalForCell(column, row) != null);
            }
        }
    }
}
