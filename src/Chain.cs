using System.Collections.Generic;

// Цепочка из трех и более животных одного типа, по порядку вдоль ряда или столбца
public class Chain {

    private List<Animal> animals = new List<Animal>();

    public int score;

    public void AddAnimal(Animal animal)
    {
        animals.Add(animal);
    }

    public List<Animal> Animals()
    {
        return animals;
    }
}
