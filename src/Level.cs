using System;
using System.Collections.Generic;
using UnityEngine;

// Данные одного уровня из Resources/Levels.json: строки клеток сверху вниз ('1' - клетка есть)
[Serializable]
public class LevelData {
    public string[] tiles;
    public int targetScore;
    public int maximumMoves;
}

[Serializable]
public class LevelsData {
    public LevelData[] levels;
}

// Модель поля 9 на 9: клетки, животные, возможные обмены и подсчет очков
public class Level {

    // Номер уровня задается в меню и читается сценой уровня
    public static int currentLevelNumber = 1;

    public int targetScore;
    public int maximumMoves;

    private Tile[,] tiles = new Tile[9, 9];
    private Animal[,] animals = new Animal[9, 9];
    private HashSet<Swap> possibleSwaps = new HashSet<Swap>();
    private int comboMultiplier = 1;

    public Level()
    {
        LevelData data = JsonUtility.FromJson<LevelsData>(Resources.Load<TextAsset>("Levels").text).levels[currentLevelNumber - 1];
        for (int row = 0; row < 9; row++)
        {
            for (int column = 0; column < 9; column++)
            {
                // Ряд 0 - нижний, а в файле строки идут сверху
                if (data.tiles[8 - row][column] == '1')
                {
                    tiles[column, row] = new Tile();
                }
            }
        }
        targetScore = data.targetScore;
        maximumMoves = data.maximumMoves;
    }

    public Tile TileForCell(int column, int row)
    {
        return tiles[column, row];
    }

    public Animal AnimalForCell(int column, int row)
    {
        return animals[column, row];
    }

    // Заполняет поле новыми животными без готовых цепочек, пока не найдется хотя бы один возможный обмен
    public HashSet<Animal> Shuffle()
    {
        HashSet<Animal> set = new HashSet<Animal>();
        do
        {
            set.Clear();
            animals = new Animal[9, 9];
            for (int row = 0; row < 9; row++)
            {
                for (int column = 0; column < 9; column++)
                {
                    if (tiles[column, row] == null) continue;
                    do
                    {
                        animals[column, row] = new Animal { column = column, row = row, animalType = Animal.RandomType() };
                    }
                    while (HasChainAt(column, row));
                    set.Add(animals[column, row]);
                }
            }
            DetectPossibleSwaps();
        }
        while (possibleSwaps.Count == 0);
        return set;
    }

    public void DetectPossibleSwaps()
    {
        possibleSwaps = new HashSet<Swap>();
        for (int row = 0; row < 9; row++)
        {
            for (int column = 0; column < 9; column++)
            {
                // Пробуем обмен с правым и с верхним соседом
                if (column < 8) TryPossibleSwap(column, row, column + 1, row);
                if (row < 8) TryPossibleSwap(column, row, column, row + 1);
            }
        }
    }

    void TryPossibleSwap(int column, int row, int otherColumn, int otherRow)
    {
        Animal animal = animals[column, row];
        Animal other = animals[otherColumn, otherRow];
        if (animal == null || other == null) return;

        animals[column, row] = other;
        animals[otherColumn, otherRow] = animal;
        if (HasChainAt(column, row) || HasChainAt(otherColumn, otherRow))
        {
            possibleSwaps.Add(new Swap { firstAnimal = animal, secondAnimal = other });
        }
        animals[column, row] = animal;
        animals[otherColumn, otherRow] = other;
    }

    public bool IsPossibleSwap(Swap swap)
    {
        return possibleSwaps.Contains(swap);
    }

    public void PerformSwap(Swap swap)
    {
        Animal first = swap.firstAnimal, second = swap.secondAnimal;
        int column = first.column, row = first.row;

        animals[second.column, second.row] = first;
        first.column = second.column;
        first.row = second.row;

        animals[column, row] = second;
        second.column = column;
        second.row = row;
    }

    // Число животных того же типа подряд от клетки в направлении (dc, dr), не считая ее саму
    int CountSame(int column, int row, int dc, int dr)
    {
        AnimalType type = animals[column, row].animalType;
        int count = 0;
        for (int c = column + dc, r = row + dr; c >= 0 && c < 9 && r >= 0 && r < 9 && animals[c, r] != null && animals[c, r].animalType == type; c += dc, r += dr)
        {
            count++;
        }
        return count;
    }

    bool HasChainAt(int column, int row)
    {
        return CountSame(column, row, -1, 0) + CountSame(column, row, 1, 0) >= 2 ||
               CountSame(column, row, 0, -1) + CountSame(column, row, 0, 1) >= 2;
    }

    public HashSet<Chain> RemoveMatches()
    {
        HashSet<Chain> chains = DetectChains(1, 0);
        chains.UnionWith(DetectChains(0, 1));

        foreach (Chain chain in chains)
        {
            // Очки растут с длиной цепочки и умножаются на множитель каскада
            chain.score = 60 * (chain.Animals().Count - 2) * comboMultiplier;
            foreach (Animal animal in chain.Animals())
            {
                animals[animal.column, animal.row] = null;
            }
        }
        comboMultiplier++;
        return chains;
    }

    // Цепочки из трех и более животных одного типа в направлении (dc, dr)
    HashSet<Chain> DetectChains(int dc, int dr)
    {
        HashSet<Chain> set = new HashSet<Chain>();
        for (int row = 0; row < 9; row++)
        {
            for (int column = 0; column < 9; column++)
            {
                // Цепочку начинает только животное, перед которым нет такого же
                if (animals[column, row] == null || CountSame(column, row, -dc, -dr) > 0) continue;
                int count = CountSame(column, row, dc, dr);
                if (count < 2) continue;

                Chain chain = new Chain();
                for (int i = 0; i <= count; i++)
                {
                    chain.AddAnimal(animals[column + i * dc, row + i * dr]);
                }
                set.Add(chain);
            }
        }
        return set;
    }

    public void ResetComboMultiplier()
    {
        comboMultiplier = 1;
    }

    // Опускает животных в пустые клетки под ними; возвращает сдвинутых по столбцам, снизу вверх
    public List<List<Animal>> FillHoles()
    {
        List<List<Animal>> columns = new List<List<Animal>>();
        for (int column = 0; column < 9; column++)
        {
            List<Animal> array = new List<Animal>();
            for (int row = 0; row < 9; row++)
            {
                if (tiles[column, row] == null || animals[column, row] != null) continue;
                for (int lookup = row + 1; lookup < 9; lookup++)
                {
                    Animal animal = animals[column, lookup];
                    if (animal != null)
                    {
                        animals[column, lookup] = null;
                        animals[column, row] = animal;
                        animal.row = row;
                        array.Add(animal);
                        break;
                    }
                }
            }
            if (array.Count > 0) columns.Add(array);
        }
        return columns;
    }

    // Кладет новых животных в пустые клетки сверху каждого столбца
    public List<List<Animal>> TopAnimals()
    {
        List<List<Animal>> columns = new List<List<Animal>>();
        for (int column = 0; column < 9; column++)
        {
            List<Animal> array = new List<Animal>();
            for (int row = 8; row >= 0 && animals[column, row] == null; row--)
            {
                if (tiles[column, row] == null) continue;
                animals[column, row] = new Animal { column = column, row = row, animalType = Animal.RandomType() };
                array.Add(animals[column, row]);
            }
            if (array.Count > 0) columns.Add(array);
        }
        return columns;
    }
}
